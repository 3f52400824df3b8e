/*
 * Checks startup against the saved game. A first boot writes a default save and opens the Intro
 * scene, while a save marked as having shown the intro boots straight into MainGame. It also
 * checks that gold added in one session is still there after the next Boot.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void J1_FreshInstallSavesNewGameAndRoutesToIntroThenMainGame()
    {
        Boot();
        Assert.Equal("Intro", Scene);
        var data = PlayerInfo.Instance.myData;
        Assert.Equal(5000L, (long)data.gold);
        Assert.Equal(50L, (long)data.diamond);
        Assert.Equal(10, (int)data.mainShipLevel);
        Assert.True(ObscuredPrefs.HasKey("MyData"));
        Assert.True(PlayerInfo.Instance.GetIsClearIsland(0));

        // The flag is saved before the second Boot so that the boot reads it from the save.
        PlayerInfo.Instance.myData.isShowIntro = true;
        PlayerInfo.Instance.SaveData();
        Boot();
        Assert.Equal("MainGame", Scene);
    }

    [Fact]
    public void J2_IntroPlaysToItsEndThenSavesAndLoadsMainGame()
    {
        Boot();
        // Two seconds short of the clip's length the scene is still Intro; the next 3 s pass its
        // end.
        Do("wait " + (Scenes.IntroClipLength - 2));
        Assert.Equal("Intro", Scene);
        Do("wait 3");
        Assert.Equal("MainGame", Scene);
        Boot();
        Assert.True(PlayerInfo.Instance.myData.isShowIntro);
        Assert.Equal("MainGame", Scene);
    }

    [Fact]
    public void J43_SavedGoldSurvivesARestart()
    {
        Boot();
        PlayerInfo.Instance.AddMoney(EMonenyType.gold, 1234);
        Boot();
        // The default 5000 plus the 1234 added gives 6234 once the save is read back.
        Assert.Equal(5000L + 1234L, (long)PlayerInfo.Instance.myData.gold);
    }
}
