// Stands in for UnityEngine.UI components: plain holders of what scripts set and read, no drawing or layout.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class BaseRaycaster : UIBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { var rt = transform as RectTransform; return rt != null ? rt : GetComponent<RectTransform>(); } }
        /// <summary>
        /// Image does not override this, so it does nothing for images, unlike Unity, where an
        /// Image with a sprite resizes its RectTransform to the sprite.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        Sprite overrideSpr;
        public Sprite overrideSprite { get => overrideSpr != null ? overrideSpr : sprite; set => overrideSpr = value; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// Nothing here calls onClick by itself, unlike Unity, where a pointer click or submit on
        /// an interactable button invokes it.
        /// </summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }

    public class Slider : Selectable
    {
        float val, min, max = 1f;
        bool whole;
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();
        public float minValue { get => min; set { min = value; this.value = val; } }
        public float maxValue { get => max; set { max = value; this.value = val; } }
        public bool wholeNumbers { get => whole; set { whole = value; this.value = val; } }
        public float value
        {
            get => val;
            set
            {
                float v = Mathf.Clamp(value, min, max);
                if (whole) v = (float)Math.Round(v);
                if (v == val) return;
                val = v; onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        string value = "";
        public int characterLimit { get; set; }
        public string text
        {
            get => value;
            set { var v = value ?? ""; this.value = characterLimit > 0 && v.Length > characterLimit ? v.Substring(0, characterLimit) : v; }
        }
    }

    public class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    public class GraphicRaycaster : BaseRaycaster { }
}
