/*
 * Every frame, shows the player ship's HP as a fill bar and a current/max label, plus a remaining
 * time derived from the HP ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_InIslandShipHealth : MonoBehaviour
{
    [SerializeField] private Text currentHpText;
    [SerializeField] private Text leftTimeText;
    [SerializeField] private Image currentHpTop;

    private void LateUpdate()
    {
        CurrentHpRefresh();
    }

    private void CurrentHpRefresh()
    {
        int hp;
        int maxHp;
        float ratio;
        ratio = GameManager.Instance.playerShip.myHealth.HpRatio;
        currentHpTop.fillAmount = ratio;
        hp = GameManager.Instance.playerShip.myHealth.HP;
        maxHp = GameManager.Instance.playerShip.myHealth.HP_MAX;

        currentHpText.text = string.Format("{0} / {1}", Numbering.Convert(hp), Numbering.Convert(maxHp));
        float time = 0;
        float totalTime = ConstValue.HealthRegenerationTime;
        // Remaining time is the missing HP share of ConstValue.HealthRegenerationTime: at ratio
        // 0.75, a quarter of it remains, shown as whole minutes and seconds.
        time = totalTime * ratio;
        float leftTime = totalTime - time;
        leftTimeText.text = string.Format("{0:00} : {1:00}", (int)leftTime / 60, (int)leftTime % 60);
    }
}
