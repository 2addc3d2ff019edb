/*
 * Drives game startup against a fake center service. A loopback listener, set as the HTTP proxy,
 * receives the game's server-list request, and Answer sends one raw HTTP response per accepted
 * connection. Each test queues its answer, starts GameMain and runs frames until the answer has
 * gone out. It then checks which UIs are shown and which server was chosen. Failures come from
 * stopping the listener, or from answering 500 once a held release task completes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GameFramework;
using LANVAZA;
using MC.CenterService;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests : IDisposable
{
    const string Login = "Assets/LANVAZA/UI/Login/Resources/Login/UI_Login.prefab";
    const string MessageBox = "Assets/LANVAZA/UI/Common/Resources/Common/UI_MessageBox.prefab";

    /// <summary>
    /// Port 0 lets the system pick a free port, which is read back from LocalEndpoint after Start.
    /// </summary>
    readonly TcpListener center = new TcpListener(IPAddress.Loopback, 0);

    public LoginTests()
    {
        TestScene.Reset();
        center.Start();
        // The game's center-service URL stays as written; the proxy setting brings its request here.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)center.LocalEndpoint).Port);
    }

    public void Dispose()
    {
        center.Stop();
    }

    /// <summary>
    /// Answers the next request once `release` is done; gives the request line.
    /// </summary>
    Task<string> Answer(string status, string body, Task release = null)
    {
        return Task.Run(async () =>
        {
            using (TcpClient client = center.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream);
                // Because the client sends through a proxy, the request line carries the absolute
                // URL. The headers are read up to the blank line that ends them and discarded, and
                // no body is read.
                string line = reader.ReadLine();
                while (reader.ReadLine() != "")
                {
                }
                // Holding the response here keeps the game's request open, so a test can inspect
                // the screen before the answer arrives.
                await (release ?? Task.CompletedTask);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                // Content-Length counts UTF-8 bytes, not characters. Connection: close keeps the
                // client from reusing this socket, since the next Answer accepts a fresh
                // connection.
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n"));
                stream.Write(bytes);
                return line;
            }
        });
    }

    static string Records(string records)
    {
        // A single record {"id":1} becomes {"status":true,"data":{"records":[{"id":1}]}}.
        return "{\"status\":true,\"data\":{\"records\":[" + records + "]}}";
    }

    /// <summary>
    /// Runs frames until the center service's request has been answered, then one more second.
    /// </summary>
    static void StartGame(Task answered)
    {
        new GameObject("GameMain").AddComponent<GameMain>();
        Assert.True(RunUntil(() => answered.IsCompleted));
        Host.RunFrames(30);
    }

    static bool RunUntil(Func<bool> done)
    {
        // SpinUntil calls the check repeatedly and runs one frame before each look. It returns
        // false after 5000 ms, which callers turn into a failed assertion.
        return SpinWait.SpinUntil(() => { Host.RunFrames(1); return done(); }, 5000);
    }

    static string[] ShownUIs()
    {
        return UIManager.Instance.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
    }

    [Fact]
    public async Task GameMainOpensLoginWithBackgroundAndDownloadAfterTheServerList()
    {
        Task<string> request = Answer("200 OK", Records("{\"id\":1,\"runtime_state\":0},{\"id\":2,\"runtime_state\":100}"));
        StartGame(request);
        Assert.Equal("GET http://center.game.example:8003/ HTTP/1.1", await request);
        Assert.Equal(new[] { "UI_Login_Background", "UI_Download", "UI_Login" }, ShownUIs());
        Assert.True(UnityEngine.Object.FindObjectOfType<AgoraGamingManager>().Initialized);
        // Of the two records only id 2 has runtime_state 100, and it is the one chosen.
        Assert.Equal(2, CenterService.Instance.CurrentServer.id);
    }

    /// <summary>
    /// First row: sorted by id the records are 2, 7, 9, and 2 is the first with runtime_state 100.
    /// Second row: none has 100, so the highest id, 9, is expected.
    /// </summary>
    [Theory]
    [InlineData("{\"id\":7,\"runtime_state\":100},{\"id\":9,\"runtime_state\":0},{\"id\":2,\"runtime_state\":100}", 2)]
    [InlineData("{\"id\":7,\"runtime_state\":0},{\"id\":9,\"runtime_state\":0},{\"id\":2,\"runtime_state\":0}", 9)]
    public void ChosenServerIsTheFirstReadyAfterSortingElseTheHighestId(string records, int chosen)
    {
        StartGame(Answer("200 OK", Records(records)));
        Assert.Equal(chosen, CenterService.Instance.CurrentServer.id);
        Assert.True(UIManager.Instance.HasOpen(Login));
    }

    /// <summary>
    /// An empty records array and a null data field must both lead to the message box.
    /// </summary>
    [Theory]
    [InlineData("{\"status\":true,\"data\":{\"records\":[]}}")]
    [InlineData("{\"status\":true,\"data\":null}")]
    public void EmptyServerListShowsTheRetryBoxNotLogin(string body)
    {
        StartGame(Answer("200 OK", body));
        Assert.Equal(new[] { "UI_Login_Background", "UI_Download", "UI_MessageBox" }, ShownUIs());
    }

    [Fact]
    public async Task FailedRequestShowsTheRetryBoxOnlyOnceAllThreeHaveCompleted()
    {
        // Failed before the UI cache is pushed: nothing listens at the proxy address.
        center.Stop();
        new GameObject("GameMain").AddComponent<GameMain>();
        Host.RunFrames(2);
        Assert.False(UIManager.Instance.HasOpen(MessageBox));
        Assert.True(RunUntil(() => UIManager.Instance.HasOpen(MessageBox)));
        Assert.False(UIManager.Instance.HasOpen(Login));

        // Failed after the UI cache and the download: the box waits for the answer.
        TestScene.Reset();
        center.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)center.LocalEndpoint).Port);
        var release = new TaskCompletionSource();
        Task<string> request = Answer("500 Internal Server Error", "", release.Task);
        // The answer is being held, so StartGame gets an already finished task. It then runs one
        // frame for the check plus its further 30, all with the request still open.
        StartGame(Task.CompletedTask);
        Assert.False(UIManager.Instance.HasOpen(MessageBox));
        release.SetResult();
        await request;
        Assert.True(RunUntil(() => UIManager.Instance.HasOpen(MessageBox)));
        Transform box = UIManager.Instance.transform.Find("UI_MessageBox");
        Assert.Equal("请求服务器列表失败", box.Find("Content").GetComponent<Text>().text);
        Assert.Equal("retry", box.Find("ConfirmButton/Text").GetComponent<Text>().text);
        Assert.False(UIManager.Instance.HasOpen(Login));
        box.Find("ConfirmButton").GetComponent<Button>().onClick.Invoke();
        Assert.False(UIManager.Instance.HasOpen(MessageBox));
    }
}
