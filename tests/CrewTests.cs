/*
 * Drives the game through text commands sent by Do and checks five areas: fishing income, the fish
 * market, crew upgrades, crew sales and crew seated on ships. Most tests seed a save through
 * StartWith, which boots at the saved island, applies changes to player and inventory data, saves
 * both and restarts so the game loads them as a player would. Each test then taps UI handlers and
 * waits. It checks both the rendered screen text and the underlying MyData or inventory values. A
 * closing Boot reloads the same data folder to prove the result was saved. Live components are
 * found by Active, and private fields are read through SceneKit.Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J21 fishing, J22 the market, J23 crew upgrade, J24 crew sale, J25 crew on a ship.</summary>
public class CrewTests : GameTest
{
    /// <summary>
    /// These are expression-bodied, so each access reads the singleton again and follows whatever
    /// instance is current after a Boot instead of one captured earlier.
    /// </summary>
    static MyInventoryDataManager Inv => MyInventoryDataManager.Instance;
    static MyData Data => PlayerInfo.Instance.myData;
    static UI_MainGame Main => UI_Manager.Instance.ui_mainGame;

    /// <summary>A saved game docked at island 0, changed by setup before a restart.</summary>
    void StartWith(Action setup)
    {
        StartAtSavedIsland();
        setup();
        // Player data and inventory are saved by separate calls; the following Restart loads only
        // what was saved, so dropping either call would lose that half of the setup.
        PlayerInfo.Instance.SaveData();
        Inv.SaveData();
        Restart();
    }

    /// <summary>The active component of that type that matches (a card, a slot).</summary>
    static T Active<T>(Func<T, bool> match) where T : Component
    {
        // Returns the first T under any scene root whose GameObject is active in the hierarchy and
        // passes match; LINQ First throws InvalidOperationException when none does, so a missing
        // card or slot fails the test at this call.
        return EngineLoop.SceneRoots.SelectMany(r => r.GetComponentsInChildren<T>())
            .First(c => c.gameObject.activeInHierarchy && match(c));
    }

    /// <summary>
    /// Casts what SceneKit.Get returns for that field name to a UI Text and returns its string; a
    /// field of another type throws InvalidCastException.
    /// </summary>
    static string Text(object c, string field) { return ((Text)SceneKit.Get(c, field)).text; }

    // ---- J21 fishing ----

    static FishingIcon FishIcon => UnityEngine.Object.FindObjectOfType<FishingIconManager>().GetComponentsInChildren<FishingIcon>(true).Single();

    [Fact]
    public void J21_AFishingBoatPaysTheSheetsAttackAtItsLevelOnlyAtSea()
    {
        StartWith(() => { Inv.AddNewShip(EShipType.Fishing, true); PlayerInfo.Instance.SetShipLevel(EShipType.Fishing, 181); });
        Do("wait 12");
        Assert.Equal(0L, (long)Data.fish);
        Assert.False(FishIcon.gameObject.activeInHierarchy);

        // Leaving the island is what starts the pay; the one-second wait lets the icon appear
        // before it is checked.
        Do("tap UI_MainGame.OutIsLand");
        Do("wait 1");
        Assert.True(FishIcon.gameObject.activeInHierarchy);
        // Ten seconds at sea give one payment, so the total equals the level's Attack once.
        Do("wait 10");
        Assert.Equal(39L, (long)Data.fish);   // SubFishShipData level 181: Attack 39
        Assert.Contains("RewardSlot(Clone)/Amount: 39", Do("screen"));

        // Back at Port Haven through the world map: the icon hides and the pay stops.
        Do("tap UI_Manager.WorldMapSetActive true");
        // Finds the world-map island whose status has id 0 and opens its popup, which holds the
        // TelePort action tapped next.
        Active<UI_WorldMapIsland>(m => m.island.status.islandId == 0).OpenPopup();
        Do("tap UI_WorldMapPopup.TelePort");
        Do("wait 2");
        Assert.True(GameManager.Instance.IsInIsland);
        Assert.False(FishIcon.gameObject.activeInHierarchy);
        // Twelve docked seconds are longer than the boat's cool time, so an unchanged 39 shows the
        // pay stopped rather than merely not yet due.
        Do("wait 12");
        Assert.Equal(39L, (long)Data.fish);

        // Boot reloads the data folder without the docking wait; the fish total must come back
        // from the save.
        Boot();
        Assert.Equal(39L, (long)Data.fish);
    }

    [Theory]
    [InlineData(false, 2)]
    [InlineData(true, 4)]
    public void J21_FishIsPaidOncePerCoolTimeAndDoubledWithTheDoubleBonus(bool isGetDouble, long fish)
    {
        StartWith(() => Inv.AddNewShip(EShipType.Fishing, true));
        if (isGetDouble) Do("tap UI_DoubleGet.Active");   // the double bonus's 30 minutes
        Do("tap UI_MainGame.OutIsLand");
        Do("wait 25");   // the boat's cool time is 10 s: two payments of Attack 1 at level 1
        // Without the bonus two payments of 1 give 2 fish; with it each payment doubles, 2 × 2 =
        // 4, matching the InlineData pairs.
        Assert.Equal(fish, (long)Data.fish);
    }

    // ---- J22 market ----

    [Fact]
    public void J22_TheMarketTradesFishForWoodOneToOneAndForIronThreeToOneAndSaves()
    {
        // From 100 fish, four WoodPlus taps reach 20 fish for 20 wood, and ten IronPlus taps reach
        // 40 fish, which at three to one buys 40 / 3 = 13 iron, rounded down; after both trades
        // 100 − 20 − 40 = 40 fish remain.
        StartWith(() => Data.fish = 100);
        Do("open UI_Market");
        for (int i = 0; i < 4; i++) Do("tap UI_Market.WoodPlus");
        string screen = Do("screen");
        Assert.Contains("Market/Wood_Fish: 20", screen);
        Assert.Contains("Market/Wood_Wood: 20", screen);
        Do("tap UI_Market.WoodExchange");
        for (int i = 0; i < 10; i++) Do("tap UI_Market.IronPlus");
        screen = Do("screen");
        Assert.Contains("Market/Iron_Fish: 40", screen);
        Assert.Contains("Market/Iron_Iron: 13", screen);
        Do("tap UI_Market.IronExchange");
        Do("wait 1");
        screen = Do("screen");
        Assert.Contains("Market/Fish: 40", screen);
        Assert.Contains("Market/Wood: 20", screen);
        Assert.Contains("Market/Iron: 13", screen);

        Boot();
        // All three totals are compared together after the reload, so a trade that changed the
        // screen but not the save fails here.
        Assert.Equal((40L, 20L, 13L), ((long)Data.fish, (long)Data.wood, (long)Data.iron));
    }

    [Fact]
    public void J22_TheSliderStopsAtTheFishHeldAndAnEmptyTradeChangesNothing()
    {
        // With 10 fish, WoodMinus at zero keeps the slider at zero, and exchanging it leaves fish
        // and wood as they were.
        StartWith(() => Data.fish = 10);
        Do("open UI_Market");
        Do("tap UI_Market.WoodMinus");
        Do("tap UI_Market.WoodExchange");
        Assert.Equal((10L, 0L), ((long)Data.fish, (long)Data.wood));

        // Thirty taps overshoot what 10 fish allow; the Iron_Fish figure stops at 10, and 10 / 3
        // rounds down to 3 iron.
        for (int i = 0; i < 30; i++) Do("tap UI_Market.IronPlus");
        Assert.Contains("Market/Iron_Fish: 10", Do("screen"));
        Do("tap UI_Market.IronExchange");
        Assert.Equal((0L, 3L), ((long)Data.fish, (long)Data.iron));   // all ten fish go, three iron come
        var market = UnityEngine.Object.FindObjectOfType<UI_Market>();
        // With no fish held, the wood side's fish text is red, and the full-slider wood trade
        // after it moves nothing.
        Assert.Equal(Color.red, ((Text)SceneKit.Get(market, "wood_FishText")).color);
        for (int i = 0; i < 30; i++) Do("tap UI_Market.WoodPlus");
        Do("tap UI_Market.WoodExchange");
        Assert.Equal((0L, 0L), ((long)Data.fish, (long)Data.wood));

        // A full slider trades a large catch exactly, never more fish than are held.
        Data.fish = 100000005;
        for (int i = 0; i < 30; i++) Do("tap UI_Market.WoodPlus");
        Do("tap UI_Market.WoodExchange");
        // All 100000005 fish become the same count of wood, one to one, with none left over.
        Assert.Equal((0L, 100000005L), ((long)Data.fish, (long)Data.wood));
    }

    // ---- J23 crew upgrade ----

    void OpenCrewTab(int rect)
    {
        // Rect 0 shows the ship list, 1 the crew upgrade slots and 2 the crew inventory with sell
        // mode, as the tests below use them; the half-second wait comes before any slot is
        // searched.
        Do("tap UI_MainGame.PopupSetActive true");
        Do("tap UI_PopupCrewShip.OpenRect " + rect);
        Do("wait 0.5");
    }

    UI_CrewDetailPopup OpenDetail(ESailor sailor, int tab)
    {
        Do("tap UI_CrewSlotManager.OpenPanel " + tab);
        // Only slots with a slot manager are taken; the frame lets the detail popup become active
        // before Active looks for it.
        Active<UI_CrewSlot>(s => s.myData?.sailorType == sailor && s.slotManager != null).SelectThis();
        EngineLoop.Frame();
        return Active<UI_CrewDetailPopup>(p => true);
    }

    [Fact]
    public void J23_UpgradingACrewMemberSpendsCardsRaisesTheLevelAndTheBonusAndSaves()
    {
        StartWith(() => Inv.AddSailor(ESailor.crew_s_01, 4));
        OpenCrewTab(1);
        var detail = OpenDetail(ESailor.crew_s_01, 0);
        var card = detail.Card;
        // Four cards at level 0 read 4/1: one card buys level 1, leaving 4 − 1 = 3, and the next
        // level asks for 3, hence 3/3 after the upgrade.
        Assert.Equal(("Lv.0", "4/1", "4.0%"), (Text(card, "levelText"), Text(card, "cardHaveCountText"), Text(detail, "abilityTextAfter")));

        Do("tap UI_CrewDetailPopup.Upgrade");
        string screen = Do("screen");
        Assert.Contains("CrewDetailPopup/Card/Level: Lv.1", screen);
        Assert.Contains("CrewDetailPopup/Card/CardHaveCount: 3/3", screen);
        Assert.Contains("StatCrews/SGrid/CrewSlot(Clone)/Level: Lv.1", screen);
        Assert.Contains("Crew/AttackTexts1: + 4.0%", screen);
        // AbilityAttack holds the shown 4.0% as the float 4.
        Assert.Equal(4f, Inv.AbilityAttack);
        Assert.Equal(5000L, (long)Data.gold);   // the CrewUpgradePrice gold is never charged

        Boot();
        var saved = Inv.GetMySailorData(ESailor.crew_s_01);
        // After Boot the record must still be owned, at level 1, with the 3 remaining cards.
        Assert.Equal((true, 1, 3), (saved.isHave, saved.level, saved.haveCount));
        Assert.Equal(4f, Inv.AbilityAttack);
    }

    [Fact]
    public void J23_TheUpgradeButtonIsOffWithoutEnoughCardsAndTheLastLevelShowsMax()
    {
        StartWith(() =>
        {
            Inv.AddSailor(ESailor.crew_c_03, 4);   // C grade needs 5 cards for level 1
            Inv.AddSailor(ESailor.crew_a_01, 30);
            // Thirty cards less 2 + 4 + 6 + 8 = 20 leave 10, exactly what the fifth and last level
            // costs.
            for (int i = 0; i < 4; i++) Inv.UpgradeSailor(ESailor.crew_a_01);   // 2+4+6+8 cards
        });
        OpenCrewTab(1);
        var detail = OpenDetail(ESailor.crew_c_03, 1);
        // The 4 cards held fall short of the 5 that C grade asks, so the button's enabled flag is
        // off.
        Assert.False(((Button)SceneKit.Get(detail, "upgradeBtn")).enabled);
        Assert.Equal("4/5", Text(detail.Card, "cardHaveCountText"));

        detail = OpenDetail(ESailor.crew_a_01, 0);
        Assert.True(((Button)SceneKit.Get(detail, "upgradeBtn")).enabled);
        Do("tap UI_CrewDetailPopup.Upgrade");   // 10 cards: level 5 of 5
        Assert.Equal(("Lv.MAX", "MAX"), (Text(detail.Card, "levelText"), Text(detail.Card, "cardHaveCountText")));
        // At the last level both card texts read MAX and every object in maxLevelOnOffObjs is
        // switched off.
        Assert.All((GameObject[])SceneKit.Get(detail, "maxLevelOnOffObjs"), o => Assert.False(o.activeSelf));
    }

    [Fact]
    public void J23_EachTabListsItsAbilityByGradeAndTheSkillTabReturnsOnReopen()
    {
        StartAtSavedIsland();
        OpenCrewTab(1);
        Do("tap UI_CrewSlotManager.OpenPanel 1");
        // Records each manager-owned slot as its parent grid's name plus sailor type, in scene
        // order, so the assertion checks both the grade grids and the order within each.
        var shown = EngineLoop.SceneRoots.SelectMany(r => r.GetComponentsInChildren<UI_CrewSlot>())
            .Where(s => s.slotManager != null).Select(s => s.transform.parent.name + " " + s.myData.sailorType).ToList();
        Assert.Equal(new[] { "SGrid crew_s_02", "AGrid crew_a_02", "BGrid crew_b_03", "BGrid crew_b_04", "CGrid crew_c_03", "CGrid crew_c_04" }, shown);
        Assert.Contains("Crew/Type: Gunner", Do("screen"));

        // Choosing panel 4, then closing and reopening the popup, checks that the last panel
        // chosen is kept while the stat panel stays inactive.
        Do("tap UI_CrewSlotManager.OpenPanel 4");
        Do("tap UI_MainGame.PopupSetActive false");
        OpenCrewTab(1);
        var manager = UnityEngine.Object.FindObjectOfType<UI_CrewSlotManager>();
        Assert.True(((GameObject)SceneKit.Get(manager, "skillCrewsPanelObj")).activeInHierarchy);
        Assert.False(((GameObject)SceneKit.Get(manager, "statCrewsPanelObj")).activeSelf);
    }

    [Fact]
    public void J23_ASkillSlotTurnedToADamageSkillShowsItsBuffAndDurationRowsAgain()
    {
        StartAtSavedIsland();
        OpenCrewTab(1);
        // A row counts as shown when the parent of that Text is active; a slot with its buff row
        // hidden is taken, and after SetData with skill_meteor both buff and duration rows must
        // show.
        Func<UI_SkillCrewSlot, string, bool> row = (s, text) => ((Text)SceneKit.Get(s, text)).transform.parent.gameObject.activeSelf;
        var slot = Active<UI_SkillCrewSlot>(s => !row(s, "buffNameValueText"));   // a skill without a buff
        slot.SetData(Inv.GetMySailorData(ESailor.skill_meteor), UnityEngine.Object.FindObjectOfType<UI_CrewSlotManager>());
        Assert.True(row(slot, "buffNameValueText") && row(slot, "durationTimeText"));
    }

    // ---- J24 crew sale ----

    static UI_InvenCrewSlot CrewCard(ESailor sailor) => Active<UI_InvenCrewSlot>(s => s.myData.sailorType == sailor && s.GetComponentInParent<UI_CrewSellAskPopup>() == null);

    [Fact]
    public void J24_SellingACheckedCrewPaysTheAskedPriceUnownsItAndSaves()
    {
        // One card and one upgrade leave crew_s_01 at level 1 with no cards, giving the 4 attack
        // bonus checked next.
        StartWith(() => { Inv.AddSailor(ESailor.crew_s_01, 1); Inv.UpgradeSailor(ESailor.crew_s_01); });
        Assert.Equal(4f, Inv.AbilityAttack);
        OpenCrewTab(2);
        Do("tap UI_CrewPopup.SellMode");
        CrewCard(ESailor.crew_s_01).Check();
        Do("tap UI_CrewPopup.OpenSellAsk");
        string screen = Do("screen");
        Assert.Contains("Ui_crewSellAskPopup/SellMessage: Sell this Crew?", screen);
        Assert.Contains("Ui_crewSellAskPopup/Price: 3,546", screen);

        Do("tap UI_CrewSellAskPopup.Sell");
        Do("wait 1");
        screen = Do("screen");
        // The asked 3,546 is added to the starting 5,000 gold: 8,546.
        Assert.Contains("Top/Gold: 8,546", screen);
        Assert.DoesNotContain("TotalSellPrice", screen);   // sell mode left
        Assert.False(Inv.GetMySailorData(ESailor.crew_s_01).isHave);
        // Once the crew member is unowned its attack bonus drops to 0.
        Assert.Equal(0f, Inv.AbilityAttack);

        Boot();
        Assert.Equal(8546L, (long)Data.gold);
        var saved = Inv.GetMySailorData(ESailor.crew_s_01);
        // The saved record is reset to not owned, level 0 and no cards.
        Assert.Equal((false, 0, 0), (saved.isHave, saved.level, saved.haveCount));
    }

    [Fact]
    public void J24_OnlyOwnedCrewAreListedCheckingAgainUnpicksAndLeavingSellModeDropsThePicks()
    {
        StartWith(() =>
        {
            foreach (var crew in new[] { ESailor.crew_c_01, ESailor.crew_c_02, ESailor.crew_c_03 })
            { Inv.AddSailor(crew, 1); Inv.UpgradeSailor(crew); }
        });
        OpenCrewTab(2);
        // crew_c_04 is not added by the setup and must not be listed among owned cards.
        Assert.Null(UnityEngine.Object.FindObjectsOfType<UI_InvenCrewSlot>().FirstOrDefault(c => c.myData.sailorType == ESailor.crew_c_04));
        Do("tap UI_CrewPopup.SellMode");
        CrewCard(ESailor.crew_c_01).Check();
        CrewCard(ESailor.crew_c_02).Check();
        CrewCard(ESailor.crew_c_03).Check();
        // Checking crew_c_02 a second time unpicks it, leaving crew_c_01 and crew_c_03; 7,092 is
        // twice the 3,546 of the single level-1 sale above.
        CrewCard(ESailor.crew_c_02).Check();
        Do("tap UI_CrewPopup.OpenSellAsk");
        string screen = Do("screen");
        Assert.Contains("SellMessage: Sell 2 Crews?", screen);
        Assert.Contains("Price: 7,092", screen);
        Do("tap UI_CrewSellAskPopup.Close");

        // Leaving sell mode and entering again must clear the picks: the ask shows price 0 and
        // Sell leaves the gold at 5,000.
        Do("tap UI_CrewPopup.SellMode");   // back
        Do("tap UI_CrewPopup.SellMode");
        Do("tap UI_CrewPopup.OpenSellAsk");
        Assert.Contains("Price: 0", Do("screen"));
        Do("tap UI_CrewSellAskPopup.Sell");
        Assert.Equal(5000L, (long)Data.gold);
    }

    // ---- J25 crew on a ship ----

    static UI_ShipSelectCrewSlot ShipCrewCard(ESailor sailor) => Active<UI_ShipSelectCrewSlot>(s => s.myData.sailorType == sailor && s.GetComponentInParent<UI_DYWTCPopup>() == null);

    void Pick(ESailor sailor)
    {
        // Check marks the card, the frame lets the confirmation popup appear, and Change confirms;
        // ShipCrewCard skips cards inside that popup.
        ShipCrewCard(sailor).Check();
        EngineLoop.Frame();
        Do("tap UI_DYWTCPopup.Change");
        Do("wait 0.5");
    }

    static string[] Seats(UI_ShipInfoPopup popup)
    {
        // Reads the equipped grid's active children in order; a child without a UI_InvenCrewSlot
        // is reported as blank, so the array shows which seats are filled.
        var grid = (Transform)SceneKit.Get(popup, "equippedCrewGridTrans");
        return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i)).Where(t => t.gameObject.activeSelf)
            .Select(t => t.GetComponent<UI_InvenCrewSlot>()?.myData.sailorType.ToString() ?? "blank").ToArray();
    }

    [Fact]
    public void J25_CrewPickedForAShipAreCommittedToItsSeatsAndSurviveARestart()
    {
        StartWith(() => Inv.AddSailor(ESailor.crew_s_01, 1));
        // The id is kept rather than the ship object because after Boot the ship data is looked up
        // again by id.
        int shipId = Inv.myData.myShipDataList[0].id;
        Do("tap UI_InvenShipSlot.OpenShipInfomationPopup");
        Do("tap UI_ShipSelectBlank.OpenSelectMode");
        var popup = Main.ui_shipInfoPopup;
        // Commit stays disabled until a crew member has been picked.
        Assert.False(((Button)SceneKit.Get(popup, "commitBtn")).enabled);
        Pick(ESailor.crew_s_01);
        Assert.Contains("ShipInfo/CrewListCount: 1/3", Do("screen"));
        Assert.True(((Button)SceneKit.Get(popup, "commitBtn")).enabled);
        Do("tap UI_ShipInfoPopup.Commit");
        Do("wait 0.5");
        Assert.Equal(new[] { "crew_s_01", "blank", "blank" }, Seats(popup));

        Boot();
        Do("wait 3");
        // -1 marks each empty seat, matching the blanks shown before the restart.
        Assert.Equal(new[] { 20, -1, -1 }, Inv.GetMyShipData(shipId).equipSailerId);
        Do("tap UI_InvenShipSlot.OpenShipInfomationPopup");
        Assert.Equal(new[] { "crew_s_01", "blank", "blank" }, Seats(Main.ui_shipInfoPopup));
    }

    [Fact]
    public void J25_TheSelectionHoldsThreeCrewAndUncheckingFreesASeat()
    {
        StartAtSavedIsland();
        int shipId = Inv.myData.myShipDataList[0].id;
        Do("tap UI_InvenShipSlot.OpenShipInfomationPopup");
        Do("tap UI_ShipSelectBlank.OpenSelectMode");
        // Four picks against three seats: the fourth card must stay unchecked.
        foreach (var s in new[] { ESailor.crew_c_01, ESailor.crew_c_02, ESailor.crew_c_03, ESailor.crew_c_04 }) Pick(s);
        Assert.Contains("ShipInfo/CrewListCount: 3/3", Do("screen"));
        Assert.False(ShipCrewCard(ESailor.crew_c_04).isSellListChecked);

        ShipCrewCard(ESailor.crew_c_02).Check();   // unchecks, no question asked
        Assert.Contains("ShipInfo/CrewListCount: 2/3", Do("screen"));
        Assert.False(ShipCrewCard(ESailor.crew_c_02).isSellListChecked);
        Do("tap UI_ShipInfoPopup.Commit");
        // After crew_c_02 is unchecked, commit stores the two remaining picks, and the freed third
        // seat holds -1.
        Assert.Equal(new[] { 0, 2, -1 }, Inv.GetMyShipData(shipId).equipSailerId);
    }

    [Fact]
    public void J25_AShipNotPlacedInTheFormationStillGetsItsSailorButtonsInTheShipList()
    {
        StartWith(() => Inv.AddNewShip(EShipType.Rapid));   // owned, not placed: no live ship
        OpenCrewTab(0);
        var slot = Active<UI_ShipSlot>(s => s.myData.shipType == EShipType.Rapid);
        // A ship with no crew seated shows the take button and hides the sailor button, even when
        // it has no live ship in the formation.
        Assert.True(((GameObject)SceneKit.Get(slot, "sailorTakeBtnObj")).activeSelf);
        Assert.False(((GameObject)SceneKit.Get(slot, "sailorBtnObj")).activeSelf);
    }

    [Fact]
    public void J25_TheSailorPopupSeatsACrewInTheFirstFreeSeatAndUnseatsIt()
    {
        StartAtSavedIsland();
        // The ship object itself is kept, so its equipSailerId array can be checked live before
        // Boot.
        var ship = Inv.myData.myShipDataList[0];
        OpenCrewTab(0);
        Do("tap UI_ShipSlot.FindSailor");
        var popup = Main.ui_shipSelectSailorPopup;
        var slot = Active<UI_ShipSlot>(x => x.myData == ship);
        Assert.True(((GameObject)SceneKit.Get(slot, "sailorTakeBtnObj")).activeSelf);
        // The list's cards come first, the seated row after them.
        Func<ESailor, IEnumerable<UI_CrewSlot>> cards = s => popup.GetComponentsInChildren<UI_CrewSlot>().Where(c => c.myData.sailorType == s);
        // Each tap selects a card and runs one frame, so the popup's lists are rebuilt before the
        // next lookup.
        Action<UI_CrewSlot> tap = c => { c.SelectThis(); EngineLoop.Frame(); };
        foreach (var s in new[] { ESailor.crew_c_01, ESailor.crew_c_02, ESailor.crew_c_03, ESailor.crew_c_04 })
            tap(cards(s).First());
        // Four taps against three seats: crew_c_04 gets no seat.
        Assert.Equal(new[] { 0, 1, 2 }, ship.equipSailerId);
        // A seated crew member appears twice, once in the list and once in the seated row.
        Assert.Equal(2, cards(ESailor.crew_c_02).Count());
        Assert.True(((GameObject)SceneKit.Get(slot, "sailorBtnObj")).activeSelf);
        Assert.False(((GameObject)SceneKit.Get(slot, "sailorTakeBtnObj")).activeSelf);
        tap(cards(ESailor.crew_c_01).Last());   // unseated from seat 0: the later seats move up
        Assert.Single(cards(ESailor.crew_c_01));
        Assert.Equal(new[] { 1, 2, -1 }, ship.equipSailerId);
        tap(cards(ESailor.crew_c_02).First());   // seated already: keeps its one seat
        tap(cards(ESailor.crew_c_04).First());
        // crew_c_04 fills the third seat freed by unseating crew_c_01.
        Assert.Equal(new[] { 1, 2, 3 }, ship.equipSailerId);

        Boot();
        // After the reload the seats are read again by the ship's id and must match.
        Assert.Equal(new[] { 1, 2, 3 }, Inv.GetMyShipData(ship.id).equipSailerId);
    }
}
