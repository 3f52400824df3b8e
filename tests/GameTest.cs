using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the host on its own empty data folder, as a fresh install.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "pirates-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>Starts (or restarts) the game on this test's data folder.</summary>
    protected void Boot() { HostApp.Boot(DataFolder); }

    /// <summary>A save whose intro was seen, changed by the test: the game starts in MainGame at the saved island.</summary>
    protected void StartAtSavedIsland(Action<MyData> change = null)
    {
        Boot();
        PlayerInfo.Instance.myData.isShowIntro = true;
        change?.Invoke(PlayerInfo.Instance.myData);
        PlayerInfo.Instance.SaveData();
        Restart();
    }

    /// <summary>The game started again on the same save, docked after `wait 3`.</summary>
    protected void Restart() { Boot(); Do("wait 3"); }

    protected string Do(string command) { return HostApp.Execute(command); }

    /// <summary>Out at sea, the flagship takes hits of all its HP (a shield takes the first); waits until it has sunk.</summary>
    protected void SinkFlagship()
    {
        var ship = GameManager.Instance.playerShip;
        for (int i = 0; i < 3 && !ship.IsDie; i++) ship.myHealth.Hit(ship.myHealth.HP);
        Assert.True(EngineLoop.RunUntil(() => ship == null, 10), "did not sink");
        Do("wait 0.1");
    }

    protected static string Scene => EngineLoop.ActiveSceneName;

    public void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }
}
