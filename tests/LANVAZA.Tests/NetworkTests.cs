/*
 * Tests the game-server socket layer against a loopback listener playing the server. The
 * constructor wires the receive element as the login state does, adds a counter of socket errors,
 * and starts the manager with a 4000 ms heartbeat. Connect opens a session and accepts it on the
 * server side, and ReadFrame decodes the length-prefixed requests the game sends. Drop closes the
 * server end and waits for the error count to grow, so each session-opening test ends with the
 * game having seen its session close.
 */
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameFramework;
using LANVAZA;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NetworkTests : IDisposable
{
    const string MessageBox = "Assets/LANVAZA/UI/Common/Resources/Common/UI_MessageBox.prefab";
    const string WaitMask = "Assets/LANVAZA/UI/Common/Resources/Common/UI_NetworkWaitMask.prefab";

    readonly TcpListener server = new TcpListener(IPAddress.Loopback, 0);
    readonly ReceiveInvokeElement receive = new ReceiveInvokeElement(new TcpReceiveMsgFactory());
    int errors;

    public NetworkTests()
    {
        TestScene.Reset();
        server.Start();
        // As GameStateLogin does, with a count of the errors.
        receive.OnSocketError += NetInvokeFunc.ConnetctGameServiceError;
        // Drop sees this count grow without running frames, so it is raised off the test thread,
        // hence Interlocked.
        receive.OnSocketError += (SocketError e) => Interlocked.Increment(ref errors);
        TcpSocketManager.Instance.Init(receive, new c2s_heartbeat(), 4000);
    }

    public void Dispose()
    {
        server.Stop();
    }

    TcpClient Connect(UnitySocket.TcpSocketInvokeElement element)
    {
        TcpSocketManager.Instance.Connect("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, element);
        TcpClient peer = server.AcceptTcpClient();
        peer.ReceiveTimeout = 5000;
        return peer;
    }

    static string ReadFrame(TcpClient peer)
    {
        byte[] length = new byte[4];
        peer.GetStream().ReadExactly(length);
        byte[] frame = new byte[BinaryPrimitives.ReadInt32BigEndian(length)];
        peer.GetStream().ReadExactly(frame);
        // Heartbeats are not skipped here, so a read returns whatever frame comes next.
        return Encoding.UTF8.GetString(frame).Replace('\n', ' ');
    }

    /// <summary>
    /// Closes the server's side and waits until the game has seen the session drop.
    /// </summary>
    void Drop(TcpClient peer)
    {
        int before = errors;
        peer.Close();
        Assert.True(SpinWait.SpinUntil(() => errors > before, 5000));
    }

    static string BoxText(string path)
    {
        return UIManager.Instance.transform.Find("UI_MessageBox/" + path).GetComponent<Text>().text;
    }

    [Fact]
    public void ConnectSendsTheHandshakeWithTheAccountThenRequests()
    {
        GameData.userAccount = "pilot";
        TcpClient peer = Connect(NetInvokeFunc.GetConnetctGameServiceInvokeElement());
        // The handshake carries GameData.userAccount as it stands when the connection is made.
        Assert.Equal("c2s_login_handshake {\"account\":\"pilot\"}", ReadFrame(peer));
        TcpSendMsgFunc.SendAircraftBuyAircraft(2);
        Assert.Equal("c2s_aircraft_buy_aircraft {\"aircraft_id\":2}", ReadFrame(peer));
        Drop(peer);
    }

    [Fact]
    public void DroppedConnectionShowsTheBoxOnceOnTheMainThreadAndRetryReconnects()
    {
        TcpClient peer = Connect(NetInvokeFunc.GetConnetctGameServiceInvokeElement());
        ReadFrame(peer);
        UIManager.Instance.OpenNetworkWaitMask();
        Drop(peer);
        // The error has already been counted, but the box is only built during frames on the main
        // thread.
        Assert.False(UIManager.Instance.HasOpen(MessageBox));
        TcpSendMsgFunc.SendPlayerProfile();
        Host.RunFrames(2);
        // Sending on the dropped session during those frames adds no further error, and the box is
        // shown once.
        Assert.Equal(1, errors);
        Assert.Equal(new[] { "无法连接游戏服", "retry" }, new[] { BoxText("Content"), BoxText("ConfirmButton/Text") });
        // Showing the box also closes the wait mask opened before the drop.
        Assert.False(UIManager.Instance.HasOpen(WaitMask));

        GameData.userAccount = "again";
        // Retry reopens the wait mask and reconnects to the last address, with a handshake that
        // reads the account again.
        UIManager.Instance.transform.Find("UI_MessageBox/ConfirmButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(UIManager.Instance.HasOpen(WaitMask));
        peer = server.AcceptTcpClient();
        peer.ReceiveTimeout = 5000;
        Assert.Equal("c2s_login_handshake {\"account\":\"again\"}", ReadFrame(peer));
        Assert.False(UIManager.Instance.HasOpen(MessageBox));
        Drop(peer);
    }

    [Fact]
    public void RetryWithoutAnAddressOrAServerShowsTheBoxAgain()
    {
        // After Reset the manager is new and has no last address, so there is nothing to reconnect
        // to.
        Assert.False(TcpSocketManager.Instance.RetryReconnect(NetInvokeFunc.GetReconnetctGameServiceInvokeElement()));
        NetInvokeFunc.RetryReconnetctGameService();
        Host.RunFrames(2);
        Assert.True(UIManager.Instance.HasOpen(MessageBox));

        UIManager.Instance.CloseMessageBox();
        // With the listener stopped the port refuses the connection, and that error ends in the
        // same box.
        server.Stop();
        TcpSocketManager.Instance.Connect("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, NetInvokeFunc.GetConnetctGameServiceInvokeElement());
        Assert.True(SpinWait.SpinUntil(() => { Host.RunFrames(1); return UIManager.Instance.HasOpen(MessageBox); }, 5000));
        Assert.Equal("无法连接游戏服", BoxText("Content"));
    }

    [Fact]
    public void HeartbeatGoesAtTheInitIntervalInMilliseconds()
    {
        // Calling Init again with 200 ms replaces the constructor's interval for this session.
        TcpSocketManager.Instance.Init(receive, new c2s_heartbeat(), 200);
        var clock = Stopwatch.StartNew();
        TcpClient peer = Connect(NetInvokeFunc.GetConnetctGameServiceInvokeElement());
        ReadFrame(peer);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("c2s_heartbeat {}", ReadFrame(peer));
        }
        // The session starts after the clock, so three beats take at least 600 ms.
        Assert.InRange(clock.ElapsedMilliseconds, 590, 1500);
        Drop(peer);
    }

    [Fact]
    public void ReceivedFrameReachesAnObserverUnderItsName()
    {
        object body = null;
        var observer = new Observer();
        observer.AddMethod("UseSuccess", (object message) => body = ((IMessage)message).Body);
        observer.RegisterMessage();
        TcpClient peer = Connect(NetInvokeFunc.GetConnetctGameServiceInvokeElement());
        ReadFrame(peer);
        // Same framing as the requests: four bytes reserved, then overwritten with the big-endian
        // length of the name, newline and JSON body.
        byte[] frame = Encoding.UTF8.GetBytes("....UseSuccess\n{\"aircraft_id\":2}");
        BinaryPrimitives.WriteInt32BigEndian(frame, frame.Length - 4);
        peer.GetStream().Write(frame);
        Assert.True(SpinWait.SpinUntil(() => { Host.RunFrames(1); return body != null; }, 5000));
        // The body reaches the observer as a parsed JObject.
        Assert.Equal(2, (int)((JObject)body)["aircraft_id"]);
        Drop(peer);
        observer.RemoveMessage();
    }
}
