using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ticket counter; the field is cast to int before comparing with the long current and prevCount.
/// </summary>
public class ResurrectionText : MonoBehaviour
{
    private Text myText;
    private int prevCount;
    
    private void Awake()
    {
        
        myText = GetComponent<Text>();

        /// GetComponent는 자신에서 찾지못할경우 null이 된다.
        /// Unity에서 null 체크를 할때는 몇몇 조건들에 의해 null이 아닐지라도 null로 인식되기 때문에 (Object) 캐스팅을 해줘야 정상적으로 체크할 수 있다.
        if ((Object)myText == null) myText = GetComponentInChildren<Text>();
    }

    private void Start()
    {
        prevCount = (int)PlayerInfo.Instance.myData.resurrectionTicket;

        myText.text = Numbering.Convert(prevCount);
    }

    /// <summary>
    /// Preset to -1 and compared against -1 so a -1 count is never drawn.
    /// </summary>
    private long current = -1;
    private void LateUpdate()
    {
        current = (int)PlayerInfo.Instance.myData.resurrectionTicket;

        if (current != -1 && current != prevCount)
        {
            myText.text = Numbering.Convert(current);
        }


        // Reread from the data, so a value that changes after the read above waits for the next
        // change to show.
        prevCount = (int)PlayerInfo.Instance.myData.resurrectionTicket;
    }
}
