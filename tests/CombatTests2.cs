/*
 * Exercises repair, active skills, companion birds and crew bonuses through the UI. Each test
 * starts from a saved island game, often changes the save first, then taps buttons, waits game
 * time and compares the screen dump read through Shown with saved player data. Own grants sailors
 * the same way crew cards do, and Part finds a scene component by its type name. Most expected
 * numbers follow from a flagship of 492 max HP, an escort of 150, 50 starting diamonds and 5000
 * starting gold.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 4, J9..J12: repair, active skills, companion birds, crew passive bonuses.</summary>
public class CombatTests2 : GameTest
{
    // ---- helpers ----

    /// <summary>Leaves the island as the Set Sail button does; the HUD is back after the 6 s sail-out.</summary>
    void SailOut()
    {
        Do("tap UI_MainGame.OutIsLand");
        // The 8 s wait outlasts the 6 s sail-out, so the sea HUD is up.
        Do("wait 8");
    }

    /// <summary>Owns a sailor at that level the way crew cards do: add the cards, then upgrade.</summary>
    static void Own(ESailor sailor, int level = 1)
    {
        var inventory = MyInventoryDataManager.Instance;
        // Worked: level 3 runs three rounds, each adding the NextNeedCount cards and then
        // upgrading. Level 0 runs none and leaves the sailor unowned, which the level-0 theory
        // cases rely on.
        for (int i = 0; i < level; i++)
        {
            inventory.AddSailor(sailor, inventory.GetMySailorData(sailor).NextNeedCount);
            inventory.UpgradeSailor(sailor);
        }
    }

    /// <summary>The text shown on the object whose path ends with path, or null when none shows.</summary>
    string Shown(string path)
    {
        // Worked: for the screen line "Island/Health/CurrentHp: 100 / 492" and the path
        // "Health/CurrentHp", the part before the first ": " ends with the path, so "100 / 492" is
        // returned. TrimEnd drops a trailing carriage return, and FirstOrDefault gives null when
        // no line matches.
        return Do("screen").Split('\n').Select(l => l.TrimEnd('\r'))
            .Where(l => l.Contains(": ") && l.Substring(0, l.IndexOf(": ")).EndsWith(path))
            .Select(l => l.Substring(l.IndexOf(": ") + 2)).FirstOrDefault();
    }

    static ShipBase Player => GameManager.Instance.playerShip;
    static GameObject HealBubble => UI_Manager.Instance.ui_mainGame.healSpeech.gameObject;
    /// <summary>
    /// Looks up the scene object named after the type and casts it to that type.
    /// </summary>
    static T Part<T>() where T : Component => (T)HostApp.Find(typeof(T).Name);
    /// <summary>
    /// The bird type names are sorted so that comparisons do not depend on component order.
    /// </summary>
    static string[] Birds() => Player.GetComponentsInChildren<MonoBehaviour>()
        .Where(m => m is Eagle || m is Pirrot || m is ChestBird).Select(m => m.GetType().Name).OrderBy(n => n).ToArray();

    // ---- J9 repair ----

    [Fact]
    public void J9_DockedShipRegeneratesOverTheRegenerationTimeKeepsItsHpAcrossARestartAndTheDiamondHealFillsIt()
    {
        StartAtSavedIsland(d => d.lastLeftHp = 100);
        // Worked: 392 missing of 492 at 492 HP per 600 s takes about 478 s, shown as "07 : 58".
        Assert.Equal("100 / 492", Shown("Island/Health/CurrentHp"));
        Assert.Equal("07 : 58", Shown("Island/Health/LeftTime"));
        Assert.True(HealBubble.activeSelf);

        Do("wait 60");   // a tenth of the 600 s regeneration time: about 49 HP
        int hp = Player.myHealth.HP;
        // The bounds are 59 to 61 seconds of regeneration, so integer division gives 148 to 150.
        // The same HP must also be saved as lastLeftHp.
        Assert.InRange(hp, 100 + 492 * 59 / ConstValue.HealthRegenerationTime, 100 + 492 * 61 / ConstValue.HealthRegenerationTime);
        Assert.Equal(hp + " / 492", Shown("Island/Health/CurrentHp"));
        Assert.Equal(hp, PlayerInfo.Instance.myData.lastLeftHp);

        // After a Boot and 3 s the docked HP is unchanged.
        Boot();
        Do("wait 3");
        Assert.Equal(hp + " / 492", Shown("Island/Health/CurrentHp"));

        // The diamond heal costs 5: 50 leaves 45. The ship fills to 492, the time shows 00 : 00
        // and the bubble hides, and the full HP survives another Boot.
        Do("tap HealSpeech.Heal");
        Do("wait 1");
        Assert.Equal("45", Shown("Top/Diamond"));
        Assert.Equal("492 / 492", Shown("Island/Health/CurrentHp"));
        Assert.Equal("00 : 00", Shown("Island/Health/LeftTime"));
        Assert.False(HealBubble.activeSelf);
        Boot();
        Do("wait 3");
        Assert.Equal("492 / 492", Shown("Island/Health/CurrentHp"));
    }

    [Fact]
    public void J9_DiamondHealIsRefusedBelowTheFiveDiamondPrice()
    {
        StartAtSavedIsland(d => { d.lastLeftHp = 100; d.diamond = 4; });
        Do("tap HealSpeech.Heal");
        Assert.Equal("4", Shown("Top/Diamond"));
        // With 4 diamonds the heal is refused. HP may still gain the single point regeneration
        // adds during the tap.
        Assert.InRange(Player.myHealth.HP, 100, 101);
        Assert.True(HealBubble.activeSelf);
    }

    [Theory]
    [InlineData(false, true, true, 1)]
    [InlineData(false, false, false, 1)]
    [InlineData(true, false, true, 0)]
    public void J9_AdHealFillsTheShipOnlyWhenTheVideoIsWatchedOrAdsAreRemoved(bool removeAds, bool watched, bool healed, int videos)
    {
        // Three cases: a watched video heals and counts one video, and an unwatched one counts a
        // video without healing. With ads removed the ship heals with no video shown. Diamonds
        // stay at 50 in all three.
        StartAtSavedIsland(d => { d.lastLeftHp = 100; d.isRemoveADS = removeAds; });
        MoPub.RewardedVideoWatchedToEnd = watched;
        Do("tap HealSpeech.ShowAdsHeal");
        Assert.Equal(videos, MoPub.RewardedVideosShown);
        Assert.Equal(healed, Shown("Island/Health/CurrentHp") == "492 / 492");
        Assert.Equal(!healed, HealBubble.activeSelf);
        Assert.Equal("50", Shown("Top/Diamond"));
    }

    [Fact]
    public void J9_RegenerationStopsAtSeaAndHealsEscortsOverTheirOwnTimeOnceDockedAgain()
    {
        StartAtSavedIsland();
        foreach (var k in new[] { "start", "move_base", "goldbox", "firstbattle", "secondbattle", "battlewasperfect", "doubletap", "firstisland" })
            TutorialManager.Instance.SetHadTutorial(k);
        var dock = GameManager.Instance.anchoredDock;
        var escort = GameManager.Instance.playerShipController.subShipList.Single().myShip;
        SailOut();
        escort.myHealth.Hit(100);
        Player.myHealth.Hit(200);
        // The hit of 200 leaves 292 and is saved at once. Ten seconds at sea change nothing: the
        // escort stays at 150 - 100 = 50 and the flagship at 292.
        Assert.Equal(292, PlayerInfo.Instance.myData.lastLeftHp);
        Do("wait 10");
        Assert.Equal(50, escort.myHealth.HP);
        Assert.Equal(292, Player.myHealth.HP);

        var way = (dock.transform.position - Player.transform.position).normalized;
        // The fleet steers straight at the dock until the enter popup opens, then stops, enters
        // and waits 4 s to dock.
        Do("drag TouchPanel " + way.x + " " + way.z);
        var enter = Part<UI_EnterIslandPopup>();
        Assert.True(EngineLoop.RunUntil(() => enter.gameObject.activeInHierarchy, 30));
        Do("drag TouchPanel 0 0");
        Do("tap UI_EnterIslandPopup.Enter");
        Do("wait 4");
        Assert.True(GameManager.Instance.IsInIsland);
        int escortStart = escort.myHealth.HP, mainStart = Player.myHealth.HP;
        Do("wait 60");
        // Escorts take 300 s from empty (a fifth of 150 HP a minute), the main ship 600 s.
        Assert.InRange(escort.myHealth.HP - escortStart, 28, 31);
        // Sixty of the main ship's 600 s is about 49 of 492. The escort gets 30 of 150 in that
        // minute.
        Assert.InRange(Player.myHealth.HP - mainStart, 48, 50);
    }

    [Fact]
    public void J9_UpgradePanelShowsTheSameTimeLeftAsTheIslandPanel()
    {
        // At 441 HP both panels must show the same time left on each of 300 frames.
        StartAtSavedIsland(d => d.lastLeftHp = 441);
        Do("tap UI_MainUpgradeMenu.Open");
        for (int i = 0; i < 300; i++)
        {
            EngineLoop.Frame();
            Assert.Equal(Shown("Island/Health/LeftTime"), Shown("MainShip/LeftTime"));
        }
    }

    // ---- J10 active skills ----

    [Fact]
    public void J10_MeteorNeedsItsLegendarySailorAndAChargeThenBuffsAttackAndCoolsDown()
    {
        StartAtSavedIsland();
        SailOut();
        var meteor = Part<SkillMeteor>();
        var button = meteor.GetComponent<Button>();
        // Before the legendary sailor is owned, the meteor shows its lock and its button is
        // disabled.
        Assert.True(meteor.transform.Find("LockObj").gameObject.activeSelf);
        Assert.False(button.enabled);

        Own(ESailor.skill_meteor);
        Assert.False(meteor.transform.Find("LockObj").gameObject.activeSelf);
        Assert.True(button.enabled);
        Assert.Equal("0/5", Shown("Sea/Skills/Value"));
        // Owned with 0/5 charges, the tap must leave no SkillMeteor cool-time key.
        Do("tap SkillMeteor.Active");   // no charge: nothing happens
        Assert.False(CoolTimeManager.HaveKey("SkillMeteor"));

        // The ad fills the charges to 5/5. One activation spends one, saving 4, sets DamageFactor
        // to 1.2, raises Damage, drops at least 30 Meteor objects and disables the button.
        Do("tap UI_SkillStatus.ShowAds");
        Assert.Equal("5/5", Shown("Sea/Skills/Value"));
        int attack = Player.Damage;
        Do("tap SkillMeteor.Active");
        Assert.Equal("4/5", Shown("Sea/Skills/Value"));
        Assert.Equal(4, PlayerInfo.Instance.myData.canUseSkillCount);
        Assert.Equal(1.2f, Player.DamageFactor);
        Assert.True(Player.Damage > attack, "the buff does not raise the shots");
        Assert.True(UnityEngine.Object.FindObjectsOfType<Meteor>().Length >= 30);
        Assert.False(button.enabled);
        // Level 1: 20 s of buff, then its own 300 s cool time.
        Assert.InRange(CoolTimeManager.GetLeftCoolTime("SkillMeteor").TotalSeconds, 319, 320);
        Assert.Equal("0:19", Shown("Meteor/Skill duration/Time"));

        // After 21 s the damage is back, the duration timer is hidden and the cool-time timer
        // shows, with the button still off.
        Do("wait 21");
        Assert.Equal(attack, Player.Damage);
        Assert.Null(Shown("Meteor/Skill duration/Time"));
        Assert.NotNull(Shown("Meteor/CoolTime Fill/Time"));
        Assert.False(button.enabled);

        CoolTimeManager.AddCooltimeSecondFromNow("SkillMeteor", -1);   // the clock passes the saved end time
        Do("wait 0.1");
        Assert.False(CoolTimeManager.HaveKey("SkillMeteor"));
        Assert.Null(Shown("Meteor/CoolTime Fill/Time"));
        Assert.True(button.enabled);
    }

    [Fact]
    public void J10_MeteorFallsOnEveryEnemyWithinNinetyUnits()
    {
        StartAtSavedIsland(d => d.isWatchedTutorial = true);
        Own(ESailor.skill_meteor);
        SailOut();
        Do("drag TouchPanel 0 -1");
        Func<Health, float> distance = h => (h.transform.position - Player.transform.position).magnitude;
        var enemies = EnemySpawnManager.Instance.allEnemyHealthList;
        // The fleet sails south until some enemy is within 80; enemies are then split at 90 into
        // those the meteor must hit and those it must skip.
        Assert.True(EngineLoop.RunUntil(() => enemies.Any(h => h != null && distance(h) < 80), 90));
        Do("tap UI_SkillStatus.ShowAds");
        var near = enemies.Where(h => h != null && distance(h) <= 90).ToList();
        var far = enemies.Where(h => h != null && distance(h) > 90).ToList();
        Do("tap SkillMeteor.Active");

        // 20 damage x 1 cannon / 1.99 s = 10 a second, x4 at level 1.
        foreach (var h in near) Assert.Equal(40, h.GetComponentInChildren<Meteor>().damage);
        Assert.All(far, h => Assert.Null(h.GetComponentInChildren<Meteor>()));
        var before = near.ToDictionary(h => h, h => h.HP);
        Do("wait 0.3");
        var falling = near.ToDictionary(h => h, h => h.GetComponentInChildren<Meteor>());
        Assert.True(EngineLoop.RunUntil(() => falling.Values.All(m => m == null), 10));
        // Each near enemy must lose at least the meteor's 40 HP, or be gone.
        Assert.All(near, h => Assert.True(h == null || before[h] - h.HP >= 40));
    }

    [Fact]
    public void J10_SparkSpeedsTheShipAndWindblastShieldsItForTheirDurations()
    {
        StartAtSavedIsland();
        Own(ESailor.skill_spark);
        Own(ESailor.skill_windblast);
        SailOut();
        // Spark multiplies acceleration and turn speed by 1.6. Windblast adds a shield of 492 / 10
        // = 49, and the two activations take the charges from 5 to 3.
        float acceleration = Player.acceleration, turn = Player.turnSpeed;
        Do("tap UI_SkillStatus.ShowAds");
        Do("tap SkillSpark.Active");
        Do("tap SkillWindblast.Active");
        Assert.Equal("3/5", Shown("Sea/Skills/Value"));
        Assert.Equal(acceleration * 1.6f, Player.acceleration, 3);
        Assert.Equal(turn * 1.6f, Player.turnSpeed, 3);
        Assert.NotNull(Player.GetComponentInChildren<Spark>());
        Assert.Equal(492 / 10, Player.myHealth.SHIELD_ENERGY);   // a tenth of max HP at level 1
        Assert.NotNull(Player.GetComponentInChildren<Windblast>());
        // The 15 s spark shows 0:14 and the 30 s windblast 0:29 just after the taps. Adding the
        // 120 s cool times gives the 135 and 150 checked next.
        Assert.Equal("0:14", Shown("Spark/Skill duration/Time"));
        Assert.Equal("0:29", Shown("Windblast/Skill duration/Time"));
        // Level 1 cool times after the buffs: spark 120 s, windblast 120 s.
        Assert.InRange(CoolTimeManager.GetLeftCoolTime("SkillSpark").TotalSeconds, 134, 135);
        Assert.InRange(CoolTimeManager.GetLeftCoolTime("SkillWindblast").TotalSeconds, 149, 150);

        // After 16 s the spark is over but the shield still holds 49. After 31 s the shield is 0
        // and the Windblast is gone.
        Do("wait 16");
        Assert.Equal(acceleration, Player.acceleration, 3);
        Assert.Equal(turn, Player.turnSpeed, 3);
        Assert.Null(Player.GetComponentInChildren<Spark>());
        Assert.Equal(49, Player.myHealth.SHIELD_ENERGY);
        Do("wait 15");
        Assert.Equal(0, Player.myHealth.SHIELD_ENERGY);
        Assert.Null(Player.GetComponentInChildren<Windblast>());
        Assert.NotNull(Shown("Windblast/CoolTime Fill/Time"));
    }

    [Fact]
    public void J10_ChargesRefillOneEvery180SecondsAtSeaOnlyAndStopAtFive()
    {
        StartAtSavedIsland(d => d.canUseSkillCount = 3);
        // 200 s in port adds no charge.
        Do("wait 200");
        Assert.Equal(3, PlayerInfo.Instance.myData.canUseSkillCount);
        SailOut();
        Assert.Equal("3/5", Shown("Sea/Skills/Value"));
        // At sea the first charge comes between 175 and 180 s and the next 180 s later. Further
        // waiting stays capped at 5, and the ad button is disabled there.
        Do("wait 175");
        Assert.Equal("3/5", Shown("Sea/Skills/Value"));
        Do("wait 5");
        Assert.Equal("4/5", Shown("Sea/Skills/Value"));
        Assert.Equal(4, PlayerInfo.Instance.myData.canUseSkillCount);
        Do("wait 180");
        Assert.Equal("5/5", Shown("Sea/Skills/Value"));
        Do("wait 200");
        Assert.Equal("5/5", Shown("Sea/Skills/Value"));
        Assert.Equal(5, PlayerInfo.Instance.myData.canUseSkillCount);
        Assert.False(((Button)SceneKit.Get(Part<UI_SkillStatus>(), "adsButton")).enabled);
    }

    [Theory]
    [InlineData(false, true, "5/5", 1)]
    [InlineData(false, false, "0/5", 1)]
    [InlineData(true, false, "5/5", 0)]
    public void J10_AdRefillNeedsTheVideoWatchedOrAdsRemoved(bool removeAds, bool watched, string charges, int videos)
    {
        // The same three video cases as the ad heal; the count shown must also be the one saved
        // across a Restart.
        StartAtSavedIsland(d => d.isRemoveADS = removeAds);
        SailOut();
        MoPub.RewardedVideoWatchedToEnd = watched;
        Do("tap UI_SkillStatus.ShowAds");
        Assert.Equal(charges, Shown("Sea/Skills/Value"));
        Assert.Equal(videos, MoPub.RewardedVideosShown);
        Restart();
        Assert.Equal(charges, PlayerInfo.Instance.myData.canUseSkillCount + "/5");
    }

    // ---- J11 companion birds ----

    [Fact]
    public void J11_OwnedBirdsSpawnOnTheShipAndThePirrotHealsTheFleetAtSea()
    {
        StartAtSavedIsland(d => { d.isHaveEagle = true; d.isHavePirrot = true; d.isHaveThirdRewardBoxSlot = true; });
        // The third chest slot brings the ChestBird along with the Eagle and Pirrot.
        Assert.Equal(new[] { "ChestBird", "Eagle", "Pirrot" }, Birds());
        var angles = Player.GetComponentsInChildren<BirdPivot>().Single().GetComponentsInChildren<Transform>()
            .Where(t => t.name == "Model").Select(t => Mathf.RoundToInt(t.localRotation.eulerAngles.y)).OrderBy(a => a);
        // The three models are spread evenly around the pivot at 0, 120 and 240 degrees.
        Assert.Equal(new[] { 0, 120, 240 }, angles);

        var escort = GameManager.Instance.playerShipController.subShipList.Single().myShip;
        SailOut();
        Player.myHealth.Hit(300);
        escort.myHealth.Hit(100);
        Do("wait 10");
        // 1 % of max HP a second: 4 of 492, 1 of 150.
        Assert.InRange(Player.myHealth.HP, 192 + 36, 192 + 40);
        Assert.InRange(escort.myHealth.HP, 50 + 9, 50 + 10);
    }

    [Theory]
    [InlineData(true, 777)]
    [InlineData(false, 0)]
    public void J11_TheEagleCollectsACrateNearItWithoutTheShipSailingOverIt(bool eagle, int gold)
    {
        StartAtSavedIsland(d => d.isHaveEagle = eagle);
        SailOut();
        var pivot = Player.GetComponentInChildren<BirdPivot>().gameObject.transform;
        RootBox box;
        // A crate of 777 gold 5 units from the bird pivot: with the eagle the gold reaches the
        // save within 5 s, and without it gold stays at 5000.
        GameManager.Instance.GenerateRootBox(pivot.position + new Vector3(5, 0, 0), out box);
        box.AddReward(new Reward(EMonenyType.gold, 777));
        Do("wait 5");
        Assert.Equal(5000 + gold, PlayerInfo.Instance.myData.gold);
    }

    [Fact]
    public void J11_BirdOfferAfter615SecondsGivesA300SecondTrialOfTheBirdsNotOwned()
    {
        StartAtSavedIsland(d => d.isHaveEagle = true);
        var offer = Part<UI_BirdChance>();
        var button = (GameObject)SceneKit.Get(offer, "btnObj");
        var popup = (GameObject)SceneKit.Get(offer, "birdchancePopupObj");
        Do("wait 615");
        // 615 s in port leave the offer button hidden; it appears once the fleet is at sea.
        Assert.False(button.activeSelf);   // the time counts in port, the offer waits for the sea
        SailOut();
        Assert.True(button.activeInHierarchy);

        // Opening the popup hides the button and sets the time scale to 0. The ad restores it to 1
        // and adds the unowned Pirrot for a trial.
        Do("tap UI_BirdChance.OpenPopup");
        Assert.True(popup.activeSelf);
        Assert.False(button.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Do("tap UI_BirdChance.ShowAds");
        Do("wait 0.5");
        Assert.Equal(1, MoPub.RewardedVideosShown);
        Assert.False(popup.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new[] { "Eagle", "Pirrot" }, Birds());

        // The Pirrot is still there at 299 s and gone by 301 s, and isHavePirrot stays false.
        Do("wait 299");
        Assert.Equal(new[] { "Eagle", "Pirrot" }, Birds());
        Do("wait 2");
        Assert.Equal(new[] { "Eagle" }, Birds());
        Assert.False(PlayerInfo.Instance.myData.isHavePirrot);
    }

    [Fact]
    public void J11_NoBirdOfferWhenBothBirdsAreOwned()
    {
        StartAtSavedIsland(d => { d.isHaveEagle = true; d.isHavePirrot = true; });
        // Owning both birds keeps the whole offer object inactive.
        Assert.False(Part<UI_BirdChance>().gameObject.activeSelf);
    }

    // ---- J12 crew passive bonuses ----

    [Fact]
    public void J12_CrewBonusesRaiseAttackAccelerationAndTurnAndShortenTheReload()
    {
        StartAtSavedIsland(d => d.isWatchedTutorial = true);
        float acceleration = Player.acceleration, turn = Player.turnSpeed;
        // The base attack of 20 is checked before the four crew sailors are owned at level 5.
        Assert.Equal(20, Player.Damage);
        foreach (var s in new[] { ESailor.crew_s_01, ESailor.crew_s_02, ESailor.crew_s_03, ESailor.crew_s_04 })
            Own(s, 5);   // 8 % each at level 5
        Assert.Equal(21, Player.Damage);   // 20 x 1.08, whole points
        Assert.Equal(acceleration * 1.08f, Player.acceleration, 3);
        Assert.Equal(turn * 1.08f, Player.turnSpeed, 3);
        Boot();
        Do("wait 3");
        Assert.Equal(21, Player.Damage);   // the bonuses come back from the saved inventory

        SailOut();
        Do("drag TouchPanel 0 -1");
        var cannons = Player.GetComponentsInChildren<CannonManager>();
        // Each shot sets the next reload: the sheet's 1.99 s less 8 %.
        Assert.True(EngineLoop.RunUntil(() => cannons.Any(c => (float)SceneKit.Get(c, "coolTime") < 1.99f), 150));
        // Worked: 1.99 × 0.92 ≈ 1.831, matched to 3 decimals against the shortest cannon reload.
        Assert.Equal(1.99f * 0.92f, cannons.Select(c => (float)SceneKit.Get(c, "coolTime")).Min(), 3);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 6)]
    [InlineData(2, 9)]
    [InlineData(3, 12)]
    public void J12_TimeIsGoldPaysAShareOfEnemyGoldEvery20SecondsAtSeaOnly(int level, int gold)
    {
        StartAtSavedIsland();
        Own(ESailor.skill_timeIsGold, level);   // upgraded in port: no pay while docked
        Do("wait 25");
        Assert.Equal(5000, PlayerInfo.Instance.myData.gold);
        // Sailing out is tapped here, with no further wait before the count. 6 + 19.5 s after the
        // tap there is still no pay, and by 26.5 s the first pay is in.
        Do("tap UI_MainGame.OutIsLand");
        Do("wait 6");
        Do("wait 19.5");
        Assert.Equal(5000, PlayerInfo.Instance.myData.gold);
        Do("wait 1");   // 30 gold of a level 10 enemy at 20, 30 or 40 %
        Assert.Equal(5000 + gold, PlayerInfo.Instance.myData.gold);
        Do("wait 20");
        Assert.Equal(5000 + 2 * gold, PlayerInfo.Instance.myData.gold);
        // The #,0 format groups thousands with commas, e.g. 5024 shows as "5,024".
        Assert.Equal((5000 + 2 * gold).ToString("#,0", System.Globalization.CultureInfo.InvariantCulture), Shown("Top/Gold"));
    }

    [Theory]
    [InlineData(0, "1/3")]
    [InlineData(1, "1/4")]
    [InlineData(2, "1/5")]
    public void J12_FleetAdmiralRaisesTheFleetCap(int level, string fleet)
    {
        StartAtSavedIsland();
        Own(ESailor.skill_unlimitSubship, level);
        // The fleet text is the one owned escort over a cap of 3 plus the sailor's level, and it
        // must survive a Boot.
        Assert.Equal(fleet, Shown("Top/Fleet"));
        Boot();
        Do("wait 3");
        Assert.Equal(fleet, Shown("Top/Fleet"));
    }
}
