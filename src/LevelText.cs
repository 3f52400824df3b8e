using UnityEngine;
using UnityEngine.UI;

public class LevelText : MonoBehaviour
{
    private Text myText;
    private int prevLevel;

    /// <summary>
    /// Falls back to a child Text so the component can sit on a parent object as well as on the
    /// label itself.
    /// </summary>
    private void Awake()
    {
        myText = GetComponent<Text>();

        /// GetComponent는 자신에서 찾지못할경우 null이 된다.
        /// Unity에서 null 체크를 할때는 몇몇 조건들에 의해 null이 아닐지라도 null로 인식되기 때문에 (Object) 캐스팅을 해줘야 정상적으로 체크할 수 있다.
        if ((Object)myText == null) myText = GetComponentInChildren<Text>();
    }

    private void Start()
    {
        // At or above the cap the label shows MAX instead of a number, and prevLevel is not set on
        // this path.
        if ((int)PlayerInfo.Instance.myData.mainShipLevel >= ConstValue.ShipLevelMax)
        {
            myText.text = "Lv.MAX";

            return;
        }


        prevLevel = (int)PlayerInfo.Instance.myData.mainShipLevel;

        myText.text = string.Format("Lv.{0}", prevLevel);
    }

    /// <summary>
    /// Polls every frame and rewrites the text only on a change, so a new level shows without an
    /// event from the data side.
    /// </summary>
    private void LateUpdate()
    {
        int now = (int)PlayerInfo.Instance.myData.mainShipLevel;

        // A level of -1 never changes the label, but prevLevel still takes -1 below, so the next
        // real value counts as a change.
        if (now != -1 && now != prevLevel)
        {
            if ((int)PlayerInfo.Instance.myData.mainShipLevel >= ConstValue.ShipLevelMax)
            {
                myText.text = "Lv.MAX";
            }
            else
            {
                myText.text = string.Format("Lv.{0}", now);
            }
        }


        prevLevel = now;
    }
}
