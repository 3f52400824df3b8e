using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows used ships over the maximum; it redraws on a count change and on the crew upgrade event,
/// which can change the maximum.
/// </summary>
public class LimitSubShipCountText : MonoBehaviour
{
    [SerializeField]
    private Text myText;

    /// <summary>
    /// Starts at -1 so the first LateUpdate always differs from a real count and draws once.
    /// </summary>
    private int prevSubCount = -1;

	private int nowCount;

    private void Awake()
    {
        /// GetComponent는 자신에서 찾지못할경우 null이 된다.
        /// Unity에서 null 체크를 할때는 몇몇 조건들에 의해 null이 아닐지라도 null로 인식되기 때문에 (Object) 캐스팅을 해줘야 정상적으로 체크할 수 있다.
        if ((Object)myText == null) myText = GetComponent<Text>();
    }

	private void OnEnable()
	{
		// Subscribing in OnEnable and removing in OnDisable keeps a disabled label off the event
		// and stops double subscription on re-enable.
		MyInventoryDataManager.Instance.UpgradeCrewAction += Refresh;
	}

	private void OnDisable()
	{
		MyInventoryDataManager.Instance.UpgradeCrewAction -= Refresh;
	}
    private void Start()
    {
        // Without a GameManager the first draw is skipped, and LateUpdate then draws on its first
        // frame.
        if(GameManager.Instance == null) return;

        myText.text = string.Format("{0}/{1}", PlayerInfo.Instance.UseShipCount, PlayerInfo.Instance.MaxSubShipCount);
    }

	/// <summary>
	/// Uses the nowCount cached by the last LateUpdate, so before the first LateUpdate it shows 0
	/// used.
	/// </summary>
	private void Refresh()
	{
		myText.text = string.Format("{0}/{1}", nowCount, PlayerInfo.Instance.MaxSubShipCount);
	}

    private void LateUpdate()
    {
        nowCount = PlayerInfo.Instance.UseShipCount;

        if(prevSubCount != nowCount)
        {
            Refresh();
        }

        prevSubCount = nowCount;
    }
}
