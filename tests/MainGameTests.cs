/*
 * Checks how MainGame starts from a save. A normal resume builds world one, docks at saved island
 * 0 with a single Normal escort and shows the save's gold, diamonds and level. A save naming
 * island 7, which the map lacks, starts at sea with no anchored dock and the touch panel ready.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MainGameTests : GameTest
{
    [Fact]
    public void J3_ResumingASavedGameBuildsWorldOneAndDocksTheFleetAtTheSavedIsland()
    {
        StartAtSavedIsland();
        Assert.Equal("MainGame", Scene);
        var game = GameManager.Instance;
        Assert.Equal(1, game.worldManager.selectedWorldData.worldNum);
        Assert.True(game.IsInIsland);
        Assert.Equal(0, game.anchoredDock.myIsland.status.islandId);
        Assert.Equal(EShipType.Normal, game.playerShipController.subShipList.Single().myShip.InvenShipData.shipType);
        string screen = Do("screen");
        Assert.Contains("Gold: 5,000", screen);
        Assert.Contains("Diamond: 50", screen);
        Assert.Contains("Level: Lv.10", screen);
        Assert.Contains("selectedIslandId = 0", Do("state"));
    }

    [Fact]
    public void J3_ASavePointingAtAnIslandTheMapLacksStartsAtSeaReadyToSteer()
    {
        Boot();
        PlayerInfo.Instance.myData.isShowIntro = true;
        // The intro flag and the missing island id are saved after the first Boot, and the second
        // Boot loads them.
        PlayerInfo.Instance.myData.selectedIslandId = 7;
        PlayerInfo.Instance.SaveData();
        Boot();
        Do("wait 4");
        Assert.Equal("MainGame", Scene);
        Assert.False(GameManager.Instance.IsInIsland);
        Assert.Null(GameManager.Instance.anchoredDock);
        Assert.DoesNotContain("Loading", Do("screen"));
        Assert.True(HostApp.Find("TouchPanel").gameObject.activeInHierarchy);
    }
}
