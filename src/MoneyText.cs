/*
 * Shows one player currency, chosen by moneyType, as formatted text and rewrites the label only
 * when that value changes. Start reads the matching PlayerInfo SHOW value into prevMoney and
 * writes the first label. Each LateUpdate reads the value again into current, redraws through
 * Numbering.Convert when it differs from prevMoney and is not -1, then stores the value as
 * prevMoney for the next frame. The Text is looked up on this object first and then in its
 * children.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MoneyText : MonoBehaviour
{
    [SerializeField]
    private EMonenyType moneyType;

    private Text myText;
    private long prevMoney;
    
    private void Awake()
    {
        myText = GetComponent<Text>();

        /// GetComponent는 자신에서 찾지못할경우 null이 된다.
        /// Unity에서 null 체크를 할때는 몇몇 조건들에 의해 null이 아닐지라도 null로 인식되기 때문에 (Object) 캐스팅을 해줘야 정상적으로 체크할 수 있다.
        if((Object)myText == null) myText = GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Seeds prevMoney before the first LateUpdate, so that frame does not redraw an unchanged
    /// value.
    /// </summary>
    private void Start()
    {
        switch (moneyType)
        {
            case EMonenyType.diamond:
                {
                    prevMoney = PlayerInfo.Instance.SHOWDIAMOND;
                    break;
                }
            case EMonenyType.fish:
                {
                    prevMoney = PlayerInfo.Instance.SHOWFISH;
                    break;
                }
            case EMonenyType.gold:
                {
                    prevMoney = PlayerInfo.Instance.SHOWGOLD;
                    break;
                }
            case EMonenyType.iron:
                {
                    prevMoney = PlayerInfo.Instance.SHOWIRON;
                    break;
                }
            case EMonenyType.wood:
                {
                    prevMoney = PlayerInfo.Instance.SHOWWOOD;
                    break;
                }
        }

        myText.text = Numbering.Convert(prevMoney);
    }

    /// <summary>
    /// Starts at -1, and LateUpdate never writes -1 to the label.
    /// </summary>
    private long current = -1;
    private void LateUpdate()
    {
        switch (moneyType)
        {
            case EMonenyType.diamond:
                {
                    current = PlayerInfo.Instance.SHOWDIAMOND;
                    break;
                }
            case EMonenyType.fish:
                {
                    current = PlayerInfo.Instance.SHOWFISH;
                    break;
                }
            case EMonenyType.gold:
                {
                    current = PlayerInfo.Instance.SHOWGOLD;
                    break;
                }
            case EMonenyType.iron:
                {
                    current = PlayerInfo.Instance.SHOWIRON;
                    break;
                }
            case EMonenyType.wood:
                {
                    current = PlayerInfo.Instance.SHOWWOOD;
                    break;
                }
        }

        // Redraws only on change: if gold goes from 1200 to 1500, the text updates once, and later
        // frames still at 1500 skip the conversion.
        if (current != -1 && current != prevMoney)
        {
            myText.text = Numbering.Convert(current);
        }

        // Reads PlayerInfo again instead of copying current, so prevMoney holds what the property
        // returns at this point in the frame.
        switch (moneyType)
        {
            case EMonenyType.diamond:
                {
                    prevMoney = PlayerInfo.Instance.SHOWDIAMOND;
                    break;
                }
            case EMonenyType.fish:
                {
                    prevMoney = PlayerInfo.Instance.SHOWFISH;
                    break;
                }
            case EMonenyType.gold:
                {
                    prevMoney = PlayerInfo.Instance.SHOWGOLD;
                    break;
                }
            case EMonenyType.iron:
                {
                    prevMoney = PlayerInfo.Instance.SHOWIRON;
                    break;
                }
            case EMonenyType.wood:
                {
                    prevMoney = PlayerInfo.Instance.SHOWWOOD;
                    break;
                }
        }
    }
}
