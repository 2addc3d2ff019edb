// The host's part, as the Unity player does it: the start object in the scene, frames, and what the
// screen shows. Run from the repository root (see README.md).
using System;
using System.Linq;
using GameFramework;
using LANVAZA;
using UnityEngine;
using UnityEngine.UI;

new GameObject("GameMain").AddComponent<GameMain>();
Host.RunFrames(90);
Console.WriteLine("on screen (UI and its texts):");
foreach (Transform ui in UIManager.Instance.transform)
{
    if (ui.gameObject.activeSelf)
    {
        Console.WriteLine("  " + ui.name + string.Concat(ui.gameObject.GetComponentsInChildren<Text>().Select(t => " \"" + t.text + "\"")));
    }
}
if (MC.CenterService.CenterService.Instance.CurrentServer != null)
{
    Console.WriteLine("chosen server: id " + MC.CenterService.CenterService.Instance.CurrentServer.id);
}

// What the login screen would do next with the account typed in: connect to the game server
// (stubs/Servers), which prints the handshake and a heartbeat every 4 s; then a request to buy
// aircraft 2.
GameData.userAccount = "guest";
TcpSocketManager.Instance.Connect("127.0.0.1", 8004, NetInvokeFunc.GetConnetctGameServiceInvokeElement());
Host.RunFrames(270);
TcpSendMsgFunc.SendAircraftBuyAircraft(2);
Host.RunFrames(10);
