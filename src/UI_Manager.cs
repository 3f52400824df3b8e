/*
 * Drives screen-level UI for the scene: fade-to-black covers, fading the game canvas, switching
 * the fleet into and out of formation arrangement, opening the world map, hit and lightning
 * flashes, reward popups and currency icons. Awake publishes the singleton and forces the black
 * cover fully opaque, so the scene stays hidden until something calls BlackScreenOff. Start points
 * the purchase manager's loading hooks at the same cover, so scene transitions and purchase
 * processing share one CanvasGroup, and each new fade kills the tween running on it. Formation
 * mode runs as a coroutine that snapshots sub-ship transforms and velocities on entry and restores
 * them by index on exit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Percent;
using System;
using Facebook.Unity;

public class UI_Manager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in GoStageScene before the next scene loads, so callers during that
    /// transition see null.
    /// </summary>
    public static UI_Manager Instance;

    [SerializeField] private GraphicRaycaster canvasRaycaster;
    [SerializeField] private CanvasGroup blackScreenImage;
    [SerializeField] private GameObject touchPanel;

    [SerializeField] private CanvasGroup gameCanvas;
    [SerializeField] private GameObject iphoneXUI;
    [SerializeField] private RectTransform topUIObj;
    [SerializeField] private RectTransform bottomUIObj;
    [SerializeField] private GameObject downMenuObj;
    [SerializeField] private GameObject miniMapUIObj;
    [SerializeField] private GameObject rewardCanvasSrc;
    

    public UI_Store inappObj;
    public UI_MainGame ui_mainGame { get; private set;}
    public UI_WorldMap ui_worldMap;
    public UI_Formation ui_formation;
    public UI_MainMenu ui_mainMenu;
    public UI_InvenShipSlotManager shipPopupSlotManager;
    public UI_SpawnShipListManager ui_spawnShipManager;
    public UI_StoreGetRewardBox ui_storeGetRewardBox;
    public UI_StoreGetCard ui_storeGetCard;
    public UI_ChestPanel ui_chestPanel;
    public UI_ItemBoxPopup ui_itemBoxPopup;
    public CardGotchaAnim cardOpenPopup;
    public UI_PassiveSkill ui_passiveSkill;
    public UI_EnterIslandPopup ui_enterIslandPopup;
    
    [SerializeField] public GameObject inkObj;
    [SerializeField] public UI_Fog smokeObj;

    [Header("money type icon sprite")]
    [SerializeField] private Sprite iconDiamond;
    [SerializeField] private Sprite iconFish;
    [SerializeField] private Sprite iconGold;
    [SerializeField] private Sprite iconIron;
    [SerializeField] private Sprite iconWood;
    
    [Header("DamageCanvas")]
    [SerializeField] private GameObject damageNormalSrc;
    [SerializeField] private GameObject damageHitSrc;
    [SerializeField] private GameObject damageCriticalSrc;

    [Header("etc")]
    [SerializeField] private Image thunderImage;
    [SerializeField] private Light directionalLight;
    [SerializeField] private Image hitImage;

    [Header("tutorials")]
    [SerializeField] private Button[] tutorialPlayingInActiveButtons;
    [SerializeField] private RectTransform rewardChestUITrans;

    [Header("store")]
    [SerializeField] private GameObject rewardboxListObj;

    
    /// <summary>
    /// Cached in Awake; WorldMapSetActive disables it while the map is open and re-enables it on
    /// close.
    /// </summary>
    private Camera mainCamera;

    [SerializeField] private GameObject loadingObj;

    /// <summary>
    /// Saved when formation mode opens and restored when it closes; a close without a prior open
    /// restores the enum's default value.
    /// </summary>
    private EUIMode prevUIMode;

    //프로모션용도. 
    public void Reset()
    {
        // Wipes every obscured pref, so saved progress is lost, then quits.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteAll();
        Application.Quit();
    }
    public void AddMoney( int amount )
    {
        PlayerInfo.Instance.AddMoney( EMonenyType.gold, amount, true );
    }
    public void AddDiamond( int amount )
    {
        PlayerInfo.Instance.AddMoney( EMonenyType.diamond, amount, true );
    }
    public void AddPirrot()
    {
        GameManager.Instance.playerShipController.GeneratePirrot();
    }
    public void AddEagle()
    {
        GameManager.Instance.playerShipController.GenerateEagle();
    }

    public void TestInterstitial()
    {
        MoPubAdManager.Instance.ShowInterstitialAd();
    }

    public void TestRewardedVideo()
    {
        MoPubAdManager.Instance.ShowRewardedVideo(null);
    }

    public void FrameRate( int rate )
    {
        Application.targetFrameRate = rate;
    }
    private void Start() 
    {
        // These are assignments, not additions, so they replace whatever hooks were set before. On
        // shows the loading indicator; off uses the default random 1–2 s delay, so a 0.3 s fade
        // ends 1.3–2.3 s after the call.
        IapManager.Instance.loadingBlockOn = delegate     //프로세싱
        {
            BlackScreenOn(0.3f,null,true);
        };
        IapManager.Instance.loadingBlockOff = delegate     //프로세싱
        {
            BlackScreenOff( 0.3f);
        };

    }

    [SerializeField] private GameObject cloudFailPop;
    [SerializeField] private GameObject cloudSuccessPop;
    private void Awake()
    {
        // Assigned in Awake so other objects can reach the instance from their own Start, which
        // Unity runs after every Awake in the scene.
        Instance = this;
        //display blackscreen
        blackScreenImage.gameObject.SetActive(true);
        blackScreenImage.alpha = 1.0f;
        
        // Found among children instead of serialized; it stays null if no child carries the
        // component, and formation mode depends on it.
        ui_mainGame = GetComponentInChildren < UI_MainGame>();
        if (ui_worldMap)
            ui_worldMap.gameObject.SetActive(false);
        hitImage.gameObject.SetActive( false );

        //main camera
        mainCamera = Camera.main;

        topUIObj.anchoredPosition = Vector2.zero;
        bottomUIObj.anchoredPosition = Vector2.zero;
        
        Percent.CrossPromotion.addShowAdsToQueue();
        Percent.CrossPromotion.showPrivacyWindow(true);
        Debug.Log("showPrivacyWindow");
    }

    public void RewardBoxOn()
    {
        rewardboxListObj.SetActive( true );
        // SendMessage calls any method named Refresh on that object's components; with the default
        // option Unity logs an error if no component has one.
        rewardboxListObj.SendMessage("Refresh");
    }

    [ContextMenu("껄껄")]
    public void TestAddBlackBox()
    {
        for( int i = 0; i < 10; i++ )
        {
            RewardBoxStatus status = new RewardBoxStatus();
            status.boxType = ERewardBox.BLACK;
            // The level is capped at 999: a main ship level of 960 gives 1009, which becomes 999,
            // while level 10 gives 59. Inserting at index 0 puts each new box at the front of the
            // list.
            status.level = Mathf.Min( 999, (int)PlayerInfo.Instance.myData.mainShipLevel+49 );
            PlayerInfo.Instance.myData.storeGetRewardBoxList.Insert( 0, status);
        }
        PlayerInfo.Instance.SaveData();
        RewardBoxOn();
    }

    public void SetPortrait()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        // The event fires right after the orientation is requested, not after the screen has
        // actually rotated.
        OrientationCheck.Instance.portraitEvent.Invoke();
    }

    public void SetLandscape()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        OrientationCheck.Instance.landscapeEvent.Invoke();
    }

    public void TouchPanelActive( bool active )
    {
        touchPanel.SetActive( active );
    }

    /// <summary>
    /// DOKill stops any running fade, such as a BlackScreenOff, without firing its OnComplete, so
    /// that fade's callback and its deactivation never run. SetUpdate(true) uses unscaled time, so
    /// the fade still runs while Time.timeScale is zero. The fade starts from the current alpha,
    /// not from 0.
    /// </summary>
    public void BlackScreenOn( float time, UnityAction completedCallBack = null, bool isActiveLoading = true )
    {
        loadingObj.SetActive( isActiveLoading );
        blackScreenImage.DOKill();
        blackScreenImage.gameObject.SetActive(true);
        blackScreenImage.DOFade(1, time).SetUpdate(true).OnComplete(() => {
            if(completedCallBack != null){
                completedCallBack.Invoke();
            }
        });
    }

    public void BlackScreenOff( float time, UnityAction completedCallBack = null, bool isHaveDelay = true )
    {
        blackScreenImage.DOKill();
        // With isHaveDelay the fade waits a random 1–2 s before starting. The callback runs before
        // the cover is deactivated, so it can still see the cover active.
        blackScreenImage.DOFade(0, time).SetDelay(isHaveDelay ? UnityEngine.Random.Range(1.0f,2.0f) : 0).SetUpdate(true).OnComplete(() => {
            if(completedCallBack != null){
                completedCallBack.Invoke();
            }

            blackScreenImage.gameObject.SetActive(false);
        });
    }

    // 컨텐츠UI
    public void UIActive( bool active )
    {
        gameCanvas.gameObject.SetActive( active );
    }

    public void UIActiveFade( bool active, UnityAction completedCallback = null )
    {
        // Killing first keeps an earlier fade-out from deactivating the canvas after a fade-in has
        // started. Fade-in resets alpha to 0 and takes 1.2 s; fade-out starts from the current
        // alpha, takes 0.6 s, and deactivates the canvas after the callback.
        gameCanvas.DOKill();
        if(active)
        {
            gameCanvas.gameObject.SetActive( true );
            gameCanvas.alpha = 0;
            gameCanvas.DOFade(1,1.2f).SetUpdate(true).OnComplete(()=>
            {
                if(completedCallback != null){
                    completedCallback.Invoke();
                }
            });
        }
        else
        {
            gameCanvas.DOFade(0,0.6f).SetUpdate(true).OnComplete(()=>
            {
                if(completedCallback != null){
                    completedCallback.Invoke();
                }

                gameCanvas.gameObject.SetActive( false );
            });
        }
    }

    public void FormationMode( bool active )
    {
        StartCoroutine(FormationModeWaitFixedUpdate( active ));
    }

    /// <summary>
    /// Entries are parallel to playerShip.subShipList: restore reads beforeData[i] for each current
    /// sub-ship, so it relies on the list keeping the same count and order it had when the snapshot
    /// was taken.
    /// </summary>
    List<FormationBeforeShipData> beforeData = new List<FormationBeforeShipData>();
    IEnumerator FormationModeWaitFixedUpdate(bool active)
    {
        yield return new WaitForFixedUpdate(); //연결 문제 때문에 프레임을 하나 넘겨준다.

        ShipController playerShip = null;

        if(GameManager.Instance != null)
            playerShip = GameManager.Instance.playerShipController;
        // Without the game's flagship there is no fleet to arrange, so nothing is switched.
        if(playerShip == null)
            yield break;

        // While arranging, the touch panel and minimap are hidden and world objects around the
        // flagship are switched off; leaving reverses all three.
        TouchPanelActive(!active);
        ui_formation.gameObject.SetActive(active);
        playerShip.FormationMode(active);
        miniMapUIObj.SetActive(!active);
        if(GameManager.Instance != null){
            GameManager.Instance.worldManager.ObjSetActive(playerShip.transform.position, !active);
            
            GameManager.Instance.followTarget.FormationCameraSetting(active);
        }
        else if(FollowTarget.Instance != null){
            FollowTarget.Instance.FormationCameraSetting(active);
        }
        
        if (active) 
        {
            FollowTarget.Instance.Offset = Vector3.zero; // 진형창을 키자 마자 시점 각도의 자연스러운 변환을 위함.
            
            // The snapshot is taken only at sea, matching the condition under which the exit
            // branch restores it.
            if(GameManager.Instance != null && GameManager.Instance.IsInIsland == false)
            {
                beforeData.Clear();

                for(int i = 0; i < playerShip.subShipList.Count; i++)
                {
                    FormationBeforeShipData data = new FormationBeforeShipData();
                    data.pos = playerShip.subShipList[i].transform.position;
                    data.rot = playerShip.subShipList[i].transform.rotation;
                    data.velocity = playerShip.subShipList[i].myShip.rigidbody.velocity;
                    beforeData.Add(data);
                }
                
            }


            prevUIMode = ui_mainGame.uiMode;
            ui_mainGame.UIMode(EUIMode.Formation);
            // The flagship stops dead so it does not drift while the fleet is being arranged.
            playerShip.rigidbody.velocity = Vector3.zero;
            playerShip.SubShipsTeleport( 1 ); //이펙트 없이 한번 공간이동을 시켜줘서, 속도를 0으로 만들어줌
            
            // Auto-drive is switched off here, and leaving formation mode does not switch it back
            // on.
            playerShip.SetAutoDriveMode(false);
            ui_formation.Clean();
        }

        else 
        {
            ui_mainGame.UIMode( prevUIMode );
            
            // Restores only at sea, mirroring the snapshot condition on entry, then empties the
            // snapshot so a later session starts fresh.
            if(GameManager.Instance != null && GameManager.Instance.IsInIsland == false)
            {
                FollowTarget.Instance.Offset = new Vector3(0f, 0f, -42f); // 진형창을 종료 후에, 원래 FollowTarget의 시점을 재고정한다.

                for(int i = 0; i < playerShip.subShipList.Count; i++)
                {
                    TouchPad.Instance.gameObject.SetActive(true);
                    playerShip.subShipList[i].transform.position = beforeData[i].pos;
                    playerShip.subShipList[i].transform.rotation = beforeData[i].rot;
                    playerShip.subShipList[i].myShip.rigidbody.velocity = beforeData[i].velocity;
                }
                
                beforeData.Clear();
            }
            
        }
    }
    
    struct FormationBeforeShipData
    { 
        public Vector3 pos;
        public Quaternion rot;
        public Vector3 velocity;
    }

    public void AudioClick()
    {
        AudioManager.PlayButtonClick();
    }

    public void WorldMapSetActive( bool active )
    {
        ui_worldMap.gameObject.SetActive( active );
        AudioManager.PlayButtonClick();
        // The scene camera stops rendering while the map covers the screen.
        mainCamera.enabled = !active;
        if( active )
        {
            ui_worldMap.OpenSetPosition( GameManager.Instance.playerShip.transform.position );
            return;
        }
        // Closing the map schedules the double-tap tutorial one second later; any pending call is
        // cancelled first, so closing the map several times quickly still starts it only once.
        if (IsInvoking(nameof(DoubleTapTutorial)))
        {
            CancelInvoke(nameof(DoubleTapTutorial));
        }
        Invoke( nameof(DoubleTapTutorial), 1);
    }

    void DoubleTapTutorial()
    {
        TutorialManager.Instance.StartTutorial("doubletap");
    }

    public void Hit()
    {
        // DOKill restarts the flash on rapid hits. The image jumps to opaque white, waits 0.1 s,
        // then fades to transparent over 0.2 s, so each flash lasts 0.3 s.
        hitImage.DOKill();
        if (hitImage.gameObject.activeSelf == false)
            hitImage.gameObject.SetActive(true);
        hitImage.color = Color.white;
        hitImage.DOColor(new Color(1, 1, 1, 0.0f), 0.2f).SetDelay(0.1f)
        .OnComplete(() => {
            hitImage.gameObject.SetActive(false);
        });
    }

    //게임안에 준비된 보상UI를 출력시킨다.
public void AddReward(Vector3 pos, params Reward[] reward)
    {
        // Each call instantiates a separate reward canvas at the given world position and hands it
        // every reward passed in.
        RewardCanvas rewardCanvas = Instantiate(rewardCanvasSrc, pos, Quaternion.identity).GetComponent<RewardCanvas>();
        rewardCanvas.AddReward(reward);
    }

    //money Icon
    public Sprite GetMoneyIcon(EMonenyType type)
    {
        // Types without a case return null, so callers should handle a missing sprite.
        Sprite value = null;
        switch (type)
        {
            case EMonenyType.diamond:
                value = iconDiamond;
                break;
            case EMonenyType.fish:
                value = iconFish;
                break;
            case EMonenyType.gold:
                value = iconGold;
                break;
            case EMonenyType.iron:
                value = iconIron;
                break;
            case EMonenyType.wood:
                value = iconWood;
                break;
        }
        return value;
    }

    public void GoStageScene()
    {
        // The singleton is cleared immediately; the scene loads only after the 0.5 s fade to black
        // completes.
        Instance = null;
        BlackScreenOn(0.5f, () => SceneManager.LoadSceneAsync("StageScene"));
    }

    public void Thunder()
    {
        StartCoroutine(ThunderCoroutine());
    }

    IEnumerator ThunderCoroutine()
    {
        thunderImage.gameObject.SetActive(true);
        thunderImage.color = new Color(1, 1, 1, 0.745f);
        // The light's colour is captured before it is forced to white, so the fade below can
        // return it. Intensity is not captured: it always ends at 1.2.
        UnityEngine.Color prevColor = directionalLight.color;
        directionalLight.intensity = 60;
        directionalLight.color = UnityEngine.Color.white;

        // Half the time the flash flickers: 0.07 s lit, 0.07 s dark at intensity 1.2, then lit
        // again, before the common fade-out.
        if (UnityEngine.Random.value <= 0.5f)
        {
            // (투명 <-> 불투명) (밝아짐)
            yield return new WaitForSeconds(0.07f);
            directionalLight.intensity = 1.2f;
            directionalLight.color = prevColor;
            thunderImage.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.07f);
            thunderImage.gameObject.SetActive(true);
            directionalLight.intensity = 60;
            directionalLight.color = UnityEngine.Color.white;
        }

        // (흰색 -> 투명) (점점 어두워짐)
        thunderImage.DOColor(new Color(1, 1, 1, 0), 2).SetDelay(0.1f).OnComplete(() => {
            thunderImage.gameObject.SetActive(false);
        });
        directionalLight.DOColor(prevColor, 2).SetDelay(0.1f);

        yield return new WaitForSeconds(0.1f);
        float totalTime = 0;
        // Intensity is lerped by hand from 60 to 1.2 over 2 s: after 1 s percent is 0.5 and
        // intensity is 30.6. Lerp clamps at 1, so the frame where percent passes 1 sets exactly
        // 1.2 and then the loop exits.
        float duration = 2;
        while (true)
        {
            totalTime += Time.deltaTime;
            float percent = totalTime / duration;
            directionalLight.intensity = UnityEngine.Mathf.Lerp(60, 1.2f, percent);
            if (percent > 1)
                break;

            yield return null;
        }
    }

    public void SetTouchBlock( bool isActive )
    {
        // The flag is inverted: true disables the raycaster, so this canvas ignores pointer input
        // while its graphics stay visible.
        canvasRaycaster.enabled = !isActive;
    }

    public void DamageUIGenerate(EDamageType dmgType, Vector3 pos, int damage)
    {
    }

    public void TutorialPlayingButtonsSetActive(bool active)
    {
        foreach (Button button in tutorialPlayingInActiveButtons)
        {
            // Only the Button component is toggled, so disabled buttons stay visible but ignore
            // clicks.
            button.enabled = active;
        }
    }

    public void TutorialRewardBoxUIParent(Transform trans)
    {
        // Setting parent keeps the world position; the anchored z is then zeroed so the chest sits
        // on the new parent's canvas plane.
        rewardChestUITrans.parent = trans;
        Vector3 vec = rewardChestUITrans.anchoredPosition3D;
        vec.z = 0;
        rewardChestUITrans.anchoredPosition3D = vec;
    }

    public void CloudFailPopup()
    {
        cloudFailPop.SetActive( true );
    }
    public void CloudSuccessPopup()
    {
        cloudSuccessPop.SetActive(true);
    }
}
