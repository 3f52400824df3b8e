/*
 * Pays out fish rewards on a timer from a fishing boat and keeps a screen icon following it. The
 * timer and icon pause while the game is on an island.
 */
using UnityEngine;

public class Fishing : MonoBehaviour
{
    [SerializeField]
    private float coolTime;
    private float coolTimeTotal;
    private FishingIcon myIcon;
    [HideInInspector]
    public Transform transform;

    ShipBaseData baseData;
    private void Awake()
    {
        transform = GetComponent<Transform>();
        myIcon = FishingIconManager.Instance.Generate();
        baseData = ShipDataManager.Instance.GetShipBaseData(EShipType.Fishing);
        myIcon.SetPosition(transform.position);
    }
    private void OnDestroy()
    {
        if (myIcon != null)
            Destroy(myIcon.gameObject);
    }

    private void Update()
    {
        myIcon.SetPosition(transform.position);
        if (GameManager.Instance.IsInIsland)
        {
            if (myIcon.isActive)
                myIcon.SetActive(false);
            return;
        }
        if (!myIcon.gameObject.activeSelf)
            myIcon.SetActive(true);

        myIcon.SetPosition(transform.position);
        // With coolTime at zero or below, a reward is paid every frame.
        coolTimeTotal += Time.deltaTime;
        // coolTime comes from the fishing boat's prefab.
        if (coolTimeTotal >= coolTime)
        {
            // Subtracting keeps the overflow, so a long frame does not lose time.
            coolTimeTotal -= coolTime;
            var data = ShipDataManager.Instance.GetShipSheetData(EShipType.Fishing, PlayerInfo.Instance.GetShipLevel(EShipType.Fishing));
            // The amount is the sheet's attack value at the player's fishing-boat level, doubled
            // when isGetDouble is set, so 30 becomes 60.
            long fishAmount = data.attack;
            if ((bool)PlayerInfo.Instance.myData.isGetDouble)
            {
                fishAmount *= 2;
            }
            UI_Manager.Instance.AddReward(transform.position + new Vector3(0, -5f, 0), new Reward(EMonenyType.fish, fishAmount));
        }
    }
}
