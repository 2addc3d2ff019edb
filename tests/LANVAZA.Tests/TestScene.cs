using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using LANVAZA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from an empty scene, with the repository root as working directory (as the
/// Unity editor runs the game).
/// </summary>
public static class TestScene
{
    public static void Reset()
    {
        string dir = Directory.GetCurrentDirectory();
        while (!Directory.Exists(Path.Combine(dir, "Assets")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        Directory.SetCurrentDirectory(dir);
        Host.ResetScene();
        // No message handlers left from an earlier test (views remove theirs when destroyed).
        typeof(Facade).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        GameData.BattleStateData = new BattleStateData();
        GameData.MainMenuStateData = new MainMenuStateData();
        GameData.ReportStateData = new ReportStateData();
        ConfigData.LoadConfigData();
        // A new game-server connection: no last address, no session.
        typeof(GameFramework.TcpSocketManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new GameFramework.TcpSocketManager());
        // The center service's requests stay on this machine: a closed loopback port, unless a test
        // points the proxy at its own listener.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
    }
}
