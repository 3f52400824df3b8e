// Stand-in for the Percent publisher SDK (cross-promotion, tracker, Appsflyer attribution, UUID, config): records calls, no network, no ads.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Percent
{
    public static class Config { public const int GAME_ID = 0; }

    public static class UUIDLoader
    {
        public static string UUID;
        static UUIDLoader() { EngineLoop.OnReset += () => UUID = null; }
        public static bool hasUUID() { return !string.IsNullOrEmpty(UUID); }
        public static string tryGetUUID() { return UUID; }
    }

    public static class CrossPromotion
    {
        public static int AddShowAdsToQueueCount, ShowPrivacyWindowCount;
        public static bool? LastPrivacyWindowArg;
        static CrossPromotion() { EngineLoop.OnReset += () => { AddShowAdsToQueueCount = ShowPrivacyWindowCount = 0; LastPrivacyWindowArg = null; }; }
        public static void addShowAdsToQueue() { AddShowAdsToQueueCount++; }
        public static void showPrivacyWindow(bool b) { ShowPrivacyWindowCount++; LastPrivacyWindowArg = b; }
    }

    public class PercentTracker : MonoBehaviour
    {
        public static readonly List<string> InAppPurchases = new List<string>();
        static PercentTracker() { EngineLoop.OnReset += InAppPurchases.Clear; }
        public void triggerInAppPurchase(string productId) { InAppPurchases.Add(productId); }
    }
}

namespace Percent.Event
{
    public class ReceiptEvent
    {
        public string ProductId, TransactionId, Price, Type;
    }

    public class Appsflyer : MonoBehaviour
    {
        public static readonly List<ReceiptEvent> ValidatedReceipts = new List<ReceiptEvent>();
        static Appsflyer instance;
        static Appsflyer() { EngineLoop.OnReset += () => { ValidatedReceipts.Clear(); instance = null; }; }

        public static Appsflyer Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("Appsflyer");
                    instance = go.AddComponent<Appsflyer>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        void Awake() { if (instance == null) instance = this; }

        public void ValidateReceipt(string key, PurchaseEventArgs args, string price, string type)
        {
            var p = args?.purchasedProduct;
            ValidatedReceipts.Add(new ReceiptEvent { ProductId = p?.definition.id, TransactionId = p?.transactionID, Price = price, Type = type });
        }
    }
}
