/*
 * Drives the in-game store, chest slots, store chest and card queues, and the free-diamond and
 * double-gold timers through scripted taps and waits, and checks what they leave in the player's
 * saved data and on screen. Most tests start with OpenStore or StartAtSavedIsland, act through Do
 * commands, then call Restart to prove the result was saved. Paid products go through FakeStore: a
 * purchase is granted only when NextPurchaseSucceeds is set first, which BuyPaid does. The helper
 * methods near the end read sailor copy counts before and after an action, and Gained turns them
 * into the per-sailor difference that the chest and card tests assert on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The store (J31..J35), reward chests (J36) and crew cards (J37), docked at island 0 with 50 diamonds.</summary>
public class StoreTests : GameTest
{
    /// <summary>
    /// Each property is re-read at every use instead of being cached, so after Restart it returns
    /// the reloaded data, store and IAP objects rather than the ones from before the restart.
    /// </summary>
    static MyData Data => PlayerInfo.Instance.myData;
    static UI_Store Store => UI_Manager.Instance.inappObj;
    static IapManager Iap => IapManager.Instance;

    /// <summary>Docked at island 0 with the store open (its HUD button switches it on).</summary>
    void OpenStore(long diamonds = 50)
    {
        // The callback edits the save before the game loads, so the store opens with exactly this
        // many diamonds.
        StartAtSavedIsland(d => d.diamond = diamonds);
        Do("open UI_Store");
    }

    /// <summary>A purchase the billing stand-in reports paid (this test's own call), then the receipt check's frames.</summary>
    void BuyPaid(string handler)
    {
        FakeStore.NextPurchaseSucceeds = true;
        Do("tap UI_Store." + handler);
        // Three seconds covers the receipt check and the reward popups that follow a granted
        // purchase.
        Do("wait 3");
    }

    /// <summary>
    /// The field may hold either a GameObject or a Component; anything else fails the cast.
    /// activeSelf reports only the object's own flag, so a child of an inactive parent still counts
    /// as on.
    /// </summary>
    static bool On(object owner, string field) { var o = SceneKit.Get(owner, field); return (o as GameObject ?? ((Component)o).gameObject).activeSelf; }
    static bool Shown(string field) { return On(Store, field); }
    /// <summary>
    /// This reads Button.enabled, not interactable, so it checks whether the store has switched the
    /// button component off.
    /// </summary>
    static bool Clickable(string field) { return ((UnityEngine.UI.Button)SceneKit.Get(Store, field)).enabled; }
    static int SailorCards(ESailor s) { return MyInventoryDataManager.Instance.GetMySailorData(s).haveCount; }

    [Fact]
    public void J31_FromTheHostEveryRealMoneyProductIsRefusedAndGrantsNothing()
    {
        OpenStore();
        // Eleven taps with NextPurchaseSucceeds left unset, so every request must reach FakeStore
        // and come back refused.
        foreach (var buy in new[] { "BuyPackStarter", "BuyPackToday", "BuyPackBirds", "BuyPackIntermediate", "BuyPackExpert",
            "BuyParrot", "BuyEagle", "BuyBlackBird", "BuyRemoveAds", "BuyCrystal00", "BuyCrystal05" })
            Do("tap UI_Store." + buy);
        Do("wait 3");
        Assert.Equal(11, FakeStore.PurchaseRequests.Count);
        string screen = Do("screen");
        Assert.Contains("Diamond: 50", screen);
        Assert.DoesNotContain("Loading", screen);
        // A refused purchase must leave every pack, bird, slot and ad flag unset, must queue no
        // chest and must record no receipt.
        Assert.False(Data.isBuyStarter || Data.isHavePirrot || Data.isHaveEagle || Data.isHaveThirdRewardBoxSlot || Data.isRemoveADS);
        Assert.Empty(Data.storeGetRewardBoxList);
        Assert.Empty(Percent.Event.Appsflyer.ValidatedReceipts);
        // Without the starter pack, the starter button stays up and the intermediate pack stays
        // locked and unclickable.
        Assert.True(Shown("btnStarter") && Shown("lockInter") && !Clickable("btnInter"));
        // The open store pauses the game by setting timeScale to 0, and closing it must restore 1.
        Assert.Equal(0f, Time.timeScale);
        Do("close UI_Store");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Store.gameObject.activeSelf);
    }

    [Fact]
    public void J31_APaidCrystalPackPassesTheUnreachableReceiptServerAndIsSaved()
    {
        OpenStore();
        BuyPaid("BuyCrystal03");
        // The diamond count goes from 50 to 2,150, so this pack adds 2,100. Both the screen text
        // and the reloaded save must show it.
        Assert.Contains("Diamond: 2,150", Do("screen"));
        var receipt = Percent.Event.Appsflyer.ValidatedReceipts.Single();
        Assert.Equal(Iap.inapp_crystal_03, receipt.ProductId);
        // The test checks that the public key handed to FakeStore is exactly this string.
        Assert.Equal("YOUR_GOOGLE_PLAY_PUBLIC_KEY", FakeStore.PublicKey);
        Restart();
        Assert.Equal(2150, (long)Data.diamond);
    }

    [Fact]
    public void J31_PacksUnlockInAChainAndShowSoldOut()
    {
        OpenStore();
        BuyPaid("BuyPackStarter");
        Assert.True(Data.isBuyStarter);
        Assert.Equal(1, SailorCards(ESailor.boatswain_s_inappp));
        Assert.True(UI_Manager.Instance.ui_storeGetRewardBox.gameObject.activeSelf, "the bought chests are not shown");
        // Buying one pack shows its sold-out mark and unlocks the next pack, which stays visible
        // and clickable. The expert pack is still locked until the intermediate pack is bought.
        Assert.True(Shown("soldOutStarter") && !Shown("btnStarter") && !Shown("lockInter") && Clickable("btnInter"));
        Assert.True(Shown("lockExpert") && !Clickable("btnExpert"));
        BuyPaid("BuyPackIntermediate");
        Assert.True(Shown("soldOutInter") && !Shown("lockExpert") && Clickable("btnExpert"));
        BuyPaid("BuyPackExpert");
        Assert.True(Shown("soldOutExpert") && !Shown("btnExpert"));
        // After all three packs the count has gone from 50 to 1450, so together they add 1400
        // diamonds.
        Assert.Equal(1450, (long)Data.diamond);
        Restart();
        Assert.True(Data.isBuyStarter && Data.isBuyIntermediate && Data.isBuyExpert);
        // Together the three packs queue 15 chests, 5 of them black, and 10 crew cards, and all of
        // these survive a restart.
        Assert.Equal(15, Data.storeGetRewardBoxList.Count);
        Assert.Equal(10, Data.storeCardList.Count);
        Assert.Equal(5, Data.storeGetRewardBoxList.Count(b => b.boxType == ERewardBox.BLACK));
    }

    [Fact]
    public void J31_TheBirdPackGivesBothBirdsAndTheThirdChestSlot()
    {
        OpenStore();
        var chests = UI_Manager.Instance.ui_mainGame.ui_chestPanel;
        // Slot(3) is the third entry of the chest panel's itemRewardBox list. It stays hidden
        // until isHaveThirdRewardBoxSlot is set.
        var third = Slot(3);
        Assert.False(third.gameObject.activeSelf);
        BuyPaid("BuyPackBirds");
        Assert.True(Data.isHavePirrot && Data.isHaveEagle && Data.isHaveThirdRewardBoxSlot);
        // Each bird sold mark, including the black bird's, must show after the bird pack, and the
        // pack itself leaves the shelf.
        Assert.True(Shown("parrotSoldObj") && Shown("eagleSoldObj") && Shown("blackBirdSoldObj"));
        Assert.False(Shown("parrotObj") || Shown("eagleObj") || Shown("blackBirdObj") || Shown("birdPackObj"));
        Assert.True(third.gameObject.activeSelf);
        Assert.False(On(chests, "lockSlotObj"));
        var ship = GameManager.Instance.playerShipController;
        // Passing true to GetComponentInChildren also searches inactive children, so a bird only
        // needs to be attached to the player ship, not active.
        Assert.NotNull(ship.GetComponentInChildren<Pirrot>(true));
        Assert.NotNull(ship.GetComponentInChildren<Eagle>(true));
    }

    [Fact]
    public void J31_OneBirdAloneTakesTheBirdPackOffTheShelf()
    {
        OpenStore();
        BuyPaid("BuyBlackBird");
        // The black bird alone unlocks the third chest slot but not the parrot or the eagle. Those
        // stay on sale while the bird pack is withdrawn.
        Assert.True(Data.isHaveThirdRewardBoxSlot && !Data.isHavePirrot && !Data.isHaveEagle);
        Assert.True(Shown("blackBirdSoldObj") && Shown("parrotObj") && Shown("eagleObj"));
        Assert.False(Shown("birdPackObj"));
        Assert.NotNull(GameManager.Instance.playerShipController.GetComponentInChildren<ChestBird>(true));
        Restart();
        Assert.True(Data.isHaveThirdRewardBoxSlot);
    }

    [Fact]
    public void J32_OnAnAppleDeviceRestoreGivesBackOwnedProductsWithoutAReceiptCheck()
    {
        OpenStore();
        // The platform is switched only after the store opens, so the Restore tap is the first
        // step to see the Apple platform.
        EngineLoop.SetPlatform(RuntimePlatform.IPhonePlayer);
        FakeStore.RestorableProductIds.AddRange(new[] { Iap.inapp_parrot, Iap.inapp_removeads });
        Do("tap UI_Store.Restore");
        Do("wait 3");
        Assert.Equal(1, FakeStore.RestoreCount);
        Assert.True(Data.isHavePirrot && Data.isRemoveADS);
        Assert.True(Shown("parrotSoldObj") && Shown("removeSoldObj") && !Shown("parrotObj"));
        // Restored products are granted without a validated receipt being recorded.
        Assert.Empty(Percent.Event.Appsflyer.ValidatedReceipts);
        Assert.DoesNotContain("Loading", Do("screen"));
        Restart();
        Assert.True(Data.isHavePirrot && Data.isRemoveADS);
    }

    [Fact]
    public void J32_OnAndroidRestoreOnlyLiftsTheLoadingBlock()
    {
        OpenStore();
        FakeStore.RestorableProductIds.Add(Iap.inapp_parrot);
        Do("tap UI_Store.Restore");
        Do("wait 3");
        // On Android the Restore tap never reaches FakeStore, so nothing is restored. The tap only
        // has to clear the loading text.
        Assert.Equal(0, FakeStore.RestoreCount);
        Assert.False(Data.isHavePirrot);
        Assert.DoesNotContain("Loading", Do("screen"));
    }

    [Theory]
    [InlineData("SelectCardC", 5, ERewardBox.NONE, 0, EGrade.cClass, 1, 0)]
    [InlineData("SelectCardB", 10, ERewardBox.NONE, 0, EGrade.bClass, 1, 0)]
    [InlineData("SelectCardA", 20, ERewardBox.NONE, 0, EGrade.aClass, 1, 0)]
    [InlineData("SelectCardS", 40, ERewardBox.NONE, 0, EGrade.sClass, 1, 0)]
    [InlineData("SelectGoldBoxPack", 80, ERewardBox.GOLD, 1, EGrade.aClass, 1, 0)]
    [InlineData("SelectGoldBoxPack5", 360, ERewardBox.GOLD, 5, EGrade.aClass, 5, 0)]
    [InlineData("SelectBlackBoxPack", 130, ERewardBox.BLACK, 1, EGrade.sClass, 1, 0)]
    [InlineData("SelectBlackBoxPack5", 600, ERewardBox.BLACK, 5, EGrade.sClass, 5, 0)]
    [InlineData("SelectResurrection5", 45, ERewardBox.NONE, 0, EGrade.cClass, 0, 5)]
    [InlineData("SelectResurrection10", 80, ERewardBox.NONE, 0, EGrade.cClass, 0, 10)]
    public void J33_ExactlyThePriceInDiamondsBuysTheItem(string select, int price, ERewardBox box, int boxes, EGrade card, int cards, int tickets)
    {
        // The player starts with exactly the item's price, so a successful purchase must leave 0
        // diamonds. For example, SelectBlackBoxPack5 starts with 600 and ends with 0.
        OpenStore(price);
        Do("tap UI_Store." + select);
        Assert.Contains("BuyPopup/Price: " + price, Do("screen"));
        Do("tap UI_Store.Buy");
        Do("wait 1");
        Assert.False(Shown("popupObj"));
        Assert.Contains("Diamond: 0", Do("screen"));
        Restart();
        Assert.Equal(0, (long)Data.diamond);
        // Store-bought chests are always queued at level 10. For ticket items, boxes and cards are
        // 0, so both counts are 0.
        Assert.Equal(boxes, Data.storeGetRewardBoxList.Count(b => b.boxType == box && b.level == 10));
        Assert.Equal(cards, Data.storeCardList.Count(g => g == card));
        // This sum proves the purchase added nothing beyond the expected boxes and cards.
        Assert.Equal(boxes + cards, Data.storeGetRewardBoxList.Count + Data.storeCardList.Count);
        Assert.Equal(tickets, (int)Data.resurrectionTicket);
    }

    [Fact]
    public void J33_ADiamondShortOpensTheCrystalTabAndSpendsNothing()
    {
        // With 39 diamonds the player is one short of the S-card's price of 40.
        OpenStore(39);
        Do("tap UI_Store.SelectCardS");
        Do("tap UI_Store.Buy");
        Do("wait 1");
        // The field name is spelled panelCanvsGroups in the store. Index 2 is the crystal tab, and
        // only that tab may be active.
        var tabs = (CanvasGroup[])SceneKit.Get(Store, "panelCanvsGroups");
        Assert.True(tabs[2].gameObject.activeSelf);
        Assert.Single(tabs, t => t.gameObject.activeSelf);
        Assert.False(Shown("popupObj"));
        Assert.Equal(39, (long)Data.diamond);
        Assert.Empty(Data.storeCardList);
    }

    /// <summary>
    /// The eight legendary sailors that today's pack may offer. Each reroll must pick one of these.
    /// </summary>
    static readonly ESailor[] Legends = { ESailor.skill_meteor, ESailor.skill_spark, ESailor.skill_windblast, ESailor.skill_avoidEnvironment,
        ESailor.skill_unlimitSubship, ESailor.skill_SubshipGenerateFast, ESailor.skill_healthDown, ESailor.skill_timeIsGold };
    /// <summary>
    /// Only the first text of the refreshPriceText array is read.
    /// </summary>
    static string RerollPrice => ((UnityEngine.UI.Text[])SceneKit.Get(Store, "refreshPriceText"))[0].text;

    [Fact]
    public void J34_EachRerollDoublesItsPriceOffersAnotherLegendAndUnlocksThePack()
    {
        // The save starts with today's pack already bought and rerolling allowed, so rerolls are
        // possible while the pack is locked.
        StartAtSavedIsland(d => { d.isTodayPackCanBuy = false; d.isRefreshTodayPack = true; d.todaySelectedLegendarySailor = ESailor.skill_spark; });
        Do("open UI_Store");
        Assert.True(Shown("lockToday") && !Clickable("btnToday"));
        Assert.Equal("5", RerollPrice);
        var offered = ESailor.skill_spark;
        // Each reroll charges the shown price and doubles it: 50-5=45, 45-10=35, 35-20=15. Each
        // one must also offer a legend different from the last.
        foreach (var (left, next) in new[] { (45, "10"), (35, "20"), (15, "40") })
        {
            Do("tap UI_Store.RefreshLegendaryPack");
            Assert.Equal(left, (long)Data.diamond);
            Assert.Equal(next, RerollPrice);
            Assert.NotEqual(offered, Data.todaySelectedLegendarySailor);
            offered = Data.todaySelectedLegendarySailor;
            Assert.Contains(offered, Legends);
        }
        // After three rerolls the pack becomes buyable again.
        Assert.True(!Shown("lockToday") && Clickable("btnToday"));
        // A fourth reroll costs 40, but only 15 diamonds are left, so the tap must change neither
        // the diamonds nor the offered legend.
        Do("tap UI_Store.RefreshLegendaryPack");
        Assert.Equal(15, (long)Data.diamond);
        Assert.Equal(offered, Data.todaySelectedLegendarySailor);
        Restart();
        // The reroll count and the last legend both survive the restart.
        Assert.Equal(3, Data.todayPackRefreshCount);
        Assert.Equal(offered, Data.todaySelectedLegendarySailor);
    }

    [Fact]
    public void J34_BuyingTodaysPackGivesTheLegendAndFiveSCardsAndLocksIt()
    {
        OpenStore();
        var legend = Data.todaySelectedLegendarySailor;
        Assert.Contains(legend, Legends);
        BuyPaid("BuyPackToday");
        // The pack adds one copy of the offered legend and five S-class store cards, then locks
        // until the next reset.
        Assert.Equal(1, SailorCards(legend));
        Assert.Equal(5, Data.storeCardList.Count(g => g == EGrade.sClass));
        Assert.True(Shown("lockToday") && !Clickable("btnToday"));
        Assert.True(UI_Manager.Instance.cardOpenPopup.gameObject.activeSelf);
        Assert.Contains("StoreCards/CardCount: 5", Do("screen"));
        Restart();
        Assert.False(Data.isTodayPackCanBuy);
        Assert.Equal(5, Data.storeCardList.Count);
    }

    [Fact]
    public void J34_ANewDayAtStartResetsThePackAndItsPrice()
    {
        // Day and month are both taken from yesterday, so the check also sees a new day on the
        // first of a month.
        StartAtSavedIsland(d => { d.lastConnectedDay = System.DateTime.Now.AddDays(-1).Day; d.lastConnectedMonth = System.DateTime.Now.AddDays(-1).Month;
            d.isTodayPackCanBuy = false; d.isRefreshTodayPack = true; d.todayPackRefreshCount = 3; d.todaySelectedLegendarySailor = ESailor.skill_spark; });
        // The reset happens during start-up, before the store is opened.
        Assert.True(Data.isTodayPackCanBuy);
        Assert.Equal(0, Data.todayPackRefreshCount);
        Do("open UI_Store");
        Assert.Equal("5", RerollPrice);
        Assert.True(!Shown("lockToday") && Clickable("btnToday"));
        Assert.NotEqual(ESailor.skill_spark, Data.todaySelectedLegendarySailor);
    }

    [Fact]
    public void J34_MidnightWithTheStoreOpenResetsThePack()
    {
        StartAtSavedIsland(d => d.isTodayPackCanBuy = false);
        Do("open UI_Store");
        Do("tap UI_Store.RefreshLegendaryPack");
        // The reroll above may unlock the pack, so the flag is cleared again. That way only the
        // day change below can set it back to true.
        Data.isTodayPackCanBuy = false;
        Assert.Equal("10", RerollPrice);
        var offered = Data.todaySelectedLegendarySailor;
        // Only the day is moved back. The store's periodic check while open must notice this,
        // reset the pack, price and legend, and store today's day.
        Data.lastConnectedDay = System.DateTime.Now.AddDays(-1).Day;
        Do("wait 0.1");
        Assert.True(Data.isTodayPackCanBuy);
        Assert.Equal("5", RerollPrice);
        Assert.NotEqual(offered, Data.todaySelectedLegendarySailor);
        Assert.Equal(System.DateTime.Now.Day, Data.lastConnectedDay);
        Restart();
        Assert.Equal(0, Data.todayPackRefreshCount);
    }

    /// <summary>
    /// This key names the free-diamond timer in CoolTimeManager.
    /// </summary>
    const string FreeDiamondKey = "KEY_FREEDIA";

    [Fact]
    public void J35_FreeDiamondsFollowTheVideoThenCoolDownForTenMinutes()
    {
        OpenStore();
        Do("tap UI_Store.FreeDiamond");
        Do("wait 1");
        Assert.Equal(1, MoPub.RewardedVideosShown);
        // A fully watched video adds 5 diamonds: 50 becomes 55.
        Assert.Contains("Diamond: 55", Do("screen"));
        Assert.True(Shown("freeDiaCantObj") && !Clickable("freeDiaButton"));
        // Either text passes, so a second or two passing before the screen is read does not fail
        // the test.
        Assert.Matches(@"Store/Time: (10:00|09:5\d)", Do("screen"));
        Restart();
        Assert.Equal(55, (long)Data.diamond);
        Do("open UI_Store");
        // The cooldown is saved, so after a restart the button is still disabled.
        Assert.True(Shown("freeDiaCantObj") && !Clickable("freeDiaButton"));
        CoolTimeManager.AddCooltimeSecondFromNow(FreeDiamondKey, -1);   // the 601 s have passed
        Do("wait 0.1");
        Assert.True(Shown("freeDiaCanObj") && Clickable("freeDiaButton"));
    }

    [Fact]
    public void J35_AVideoClosedEarlyGivesNoDiamondsAndNoCoolTime()
    {
        OpenStore();
        MoPub.RewardedVideoWatchedToEnd = false;
        Do("tap UI_Store.FreeDiamond");
        Do("wait 1");
        Assert.Equal(50, (long)Data.diamond);
        Assert.True(Clickable("freeDiaButton"));
        // The early close starts no timer, so the time left stays at or below zero.
        Assert.True(CoolTimeManager.GetLeftCoolTime(FreeDiamondKey).TotalSeconds <= 0);
    }

    [Fact]
    public void J35_AfterRemoveAdsFreeDiamondsNeedNoVideo()
    {
        OpenStore();
        BuyPaid("BuyRemoveAds");
        Assert.True(Data.isRemoveADS && Shown("removeSoldObj"));
        Do("tap UI_Store.FreeDiamond");
        // With ads removed no video is shown, yet the 5 diamonds are still paid and the cooldown
        // still starts.
        Assert.Equal(0, MoPub.RewardedVideosShown);
        Assert.Equal(55, (long)Data.diamond);
        Assert.False(Clickable("freeDiaButton"));
    }

    [Fact]
    public void J35_DoubleGoldLastsItsCoolTimeAcrossARestart()
    {
        StartAtSavedIsland();
        var dbl = UI_Manager.Instance.ui_mainGame.GetComponentInChildren<UI_DoubleGet>(true);
        Do("tap UI_DoubleGet.Active");
        Assert.True(Data.isGetDouble);
        Assert.True(On(dbl, "activeObj"));
        // Double gold runs for 30 minutes, and the regex again allows a few seconds of drift.
        Assert.Matches(@"DoubleGold/LeftTime: (30:00|29:5\d)", Do("screen"));
        Restart();
        Assert.True(Data.isGetDouble);
        CoolTimeManager.AddCooltimeSecondFromNow("GetDouble", -1);   // the 1801 s have passed
        Do("wait 0.1");
        Assert.False(Data.isGetDouble);
        // The component is looked up again because the restart replaced the UI.
        dbl = UI_Manager.Instance.ui_mainGame.GetComponentInChildren<UI_DoubleGet>(true);
        Assert.True(On(dbl, "inactiveObj"));
        Restart();
        Assert.False(Data.isGetDouble);
    }

    /// <summary>
    /// The data array is zero-based, so level 10 reads entry 9.
    /// </summary>
    static long BoxGold(int level) { return Resources.Load<RewardBoxData>("Data/RewardBoxData").dataArray[level - 1].Gold; }
    static Dictionary<ESailor, int> Copies() { return MyInventoryDataManager.Instance.myData.mySailorDataList.ToDictionary(s => s.sailorType, s => s.haveCount); }
    /// <summary>
    /// Sailors missing from the earlier snapshot count as having had 0 copies. Only sailors still
    /// in the current list are compared, and the result lists each changed sailor with how many
    /// copies it gained.
    /// </summary>
    static List<(ESailor sailor, int copies)> Gained(Dictionary<ESailor, int> before)
    {
        return Copies().Where(kv => kv.Value != (before.TryGetValue(kv.Key, out var n) ? n : 0))
            .Select(kv => (kv.Key, kv.Value - (before.TryGetValue(kv.Key, out var n) ? n : 0))).ToList();
    }
    /// <summary>
    /// Slot 0 is the free box, and slot n is entry n-1 of itemRewardBox. So rewardBoxStatus[0] is
    /// shown by Slot(1).
    /// </summary>
    static UI_ItemRewardBox Slot(int n)
    {
        var chests = UI_Manager.Instance.ui_mainGame.ui_chestPanel;
        return n == 0 ? (UI_ItemRewardBox)SceneKit.Get(chests, "freeBox") : ((List<UI_ItemRewardBox>)SceneKit.Get(chests, "itemRewardBox"))[n - 1];
    }

    /// <summary>The chest popup's Skip and Get buttons, then its fly-in.</summary>
    void TakeChest()
    {
        // The chest popup pauses the game while it is open. Skip and then Get close it, and after
        // the fly-in timeScale is back to 1.
        Assert.True(UI_Manager.Instance.ui_itemBoxPopup.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Do("tap UI_ItemBoxPopup.Skip");
        Do("tap UI_ItemBoxPopup.Get");
        Do("wait 3");
        Assert.False(UI_Manager.Instance.ui_itemBoxPopup.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void J36_AChestSlotOpensWhenItsTimerIsDoneIntoGoldDiamondsAndSailors()
    {
        StartAtSavedIsland(d => d.rewardBoxStatus[0] = new RewardBoxStatus(ERewardBox.GOLD, 10));
        Do("tap UI_ChestPanel.Open");
        var slot = Slot(1);
        Assert.True(On(slot, "openNowObj") && !On(slot, "openObj"));
        // Moving the slot's timer to one second in the past makes the next frame see it as
        // expired.
        CoolTimeManager.AddCooltimeSecondFromNow(slot.MyCoolTimeKey, -1);   // the 3 hours have passed
        Do("wait 0.1");
        Assert.True(On(slot, "openObj"));
        var before = Copies();
        Do("tap UI_ItemRewardBox.Open");
        // A level-10 gold chest adds eight times the level's gold to the starting 5000. It also
        // gives 3 to 6 diamonds and 4 copies of each of two sailors.
        Assert.Equal(5000 + BoxGold(10) * 8, (long)Data.gold);
        Assert.InRange((long)Data.diamond - 50, 3, 6);
        var gained = Gained(before);
        Assert.Equal(2, gained.Count);
        Assert.All(gained, g => Assert.Equal(4, g.copies));
        TakeChest();
        Assert.Contains("Gold: " + (5000 + BoxGold(10) * 8).ToString("N0"), Do("screen"));
        // After the chest is taken, the slot shows needClearObj, and the save has cleared it by
        // the next start.
        Assert.True(On(slot, "needClearObj"));
        Restart();
        Assert.Equal(ERewardBox.NONE, Data.rewardBoxStatus[0].boxType);
        Assert.Equal(5000 + BoxGold(10) * 8, (long)Data.gold);
    }

    [Fact]
    public void J36_OpenNowCostsOneDiamondPerStartedMinute()
    {
        StartAtSavedIsland(d => d.rewardBoxStatus[0] = new RewardBoxStatus(ERewardBox.BRONZE, 10));
        Do("tap UI_ChestPanel.Open");
        Do("wait 0.1");
        // A bronze chest has 900 seconds left, which costs 15 diamonds, so 50 becomes 35.
        Assert.Equal("15", ((UnityEngine.UI.Text)SceneKit.Get(Slot(1), "openNowDiaPriceText")).text);   // 900 s left
        Do("tap UI_ItemRewardBox.OpenNow");
        Assert.Equal(35, (long)Data.diamond);
        Assert.True(On(Slot(1), "openObj"));
        Assert.Equal(ERewardBox.BRONZE, Slot(1).myData.boxType);
        Restart();   // the paid box stays ready to open
        Do("tap UI_ChestPanel.Open");
        Do("wait 0.1");
        Assert.True(On(Slot(1), "openObj") && !On(Slot(1), "openNowObj"));
        Assert.Equal(35, (long)Data.diamond);
    }

    [Fact]
    public void J36_OpenNowWithTooFewDiamondsOpensTheCrystalTab()
    {
        // A black chest's open-now price is more than 50 diamonds, so the tap opens the store on
        // the crystal tab and spends nothing.
        StartAtSavedIsland(d => d.rewardBoxStatus[0] = new RewardBoxStatus(ERewardBox.BLACK, 10));
        Do("tap UI_ChestPanel.Open");
        Do("wait 0.1");
        Do("tap UI_ItemRewardBox.OpenNow");
        Assert.True(Store.gameObject.activeSelf);
        Assert.True(((CanvasGroup[])SceneKit.Get(Store, "panelCanvsGroups"))[2].gameObject.activeSelf);
        Assert.Equal(50, (long)Data.diamond);
        Assert.True(On(Slot(1), "openNowObj"));
    }

    [Fact]
    public void J36_TheFreeBoxAdCutsTenMinutesOnceAndTheBoxGivesLevelGold()
    {
        StartAtSavedIsland();
        Do("tap UI_ChestPanel.Open");
        var free = Slot(0);
        // The free box's 1800-second timer starts with a new game, and its ad button is offered
        // once per timer.
        Assert.True(On(free, "openNowObj") && On(free, "showAdsBtnObj"));   // a new game starts its 30 minutes
        free.ShowAdsMinus10Min();
        Do("wait 0.1");
        Assert.Equal(1, MoPub.RewardedVideosShown);
        // The ad cuts 600 seconds, leaving 1200. The lower bound of 1190 allows for the time that
        // passes before the check.
        Assert.InRange(CoolTimeManager.GetLeftCoolTime(free.MyCoolTimeKey).TotalSeconds, 1190, 1200);
        Assert.False(On(free, "showAdsBtnObj"));
        Restart();
        Do("tap UI_ChestPanel.Open");
        free = Slot(0);
        Assert.True(Data.isWatchedFreeBoxAds);
        Assert.False(On(free, "showAdsBtnObj"));
        CoolTimeManager.AddCooltimeSecondFromNow(free.MyCoolTimeKey, -1);   // the rest has passed
        Do("wait 0.1");
        Assert.True(On(free, "openObj"));
        var before = Copies();
        free.Open();
        Do("wait 0.1");
        Assert.Equal(5000 + BoxGold(10), (long)Data.gold);
        // The free box gives exactly one level's gold, 1 or 2 diamonds and a single copy of one
        // sailor.
        Assert.InRange((long)Data.diamond - 50, 1, 2);
        Assert.Equal(1, Gained(before).Single().copies);
        TakeChest();
        // Taking the box restarts the full 1800-second timer and offers the ad again.
        Assert.InRange(CoolTimeManager.GetLeftCoolTime(free.MyCoolTimeKey).TotalSeconds, 1790, 1800);
        Assert.False(Data.isWatchedFreeBoxAds);
        Assert.True(On(free, "showAdsBtnObj"));
    }

    [Theory]
    [InlineData(ERewardBox.BRONZE, 2, 1, 2, 1, 2)]
    [InlineData(ERewardBox.SILVER, 4, 2, 3, 2, 2)]
    [InlineData(ERewardBox.GOLD, 8, 3, 6, 2, 4)]
    [InlineData(ERewardBox.BLACK, 12, 5, 10, 3, 4)]
    public void J36_StoreAndIslandChestsOpenFromTheHudByTheirGrade(ERewardBox box, int goldTimes, int minDia, int maxDia, int sailors, int copies)
    {
        // Two chests are queued. Opening takes the first one, at level 12, so the gold chest at
        // level 5 must be the one left afterwards.
        StartAtSavedIsland(d => { d.storeGetRewardBoxList.Add(new RewardBoxStatus(box, 12)); d.storeGetRewardBoxList.Add(new RewardBoxStatus(ERewardBox.GOLD, 5)); });
        Assert.Contains("StoreBoxes/BoxCount: 2", Do("screen"));
        var before = Copies();
        Do("tap UI_StoreGetRewardBox.Open");
        // Gold is a multiple of the level's gold set by the grade, for example 12 times for black,
        // 8 times for gold and 2 times for bronze.
        Assert.Equal(5000 + BoxGold(12) * goldTimes, (long)Data.gold);
        Assert.InRange((long)Data.diamond - 50, minDia, maxDia);
        var gained = Gained(before);
        Assert.Equal(sailors, gained.Count);
        Assert.All(gained, g => Assert.Equal(copies, g.copies));
        TakeChest();
        Assert.Contains("StoreBoxes/BoxCount: 1", Do("screen"));
        Restart();
        Assert.Equal(ERewardBox.GOLD, Data.storeGetRewardBoxList.Single().boxType);
    }

    static EGrade GradeOf(ESailor s) { return SailorDataManager.Instance.GetSailorBaseData(s).grade; }

    [Fact]
    public void J37_ACrewCardGivesOneSailorCopyAndTheListIsSaved()
    {
        StartAtSavedIsland(d => { d.storeCardList.Add(EGrade.sClass); d.storeCardList.Add(EGrade.cClass); });
        Assert.Contains("StoreCards/CardCount: 2", Do("screen"));
        var before = Copies();
        Do("tap UI_StoreGetCard.Open");
        // Single requires that exactly one sailor changed. The first queued card, an S-card, must
        // give an S-class sailor.
        var gained = Gained(before).Single();
        Assert.Equal(1, gained.copies);
        Assert.Equal(EGrade.sClass, GradeOf(gained.sailor));
        var card = UI_Manager.Instance.cardOpenPopup;
        Assert.True(card.gameObject.activeSelf && card.isCrew);
        Do("tap CardGotchaAnim.CardOn");
        Assert.True(On(card, "cardSlot"));
        Do("tap CardGotchaAnim.Skip");
        Assert.False(On(card, "skipBtn"));
        Assert.Contains("StoreCards/CardCount: 1", Do("screen"));
        Restart();
        Assert.Equal(EGrade.cClass, Data.storeCardList.Single());
        // The sailor copy gained from the card survives the restart, and only the C-card is still
        // queued.
        Assert.Equal(1, Copies()[gained.sailor] - (before.TryGetValue(gained.sailor, out var n) ? n : 0));

        // With its icon and count fields left empty, the card finds them under itself when shown.
        var cards = (UI_StoreGetCard)HostApp.Find("UI_StoreGetCard");
        // Clearing both fields and toggling the object off and on runs its enable logic, which
        // must find them again under itself.
        SceneKit.Set(cards, "cardIcon", null);
        SceneKit.Set(cards, "cardCountText", null);
        cards.gameObject.SetActive(false);
        Data.storeCardList.Add(EGrade.sClass);
        cards.gameObject.SetActive(true);
        Assert.Contains("StoreCards/CardCount: 2", Do("screen"));
        Assert.NotNull(SceneKit.Get(cards, "cardIcon"));
    }

    [Theory]
    [InlineData(EGrade.cClass)]
    [InlineData(EGrade.bClass)]
    [InlineData(EGrade.aClass)]
    [InlineData(EGrade.sClass)]
    public void J37_ACardDrawsItsOwnGradeMostlyAndNeverALowerOne(EGrade card)
    {
        const int draws = 60;
        // Sixty copies of the same card are queued, and each Open call draws one of them.
        StartAtSavedIsland(d => d.storeCardList.AddRange(Enumerable.Repeat(card, draws)));
        var got = new List<EGrade>();
        for (int i = 0; i < draws; i++)
        {
            var before = Copies();
            UI_Manager.Instance.ui_storeGetCard.Open();
            got.Add(GradeOf(Gained(before).Single().sailor));
        }
        // One frame is advanced after the draws before the queue is checked for being empty.
        EngineLoop.Frame();
        Assert.All(got, g => Assert.True(Rank(g) >= Rank(card), g + " from a " + card + " card"));
        // At least two fifths of the draws must match the card's own grade. With 60 draws that is
        // 24.
        Assert.True(got.Count(g => g == card) >= draws * 2 / 5, string.Join(",", got));
        Assert.Empty(Data.storeCardList);
    }

    /// <summary>
    /// The rank is the index in this order, C lowest and S highest. A grade not in the list gives
    /// -1.
    /// </summary>
    static int Rank(EGrade g) { return System.Array.IndexOf(new[] { EGrade.cClass, EGrade.bClass, EGrade.aClass, EGrade.sClass }, g); }

    [Fact]
    public void J37_WhenNoSailorCanBeGivenTheCardPaysFiveDiamonds()
    {
        StartAtSavedIsland(d => d.storeCardList.Add(EGrade.cClass));
        // Setting every sailor's level to its maxCount leaves no sailor the card can give.
        foreach (var s in MyInventoryDataManager.Instance.myData.mySailorDataList) s.level = s.baseData.maxCount;
        var before = Copies();
        Do("tap UI_StoreGetCard.Open");
        Assert.Empty(Gained(before));
        // Instead of a sailor, the card pays 5 diamonds: 50 becomes 55. The popup then shows the
        // money slot instead of the crew card.
        Assert.Equal(55, (long)Data.diamond);
        var card = UI_Manager.Instance.cardOpenPopup;
        Assert.False(card.isCrew);
        Do("tap CardGotchaAnim.CardOn");
        Assert.True(On(card, "moneyTypeSlot"));
        Assert.False(On(card, "cardSlot"));
        Assert.Empty(Data.storeCardList);
    }
}
