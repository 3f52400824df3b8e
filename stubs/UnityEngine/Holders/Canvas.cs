// Stands in for UnityEngine Canvas, CanvasGroup and RectTransformUtility: values plus the screen-to-rect math.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public static class RectTransformUtility
    {
        // Overlay canvas (cam null): world units are screen pixels. With a camera, its ray through
        // the point meets the rect's plane. The hit is then taken into the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 p0 = rect.position;
            Quaternion rot = rect.rotation;
            Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, p0.z - 100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            Vector3 n = rot * Vector3.forward;
            float den = Vector3.Dot(ray.direction, n);
            if (Mathf.Abs(den) < 1e-6f) return false;
            float t = Vector3.Dot(p0 - ray.origin, n) / den;
            if (t < 0f) return false;
            Vector3 l = Quaternion.Inverse(rot) * (ray.origin + ray.direction * t - p0);
            Vector3 s = rect.lossyScale;
            localPoint = new Vector2(s.x != 0f ? l.x / s.x : 0f, s.y != 0f ? l.y / s.y : 0f);
            return true;
        }
    }
}
