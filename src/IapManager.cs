/*
 * Sells and restores in-app products through Unity Purchasing and grants their rewards. One
 * surviving instance registers the Inspector product ids for Google Play at Start and acts as the
 * store listener. BuyProductID marks the request with checkReceipt and isBuy and starts a
 * purchase. ProcessPurchase then posts the purchase token to a validation server for that
 * purchase, or grants at once when checkReceipt is clear, as after a restore. Every grant ends in
 * handlePurchaseSuccess, which updates PlayerInfo, refreshes UI and reports analytics only for
 * fresh buys.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using Boomlagoon.JSON;
using Percent;
using Percent.Event;
using GooglePlayGames.BasicApi;

public class IapManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// True after BuyProductID, while RestorePurchases and RestoreCheck clear it; ProcessPurchase
    /// reads it to choose between server validation and granting directly.
    /// </summary>
    bool checkReceipt = false;

    static IapManager sInstance = null;
    public static IapManager Instance
    {
        get { return sInstance; }
        private set { }
    }

    /// <summary>
    /// Looked up only on the surviving instance; handlePurchaseSuccess reports fresh purchases to
    /// it when it is present.
    /// </summary>
    PercentTracker percentTracker;
    private void Awake()
    {
        // Keeps the first instance alive across scene loads and destroys any later copy, so
        // Instance points to the object that owns the store listener.
        if (sInstance == null)
        { percentTracker = GetComponent<PercentTracker>();
            sInstance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Store product ids set in the Inspector; each is registered in InitializePurchasing and
    /// matched by ordinal comparison in handlePurchaseSuccess, where an id with no matching branch
    /// grants nothing.
    /// </summary>
    [Header("etc")]
    public string inapp_removeads;
    public string inapp_parrot;
    public string inapp_eagle;
    public string inapp_blackbird;

    //packages
    [Header("package")]
    public string inapp_pack_starter;
    public string inapp_pack_today;
    public string inapp_pack_birds;
    public string inapp_pack_inter;
    public string inapp_pack_expert;

    [Header("Crystal")]
    public string inapp_crystal_00;
    public string inapp_crystal_01;
    public string inapp_crystal_02;
    public string inapp_crystal_03;
    public string inapp_crystal_04;
    public string inapp_crystal_05;


    /// <summary>
    /// Static so a connected store survives this object and scene loads, letting Start skip
    /// initialisation; OnApplicationQuit clears both.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Given to the Google Play configuration in InitializePurchasing and to every Appsflyer
    /// receipt report in handlePurchaseSuccess.
    /// </summary>
    private const string PUBLICKEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    /// <summary>
    /// Receipt validation endpoints; sendPostReceipt switches to the second one in debug builds.
    /// </summary>
    string receiptUrl = "https://api.receipts.example/v3/receipt/validation";
    string receiptDevUrl = "https://dev.receipts.example/v3/receipt/validation";
    /// <summary>
    /// Refreshed from Config.GAME_ID and UUIDLoader before each purchase and each validation post;
    /// uuid keeps its previous value when no UUID is stored.
    /// </summary>
    string gameID = "";
    string uuid = "0000";

    /// <summary>
    /// Optional hooks for a blocking loading overlay; the paths that end a purchase, a restore or a
    /// failed initialisation call loadingBlockOff when it is set.
    /// </summary>
    public System.Action loadingBlockOn;
    public System.Action loadingBlockOff;


    /// <summary>
    /// Set only when BuyProductID actually starts a purchase and cleared at the end of
    /// handlePurchaseSuccess; it limits Appsflyer, PercentTracker and Google Analytics reporting to
    /// fresh purchases rather than restored ones.
    /// </summary>
    bool isBuy = false;


    /// <summary>
    /// Initialises only when no controller is connected yet, since the static references outlive
    /// this object.
    /// </summary>
    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Registers every Inspector product id as both the generic id and its Google Play id, then
    /// starts asynchronous initialisation whose outcome arrives in OnInitialized or
    /// OnInitializeFailed.
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            Debug.Log("init return");
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(inapp_removeads, ProductType.NonConsumable, new IDs() { { inapp_removeads, GooglePlay.Name } });
        builder.AddProduct(inapp_parrot, ProductType.NonConsumable, new IDs() { { inapp_parrot, GooglePlay.Name } });
        builder.AddProduct(inapp_eagle, ProductType.NonConsumable, new IDs() { { inapp_eagle, GooglePlay.Name } });
        builder.AddProduct(inapp_blackbird, ProductType.NonConsumable, new IDs() { { inapp_blackbird, GooglePlay.Name } });
        // Packs and crystals registered as consumable can be bought repeatedly and are not
        // returned by a restore.
        builder.AddProduct(inapp_pack_starter, ProductType.Consumable, new IDs() { { inapp_pack_starter, GooglePlay.Name } });
        builder.AddProduct(inapp_pack_today, ProductType.Consumable, new IDs() { { inapp_pack_today, GooglePlay.Name } });
        // The bird pack is registered as non-consumable, unlike the other packs, so the store
        // keeps it as a permanent entitlement.
        builder.AddProduct(inapp_pack_birds, ProductType.NonConsumable, new IDs() { { inapp_pack_birds, GooglePlay.Name } });
        builder.AddProduct(inapp_pack_inter, ProductType.Consumable, new IDs() { { inapp_pack_inter, GooglePlay.Name } });
        builder.AddProduct(inapp_pack_expert, ProductType.Consumable, new IDs() { { inapp_pack_expert, GooglePlay.Name } });
        builder.AddProduct(inapp_crystal_00, ProductType.Consumable, new IDs() { { inapp_crystal_00, GooglePlay.Name } });
        builder.AddProduct(inapp_crystal_01, ProductType.Consumable, new IDs() { { inapp_crystal_01, GooglePlay.Name } });
        builder.AddProduct(inapp_crystal_02, ProductType.Consumable, new IDs() { { inapp_crystal_02, GooglePlay.Name } });
        builder.AddProduct(inapp_crystal_03, ProductType.Consumable, new IDs() { { inapp_crystal_03, GooglePlay.Name } });
        builder.AddProduct(inapp_crystal_04, ProductType.Consumable, new IDs() { { inapp_crystal_04, GooglePlay.Name } });
        builder.AddProduct(inapp_crystal_05, ProductType.Consumable, new IDs() { { inapp_crystal_05, GooglePlay.Name } }); 

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(PUBLICKEY);


        // This object becomes the IStoreListener, so the store calls OnInitialized,
        // ProcessPurchase and the failure callbacks here.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Both lines carry the same label; the first reports the controller and the second the
        // extension provider.
        Debug.Log("m_StoreExtensionProvider : " + (m_StoreController != null).ToString());
        Debug.Log("m_StoreExtensionProvider : " + (m_StoreExtensionProvider != null).ToString());
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    /// <summary>
    /// Refreshes gameID and uuid for the later validation post, marks the request for validation,
    /// covers the screen, and removes the cover again at once if the store is not ready or the
    /// product is unknown or unavailable.
    /// </summary>
    public void BuyProductID(string productId)
    {
        gameID = Config.GAME_ID.ToString();
        if (UUIDLoader.hasUUID())
        {
            uuid = UUIDLoader.tryGetUUID();
        }

        // Set before the store answers, because ProcessPurchase reads it when the purchase result
        // arrives.
        checkReceipt = true;

        if (loadingBlockOn != null)
            loadingBlockOn();

        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                isBuy = true;
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                if (loadingBlockOff != null)
                    loadingBlockOff();

                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
            if (loadingBlockOff != null)
                loadingBlockOff();
        }
    }

    /// <summary>
    /// Holds the loading cover for one second through RestoreCheck and clears the transaction log;
    /// with checkReceipt cleared, products the store then delivers to ProcessPurchase are granted
    /// without server validation. A failure to clear the log is only logged.
    /// </summary>
    public void MakeAndroidRestore()
    {
        RestoreCheck();

        try
        {
            UnityPurchasing.ClearTransactionLog();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // Cleared so products restored through ProcessPurchase are granted directly instead of
        // being posted for validation.
        checkReceipt = false;

        if (loadingBlockOn != null)
            loadingBlockOn();

        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");

            if (loadingBlockOff != null)
                loadingBlockOff();

            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                // The result only picks the log line and the sound; restored products arrive
                // separately through ProcessPurchase, and both branches remove the loading cover.
                if (result)
                {
                    AudioManager.Instance.PlaySFX("ui_inapp_buy");
                    Debug.Log("****************\t\t\tRestore Successsss\t\t\t****************");
                    if (loadingBlockOff != null)
                        loadingBlockOff();
                }
                else
                {
                    Debug.Log("****************\t\t\tRestore Failedddddd\t\t\t****************");
                    if (loadingBlockOff != null)
                        loadingBlockOff();
                }
            });
        }
        else
        {
            // Non-Apple platforms end here without contacting the store.
            if (loadingBlockOff != null)
                loadingBlockOff();

            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    /// <summary>
    /// Clears checkReceipt and holds the loading cover for a fixed time through
    /// RestoreCheckDirection; it waits on nothing from the store.
    /// </summary>
    public void RestoreCheck()
    {
        checkReceipt = false;

        if (loadingBlockOn != null)
            loadingBlockOn();

        StartCoroutine(RestoreCheckDirection());
    }

    IEnumerator RestoreCheckDirection()
    {
        // WaitForSeconds runs on scaled time, so with a time scale of 0.5 this wait lasts two real
        // seconds.
        yield return new WaitForSeconds(1.0f);

        if (loadingBlockOff != null)
            loadingBlockOff();
    }

    //  
    // --- IStoreListener
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// Removes the cover so a caller that showed it is not left blocked; the static references stay
    /// null, so later buys fail the IsInitialized check.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        if (loadingBlockOff != null)
            loadingBlockOff();

        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Returns Complete at once in both branches, so the store finishes the transaction before the
    /// validation coroutine has an answer; the reward is granted later by handlePurchaseSuccess, or
    /// not at all if the server replies false.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (checkReceipt)
        {
            StartCoroutine(sendPostReceipt(args));
        }
        else
        {
            handlePurchaseSuccess(args);
        }
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log("OnPurchaseFailed");

        if (loadingBlockOff != null)
            loadingBlockOff();
    }

    /// <summary>
    /// Clears the static store references so IsInitialized reports false afterwards.
    /// </summary>
    void OnApplicationQuit()
    {
        m_StoreController = null;
        m_StoreExtensionProvider = null;
    }

    /// <summary>
    /// Posts os, gameId, uuid and the token payload as a form and grants according to the reply:
    /// "true", any other text, or no reply within about ten seconds lead to handlePurchaseSuccess,
    /// while "false" only removes the loading cover.
    /// </summary>
    IEnumerator sendPostReceipt(PurchaseEventArgs args)
    {
        Debug.Log("Start receipt validation");

        string os = "android";
        string payload = buildAndroidPayload(args);
        Debug.Log("receipt payload length : " + payload.Length);
        gameID = Config.GAME_ID.ToString();
        if (UUIDLoader.hasUUID())
        {
            uuid = UUIDLoader.tryGetUUID();
        }

        WWWForm form = new WWWForm();
        form.AddField("os", os);
        form.AddField("gameId", gameID);
        form.AddField("uuid", uuid);
        form.AddField("payload", payload);

        string url = receiptUrl;
        Debug.Log("url : " + url + form.data.ToString());

        // Debug builds post to the development endpoint instead.
        if (Debug.isDebugBuild)
        {
            url = receiptDevUrl;
        }

        WWW www = new WWW(url, form);
        // The timer adds each frame's deltaTime, so at 60 frames per second the ten-second limit
        // is reached after about 600 frames; on expiry the product is granted without a verdict.
        float timer = 0.0f;
        while (!www.isDone)
        {
            if (timer > 10.0f)
            {
                Debug.Log("Receipt request time expired");
                handlePurchaseSuccess(args);
                www.Dispose();
                yield break;
            }
            timer += Time.deltaTime;
            yield return null;
        }
        yield return www;

        // A reply of exactly "false" withholds the reward, even though the store already treats
        // the transaction as finished.
        if (www.text.Equals("false"))//false == fail
        {
            www.Dispose();

            if (loadingBlockOff != null)
                loadingBlockOff();

            yield break;
        }
        else if (www.text.Equals("true"))//true
        {
            Debug.Log("Receipt validation SUCCESS. It's valid receipt.");
            handlePurchaseSuccess(args);
        }
        else// receipt server no response
        {
            // Any other reply, such as an empty body, is handled like a successful validation.
            Debug.Log("Receipt validation No Response.");
            handlePurchaseSuccess(args);
        }

        www.Dispose();
    }


    /// <summary>
    /// Strips backslashes in place so an escaped JSON string taken from an outer object can be
    /// parsed again; for example the text {\"id\":1} becomes {"id":1}.
    /// </summary>
    private void JsEval(ref string json)
    {
        for (int i = 0; i < json.Length; i++)
        {
            if (string.Equals("\\", json[i].ToString()))
            {
                json = json.Remove(i, 1);
            }
        }
    }
    /// <summary>
    /// Digs the purchase token out of the Unity receipt: the receipt's Payload field holds escaped
    /// JSON whose json field holds further escaped JSON, and each layer passes through JsEval
    /// before the next is parsed. The token is then wrapped with the app identifier and product id
    /// into a small JSON object for the validation post.
    /// </summary>
    private string buildAndroidPayload(PurchaseEventArgs args)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("{\"packageName\":\"");
        sb.Append(Application.identifier);
        sb.Append("\",\"productId\":\"");
        sb.Append(args.purchasedProduct.definition.id);
        sb.Append("\",\"token\":\"");
        string inifiniteparse1 = JSONObject.Parse(args.purchasedProduct.receipt).GetString("Payload");
        JsEval(ref inifiniteparse1);
        string inifiniteparse2 = JSONObject.Parse(inifiniteparse1).GetString("json");
        JsEval(ref inifiniteparse2);
        string inifiniteparse3 = JSONObject.Parse(inifiniteparse2).GetString("purchaseToken");
        sb.Append(inifiniteparse3);
        sb.Append("\"}");
        Debug.Log("sb length : " + sb.Length);
        return sb.ToString();
    }

    /// <summary>
    /// Grants the reward for one product id. Permanent items set a PlayerInfo flag and save, packs
    /// add flags, reward boxes, EGrade.sClass cards and diamonds, and crystal products only add
    /// diamonds. For fresh purchases each branch also sends a receipt report with a fixed price
    /// label and consume type. An unmatched id sets isSuccess to false, which skips the sound and
    /// analytics but still removes the loading cover.
    /// </summary>
    void handlePurchaseSuccess(PurchaseEventArgs args)
    {
        bool isSuccess = true;

        if (String.Equals(args.purchasedProduct.definition.id, inapp_removeads, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.myData.isRemoveADS = true;

            PlayerInfo.Instance.SaveData();

            if (UI_Manager.Instance != null)
                UI_Manager.Instance.inappObj.Refresh();

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "4.99", "NonConsume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_parrot, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.myData.isHavePirrot = true;

            PlayerInfo.Instance.SaveData();

            // Spawning happens only when a GameManager and ship controller exist; the saved flag
            // is set either way.
            if (GameManager.Instance != null && GameManager.Instance.playerShipController != null)
                GameManager.Instance.playerShipController.GeneratePirrot();

            if (UI_Manager.Instance != null)
                UI_Manager.Instance.inappObj.Refresh();

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "4.99", "NonConsume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_eagle, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.myData.isHaveEagle = true;

            PlayerInfo.Instance.SaveData();

            if (GameManager.Instance != null && GameManager.Instance.playerShipController != null)
                GameManager.Instance.playerShipController.GenerateEagle();

            if (UI_Manager.Instance != null)
                UI_Manager.Instance.inappObj.Refresh();

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "4.99", "NonConsume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_blackbird, StringComparison.Ordinal))
        {
            // The blackbird product sets the third reward box slot flag; the chest panel rechecks
            // it and the ship spawns the chest bird.
            PlayerInfo.Instance.myData.isHaveThirdRewardBoxSlot = true;

            PlayerInfo.Instance.SaveData();

            if (UI_Manager.Instance != null)
            {
                UI_Manager.Instance.ui_chestPanel.CheckHaveThridBox();
                UI_Manager.Instance.inappObj.Refresh();
            }

            if (GameManager.Instance != null && GameManager.Instance.playerShipController != null)
                GameManager.Instance.playerShipController.GenerateChestBird();

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "4.99", "NonConsume");
        }

        else if (String.Equals(args.purchasedProduct.definition.id, inapp_pack_starter, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.myData.isBuyStarter = true;

            PlayerInfo.Instance.SaveData();

            MyInventoryDataManager.Instance.AddSailor(ESailor.boatswain_s_inappp, 1);
            // Insert at index 0 puts the five new GOLD boxes at the front of the store reward
            // list, each at the current main ship level cast to int.
            for (int i = 0; i < 5; i++)
            {
                PlayerInfo.Instance.myData.storeGetRewardBoxList.Insert(0, new RewardBoxStatus(ERewardBox.GOLD, (int)PlayerInfo.Instance.myData.mainShipLevel));
            }
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 100, true, 0.0f, 0.5f);

            UI_Manager.Instance.ui_storeGetRewardBox.Refresh();
            UI_Manager.Instance.inappObj.Refresh();

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "4.99", "NonConsume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_pack_today, StringComparison.Ordinal))
        {
            // Opens the legend selection first and marks the pack as no longer buyable; saving
            // happens only after the cards are added.
            UI_Manager.Instance.inappObj.OpenSelectedLegend();

            PlayerInfo.Instance.myData.isTodayPackCanBuy = false;

            for (int i = 0; i < 5; i++)
            {
                PlayerInfo.Instance.myData.storeCardList.Insert(0, EGrade.sClass);
            }
            UI_Manager.Instance.ui_storeGetCard.Refresh();
            UI_Manager.Instance.inappObj.Refresh();
            PlayerInfo.Instance.SaveData();

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "4.99", "NonConsume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_pack_inter, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.myData.isBuyIntermediate = true;

            PlayerInfo.Instance.SaveData();

            for (int i = 0; i < 5; i++)
            {
                // Each pass adds one BLACK reward box and one EGrade.sClass card at the front of
                // their lists, so five passes give five of each.
                PlayerInfo.Instance.myData.storeGetRewardBoxList.Insert(0, new RewardBoxStatus(ERewardBox.BLACK, (int)PlayerInfo.Instance.myData.mainShipLevel));
                PlayerInfo.Instance.myData.storeCardList.Insert(0, EGrade.sClass);
            }
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 300, true, 0.0f, 0.5f);

            UI_Manager.Instance.ui_storeGetCard.Refresh();
            UI_Manager.Instance.ui_storeGetRewardBox.Refresh();
            UI_Manager.Instance.inappObj.Refresh();

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "9.99", "NonConsume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_pack_expert, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.myData.isBuyExpert = true;

            PlayerInfo.Instance.SaveData();

            for (int i = 0; i < 5; i++)
            {
                PlayerInfo.Instance.myData.storeGetRewardBoxList.Insert(0, new RewardBoxStatus(ERewardBox.GOLD, (int)PlayerInfo.Instance.myData.mainShipLevel));
                PlayerInfo.Instance.myData.storeCardList.Insert(0, EGrade.sClass);
            }
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 1000, true, 0.0f, 0.5f);

            UI_Manager.Instance.ui_storeGetCard.Refresh();
            UI_Manager.Instance.ui_storeGetRewardBox.Refresh();
            UI_Manager.Instance.inappObj.Refresh();

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "17.99", "NonConsume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_pack_birds, StringComparison.Ordinal))
        {
            // Sets all three single-bird flags at once, the same flags the parrot, eagle and
            // blackbird products set one by one.
            PlayerInfo.Instance.myData.isHaveEagle = true;
            PlayerInfo.Instance.myData.isHavePirrot = true;
            PlayerInfo.Instance.myData.isHaveThirdRewardBoxSlot = true;

            if (UI_Manager.Instance != null)
            {
                UI_Manager.Instance.ui_chestPanel.CheckHaveThridBox();
                UI_Manager.Instance.inappObj.Refresh();
            }

            PlayerInfo.Instance.SaveData();

            if (GameManager.Instance != null && GameManager.Instance.playerShipController != null)
            {
                GameManager.Instance.playerShipController.GenerateEagle();
                GameManager.Instance.playerShipController.GeneratePirrot();
                GameManager.Instance.playerShipController.GenerateChestBird();
            }

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "4.99", "NonConsume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_crystal_00, StringComparison.Ordinal))
        {
            // Unlike the flag-based branches, crystal branches make no SaveData call here.
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 100, true, 0.0f, 0.5f);

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "1.99", "Consume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_crystal_01, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 300, true, 0.0f, 0.5f);

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "4.99", "Consume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_crystal_02, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 1000, true, 0.0f, 0.5f);

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "14.99", "Consume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_crystal_03, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 2100, true, 0.0f, 0.5f);

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "29.99", "Consume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_crystal_04, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 3900, true, 0.0f, 0.5f);

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "49.99", "Consume");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, inapp_crystal_05, StringComparison.Ordinal))
        {
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 7400, true, 0.0f, 0.5f);

            if (isBuy)
                Appsflyer.Instance.ValidateReceipt(PUBLICKEY, args, "89.99", "Consume");
        }

        else
        {
            // An unknown id grants nothing; the cover is still removed below.
            isSuccess = false;

            Debug.Log("PURCHASE FAILED");
        }

        if (loadingBlockOff != null)
            loadingBlockOff();

        if (isSuccess)
        {
            AudioManager.Instance.PlaySFX("ui_inapp_buy");
            // Restored grants skip the tracker and Google Analytics events because isBuy is false
            // for them.
            if (isBuy)
            {
                if (percentTracker != null)
                {
                    percentTracker.triggerInAppPurchase(args.purchasedProduct.definition.id);
                }
                GoogleAnalyticsV3.instance.LogEvent("Inapp", "Buy", args.purchasedProduct.definition.id, 1);
            }
            Debug.Log(args.purchasedProduct.definition.id + " Buy Success");
        }


        // Cleared after every grant so the next restored delivery is not reported as a fresh
        // purchase.
        isBuy = false;
    }
}
