/*
 * Runs whole play sessions through text commands to check the guided tutorial, the tutorial scene,
 * the ad, analytics and purchase hooks, the developer buttons, the stage map and the intro clip.
 * Each test first boots a game with StartAtSavedIsland, Boot or HostApp.Boot. It then drives play
 * through Do, which taps, drags, types, opens, waits or returns the screen text. The asserts read
 * singletons such as PlayerInfo.Instance and GameManager.Instance, and counters such as
 * MoPub.InterstitialsShown.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>
/// Inherits Do, Boot, StartAtSavedIsland, Scene and DataFolder from GameTest, and every test below
/// begins with one of the boot calls.
/// </summary>
public class TutorialAndHooksTests : GameTest
{
    [Fact]
    public void J45_ANewSavePlaysTheGuidedTutorialToItsEndWhichLetsTheWavesBegin()
    {
        StartAtSavedIsland();
        Assert.True(TutorialManager.Instance.IsPlaying("start"));
        // The opening tutorial is passed with three Next taps a second apart, before the fleet is
        // sent out of the dock.
        for (int i = 0; i < 3; i++) { Do("tap TutorialManager.Next"); Do("wait 1"); }
        Do("tap UI_MainGame.OutIsLand");
        Do("wait 7");
        // Sailing out takes the seven seconds waited above, after which the move_base tutorial
        // must be running.
        Assert.True(TutorialManager.Instance.IsPlaying("move_base"));
        Do("drag TouchPanel 0 1");      // holding the pad ends move_base, then the gold box comes
        Do("wait 22");
        Do("drag TouchPanel 0 0");
        Do("wait 20");                  // the first tutorial enemy is sunk by the cannons
        Assert.Contains("Well done", Do("screen"));
        Do("tap TutorialManager.Next");
        Do("wait 55");                  // the second battle
        // Two finished battles still leave the save marked as not having watched the tutorial;
        // only the last tutorial sets the flag.
        Assert.False(PlayerInfo.Instance.myData.isWatchedTutorial);
        // The last tutorial begins once both ships are sunk; its steps end with taps.
        for (int i = 0; i < 30 && !PlayerInfo.Instance.myData.isWatchedTutorial; i++) { Do("tap TutorialManager.Next"); Do("wait 3"); }
        Assert.True(PlayerInfo.Instance.myData.isWatchedTutorial);
        // Booting again reloads the save, so both the flag and the finished battlewasperfect step
        // must have been persisted.
        Boot();
        Assert.True(PlayerInfo.Instance.myData.isWatchedTutorial);
        Assert.True(TutorialManager.Instance.IsHadTutorial("battlewasperfect"));
    }

    [Fact]
    public void J45_TheTutorialSceneRunsFromItsOwnStartAndDocksAtItsIsland()
    {
        // Boots straight into the tutorial scene with the same data folder, instead of going
        // through the saved island.
        HostApp.Boot(DataFolder, Scenes.TutorialSceneName);
        Do("wait 5");
        Assert.Equal(Scenes.TutorialSceneName, Scene);
        Assert.True(TutorialSceneManager.Instance.IsInIsland);
        // The selected island becomes the tutorial island's id, and the screen shows its name.
        Assert.Equal(Scenes.TutorialIslandId, (int)PlayerInfo.Instance.myData.selectedIslandId);
        Assert.Contains("IslandName: Tutorial Island", Do("screen"));
    }

    [Fact]
    public void J46_InterstitialsGoToTheAdsStandInAndRemoveAdsSkipsThemAndRewardedVideos()
    {
        StartAtSavedIsland();
        // Startup must already have queued cross-promotion ads and opened the privacy window with
        // true as its argument.
        Assert.True(Percent.CrossPromotion.AddShowAdsToQueueCount > 0);
        Assert.Equal(true, Percent.CrossPromotion.LastPrivacyWindowArg);
        int shown = MoPub.InterstitialsShown;
        // While ads are not removed, a test interstitial raises the shown count by one.
        Do("tap UI_Manager.TestInterstitial");
        Assert.Equal(shown + 1, MoPub.InterstitialsShown);

        int videos = MoPub.RewardedVideosShown;
        long diamonds = PlayerInfo.Instance.myData.diamond;
        // With isRemoveADS set, the free-diamond reward of 5 is paid with no rewarded video, and a
        // further test interstitial leaves the count unchanged.
        PlayerInfo.Instance.myData.isRemoveADS = true;
        Do("tap UI_Store.FreeDiamond");
        Assert.Equal(videos, MoPub.RewardedVideosShown);
        Assert.Equal(diamonds + 5, (long)PlayerInfo.Instance.myData.diamond);
        Do("tap UI_Manager.TestInterstitial");
        Assert.Equal(shown + 1, MoPub.InterstitialsShown);
    }

    [Fact]
    public void J47_FacebookStartsAndPausesOnHideAndAnalyticsAndAttributionRecordTheirEvents()
    {
        StartAtSavedIsland();
        Assert.True(Facebook.Unity.FB.IsInitialized);
        Assert.True(Facebook.Unity.FB.ActivateAppCount > 0);
        // The hide callback pauses the game by setting timeScale to 0 when passed false, and
        // restores 1 when passed true.
        Facebook.Unity.FB.SimulateHide(false);
        Assert.Equal(0f, Time.timeScale);
        Facebook.Unity.FB.SimulateHide(true);
        Assert.Equal(1f, Time.timeScale);

        Do("tap UI_Store.FreeDiamond");
        // The free-diamond tap must log an analytics event whose label is the string below.
        Assert.Contains(GoogleAnalyticsV3.Events, e => e.label == "무료 다이아");
        Do("open UI_Store");
        // The next store purchase succeeds; three seconds later its receipt has been validated and
        // the product recorded as an in-app purchase.
        UnityEngine.Purchasing.FakeStore.NextPurchaseSucceeds = true;
        Do("tap UI_Store.BuyCrystal00");
        Do("wait 3");
        string product = IapManager.Instance.inapp_crystal_00;
        // Single throws unless exactly one receipt was validated.
        Assert.Equal(product, Percent.Event.Appsflyer.ValidatedReceipts.Single().ProductId);
        Assert.Contains(product, Percent.PercentTracker.InAppPurchases);
    }

    [Fact]
    public void J48_DeveloperHooksDoWhatTheirBodiesSay()
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.AddMoney 100");
        Do("tap UI_Manager.AddDiamond 7");
        Do("tap UI_Manager.TestAddBlackBox");
        Do("tap UI_Manager.FrameRate 30");
        Do("tap UI_Manager.AddEagle");
        var data = PlayerInfo.Instance.myData;
        // If each add hook adds its argument, these totals mean the save started with 5000 gold
        // and 50 diamonds.
        Assert.Equal(5100L, (long)data.gold);
        Assert.Equal(57L, (long)data.diamond);
        // TestAddBlackBox must leave ten BLACK boxes at level 59 in the store reward list.
        Assert.Equal(10, data.storeGetRewardBoxList.Count(b => b.boxType == ERewardBox.BLACK && b.level == 59));
        Assert.Equal(30, Application.targetFrameRate);
        Assert.NotNull(GameManager.Instance.playerShip.GetComponentInChildren<Eagle>());

        Do("type WorldChanger.worldInputField 9");
        Do("tap WorldChanger.WorldNumberCheck");
        // The number check rewrites an entered 9 as 6 in the field.
        Assert.Equal("6", ((UnityEngine.UI.InputField)SceneKit.Get(HostApp.Find("WorldChanger"), "worldInputField")).text);
        // A field that holds no number keeps the world map open and changes nothing.
        Do("tap UI_Manager.WorldMapSetActive true");
        Do("type WorldChanger.worldInputField");
        Assert.Equal("", Do("tap WorldChanger.Go"));
        Assert.True(UI_Manager.Instance.ui_worldMap.gameObject.activeSelf);
        Assert.Equal(1, (int)PlayerInfo.Instance.myData.selectedWorldNum);
        Do("type WorldChanger.worldInputField 2");
        // A valid entry makes Go change the selected world, and world 2 is built within the
        // three-second wait.
        Do("tap WorldChanger.Go");
        Do("wait 3");
        Assert.Equal(2, (int)PlayerInfo.Instance.myData.selectedWorldNum);
        Assert.Equal(2, GameManager.Instance.worldManager.selectedWorldData.worldNum);
        // Sunk in a world without the saved island, the ship respawns at sea, playable.
        SinkFlagship();
        Do("wait 15");
        Assert.True(GameManager.Instance.playerShip != null && !GameManager.Instance.IsInIsland);
        Assert.DoesNotContain("Loading", Do("screen"));
        Assert.True(HostApp.Find("TouchPanel").gameObject.activeInHierarchy);

        // Reset must both ask the engine loop to quit and delete the MyData key from
        // ObscuredPrefs.
        Do("tap UI_Manager.Reset");
        Assert.True(EngineLoop.QuitRequested);
        Assert.False(ObscuredPrefs.HasKey("MyData"));
    }

    [Fact]
    public void J4_TheStageMapMovesTheShipIconOnlyToUnlockedStages()
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.GoStageScene");
        Do("wait 1");
        Assert.Equal("StageScene", Scene);
        // The best stage is set to 7 after the scene has loaded, so stage 2 is unlocked and stage
        // 9 is not.
        PlayerInfo.Instance.myData.myBestStage = 7;
        var ship = (RectTransform)SceneKit.Get(HostApp.Find("UI_StagePopup"), "shipImageRectTransform");
        Do("tap UI_StagePopup.StageSelect 2");
        Do("wait 1");
        // The icon sits at the stage node plus a fixed offset; tapping locked stage 9 leaves it
        // where stage 2 put it.
        Assert.Equal(Scenes.StageNodePosition(2) + Scenes.StageShipOffset, (Vector2)ship.position);
        Do("tap UI_StagePopup.StageSelect 9");
        Do("wait 1");
        Assert.Equal(Scenes.StageNodePosition(2) + Scenes.StageShipOffset, (Vector2)ship.position);
    }

    [Fact]
    public void J2_TheIntroClipCallsRunWhenTapped()
    {
        Boot();
        var intro = (Intro)HostApp.Find("Intro");
        Do("tap Intro.RainStart");
        Assert.True(intro.ptcl_rain.gameObject.activeSelf);
        Do("tap Intro.Player1_burn 2");
        Assert.All(intro.ptcl_player1_burn, p => Assert.True(p.gameObject.activeSelf));
        Do("tap Intro.Thunder");
        Do("wait 0.2");
        // The thunder clip is only checked after a 0.2-second wait.
        Assert.Equal("thunderClip", ((AudioSource)SceneKit.Get(intro, "effectAudioSource")).lastOneShot);
        Do("tap Intro.KrakenAttackOne");
        Assert.Equal("Attack", ((Animator)SceneKit.Get(intro.krakenLegOne, "anim")).currentState);
        Do("tap Intro.RatinStop");
        Assert.False(intro.ptcl_rain.gameObject.activeSelf);
    }
}
