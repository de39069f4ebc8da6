/*
 * Tests the network layer against a local UpdateServer that each test instance starts on a free
 * port and that records each request line it receives into its Requests list. The constructor
 * points Framework's private log URL at that server, so log and analytics posts land there too.
 * Tests start asynchronous work, pump the engine with Engine.RunUntil (a predicate plus a timeout
 * in seconds), then read the recorded lines through Lines. ClosedPort supplies a port nobody
 * listens on for the failure paths. xUnit builds a fresh instance per test and calls Dispose
 * afterwards, which stops that test's server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Server;
using Shell;
using UnityEngine;
using WebSocketSharp.Server;
using Xunit;

/// <summary>Jobs 11, 12, 14, 16: Http, reports, file log, WebSocket, and the update's downloads. Each test gets its own stand-in server, which is also the report URL.</summary>
public class NetTests : IDisposable
{
    /// <summary>
    /// Port 0 lets the server pick any free port; the real one is read from Port only after Start.
    /// </summary>
    UpdateServer _server = new UpdateServer(Path.GetTempPath(), 0);
    string _url;

    public NetTests()
    {
        _server.Start();
        _url = "http://127.0.0.1:" + _server.Port;
        // s_log is static, so it outlives one test; every constructor sets it back to this
        // instance's server.
        SetLogUrl(_url);
    }

    public void Dispose()
    {
        _server.Stop();
    }

    /// <summary>
    /// Binding to port 0 and stopping at once yields a loopback port that is normally closed, so a
    /// connection there is refused rather than hanging.
    /// </summary>
    static int ClosedPort()
    {
        TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
        tcp.Stop();
        return port;
    }

    /// <summary>
    /// The server appends from its own threads, hence the lock; ToList returns a snapshot, so later
    /// requests cannot change what an assertion sees.
    /// </summary>
    List<string> Lines(string part)
    {
        lock (_server.Requests)
        {
            return _server.Requests.Where(l => l.Contains(part)).ToList();
        }
    }

    static void SetLogUrl(string url)
    {
        typeof(Framework).GetField("s_log", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, url);
    }

    /// <summary>
    /// Reads an integer field of Framework.s_version, used to rebuild the expected signed bodies.
    /// </summary>
    static int V(string key)
    {
        return Framework.s_version.GetInt(key);
    }

    [Fact]
    public void HttpGetEscapesParamsAndSigns()
    {
        Host.Scene(false);
        string result = null;
        // Params are added b then a, and the query keeps that order, but the sign hashes the
        // escaped values ordered by key name: the value of a ("x/y=é") first, then the value of b
        // ("a b&c").
        Http.Create(_url + "/route", true).Param("b", "a b&c").Param("a", "x/y=é").AutoSign(true)
            .Do((ok, text) => result = ok + " " + text);
        Assert.True(Engine.RunUntil(() => result != null, 10));

        string sign = Md5.Sum(WWW.EscapeURL("x/y=é") + WWW.EscapeURL("a b&c"));
        Assert.Equal(new List<string> { "GET /route?b=" + WWW.EscapeURL("a b&c") + "&a=" + WWW.EscapeURL("x/y=é") + "&sign=" + sign }, Lines("GET "));
        // The server answers /route with JSON whose cvm and cdn URLs are built from its own
        // address.
        Assert.Equal("True {\"ret_code\":0,\"cvm\":\"" + _url + "/cvm\",\"cdn\":\"" + _url + "/cdn\"}", result);
    }

    [Fact]
    public void HttpPostSendsFormBody()
    {
        Host.Scene(false);
        string result = null;
        // In the form body the space in "v w" becomes '+' and the int 3 is written as "3"; the
        // recorded line is method, path, then body.
        Http.Create(_url + "/post", false).Param("k", "v w").Param("n", 3).Do((ok, text) => result = ok + " " + text);
        Assert.True(Engine.RunUntil(() => result != null, 10));
        Assert.Equal("True ok", result);
        Assert.Equal(new List<string> { "POST /post k=v+w&n=3" }, Lines("/post"));
    }

    [Fact]
    public void HttpErrorReachesCallbackAndStopSilencesIt()
    {
        Host.Scene(false);
        string result = null;
        // A refused connection still reaches the callback, with ok false and a non-empty error
        // text.
        Http.Create("http://127.0.0.1:" + ClosedPort() + "/route", true).Do((ok, text) => result = ok + " " + text);
        Assert.True(Engine.RunUntil(() => result != null, 10));
        Assert.StartsWith("False ", result);
        Assert.True(result.Length > "False ".Length);

        bool called = false;
        // Stop right after Do does not cancel the send: the request is waited for on the server,
        // then one more second must pass without the callback running.
        Http.Create(_url + "/route", true).Do((ok, text) => called = true).Stop();
        Assert.True(Engine.RunUntil(() => Lines("GET /route").Count > 0, 10));
        Engine.RunUntil(() => called, 1);
        Assert.False(called);
    }

    [Fact]
    public void DownloadStoppedMidFileIsAnErrorAndRetryFromTheFinishCallbackCompletesIt()
    {
        GameObject global = Host.Scene(false);
        // 20 << 20 is 20,971,520 bytes from a fixed seed, large enough that the download is still
        // running when the component is toggled below.
        byte[] data = new byte[20 << 20];
        new System.Random(1).NextBytes(data);
        Directory.CreateDirectory(Host.Dir + "/cdn");
        File.WriteAllBytes(Host.Dir + "/cdn/big.bin", data);
        // The server's root is the temp folder, so the URL path starts with Host.Dir's folder name
        // to reach Host.Dir/cdn.
        DownloadFile d = new DownloadFile(_url + "/" + Path.GetFileName(Host.Dir) + "/cdn", "big.bin", string.Empty, false, true);
        int finished = 0;
        string firstError = null;
        // The finish callback runs twice: first after the interrupted attempt, where it saves the
        // error and calls ReDownload, then after the retry completes.
        DownloadMB.Download(new List<DownloadFile> { d }, () =>
        {
            if (++finished == 1)
            {
                firstError = DownloadMB.lstError.Count > 0 ? DownloadMB.lstError[0].error : null;
                DownloadMB.ReDownload();
            }
        });
        DownloadMB mb = global.GetComponent<DownloadMB>();
        // Turning DownloadMB off and on again stops the file in flight, which must surface as a
        // "stopped!" error rather than a silent loss.
        mb.enabled = false;
        mb.enabled = true;
        Assert.True(Engine.RunUntil(() => finished == 2, 20));
        Assert.StartsWith("stopped!", firstError);
        Assert.Empty(DownloadMB.lstError);
        Assert.Equal(data, File.ReadAllBytes(d.destRawFile));
    }

    [Fact]
    public void SendLogPostsSignedParamsUnlessTurnedOff()
    {
        Host.Scene(false);
        Framework.SendLog("boom");
        Assert.True(Engine.RunUntil(() => Lines("/client-log/new").Count > 0, 10));
        // string.GetHashCode is computed in this same process, so the expected hash matches what
        // SendLog produces here.
        string hash = "boom".GetHashCode().ToString("x2");
        // The sign is the MD5 of clientType, clientIdx, packId, message and hash joined with no
        // separators.
        string sign = Md5.Sum("" + V("clientType") + V("clientIdx") + V("packId") + "boom" + hash);
        Assert.Equal("POST /client-log/new clienttype=" + V("clientType") + "&clientidx=" + V("clientIdx") + "&packid=" + V("packId")
            + "&hashcode=" + hash + "&msg=boom&sign=" + sign, Lines("/client-log/new").Single());

        // With the sendLog setting at 0, a full second of pumping must add no second post.
        ShellData.SetInt("sendLog", 0);
        Framework.SendLog("again");
        // A predicate that is never true just pumps the engine for the whole timeout.
        Engine.RunUntil(() => false, 1);
        Assert.Single(Lines("/client-log/new"));
    }

    [Fact]
    public void SendAnalyzeOnceIsSentUntilOneSucceeds()
    {
        Host.Scene(false);
        // The first attempt goes to a refused port, so the once-flag "Login" must stay 0 and allow
        // a later resend.
        SetLogUrl("http://127.0.0.1:" + ClosedPort());
        Framework.SendAnalyze("Login", "m", true);
        Engine.RunUntil(() => false, 1);
        Assert.Equal(0, ShellData.GetInt("Login", 0));

        SetLogUrl(_url);
        // A successful send stores Login=1 in ShellData; the third call below then sends nothing.
        Framework.SendAnalyze("Login", "m", true);
        Assert.True(Engine.RunUntil(() => ShellData.GetInt("Login", 0) == 1, 10));
        string udid = Framework.GetDeviceID();
        string sign = Md5.Sum(udid + V("clientType") + V("clientIdx") + V("packId") + "Login" + "m");
        Assert.Equal("POST /client-analyze/new uuid=" + udid + "&clienttype=" + V("clientType") + "&clientidx=" + V("clientIdx")
            + "&packid=" + V("packId") + "&key=Login&msg=m&sign=" + sign, Lines("key=Login").Single());

        Framework.SendAnalyze("Login", "m", true);
        Engine.RunUntil(() => false, 1);
        Assert.Single(Lines("key=Login"));
    }

    [Fact]
    public void DeviceIdIsKeptInShellData()
    {
        Host.Scene(false);
        string id = Framework.GetDeviceID();
        Assert.False(string.IsNullOrEmpty(id));
        // Reloading ShellData shows the id was saved to storage, not only held in memory.
        ShellData.Load();
        Assert.Equal(id, ShellData.GetStr("UDID"));
        // Once a UDID is stored, GetDeviceID returns it instead of making a new one.
        ShellData.SetStr("UDID", "dev-1");
        Assert.Equal("dev-1", Framework.GetDeviceID());
    }

    [Fact]
    public void ErrorLogOpensErrorBoxAndSendsLog()
    {
        Host.Scene(false);
        // An error log opens the Error box under /Global/Canvas, its text beginning with the
        // message and "(", and also posts the log, with the newline in the body escaped as %0A.
        Debug.LogError("bad thing");
        GameObject box = GameObject.Find("/Global/Canvas/Error");
        Assert.NotNull(box);
        Assert.StartsWith("bad thing(", box.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Engine.RunUntil(() => Lines("/client-log/new").Count > 0, 10));
        Assert.Contains("&msg=bad+thing%0A", Lines("/client-log/new").Single());
    }

    [Fact]
    public void LoggerWritesConsoleAndDatedFile()
    {
        // FileMgr.Init sets the cache path that Logger writes its log folder under.
        Host.Reset();
        FileMgr.Init();
        TextWriter old = Console.Out;
        StringWriter console = new StringWriter();
        Console.SetOut(console);
        try
        {
            Logger.Log("one");
            Logger.LogWarning("two");
            Logger.LogError("three");
        }
        finally { Console.SetOut(old); }
        // Splitting on '\n' and trimming '\r' accepts either line ending.
        string[] printed = console.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        Assert.Contains("one", printed);
        Assert.Contains("Warning: two", printed);
        Assert.Contains("Error: three", printed);

        DateTime now = DateTime.Now;
        // The file name uses year, month and day without zero padding.
        string[] lines = File.ReadAllLines(FileMgr.GetCachePath() + "/log/" + now.Year + "-" + now.Month + "-" + now.Day + ".txt");
        Assert.Equal(3, lines.Length);
        // The first 12 characters are an hh-mm-ss.fff time that must be within 5 seconds of now.
        TimeSpan at = TimeSpan.ParseExact(lines[0].Substring(0, 12), @"hh\-mm\-ss\.fff", null);
        Assert.True(Math.Abs((now.TimeOfDay - at).TotalSeconds) < 5);
        string[] msgs = { "one", "two", "three" };
        for (int i = 0; i < 3; i++)
        {
            // The file keeps only the timestamp, two spaces and the message; the console's Warning
            // and Error prefixes do not appear in it.
            Assert.Matches(@"^\d\d-\d\d-\d\d\.\d\d\d  " + msgs[i] + "$", lines[i]);
        }
    }

    /// <summary>
    /// Sends every received message back unchanged as raw bytes.
    /// </summary>
    class Echo : WebSocketBehavior
    {
        protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
        {
            Send(e.RawData);
        }
    }

    [Fact]
    public void SocketOpensEchoesOnMainThreadAndCloses()
    {
        Host.Scene(false);
        // A free port from ClosedPort is reused here to host the WebSocket server.
        int port = ClosedPort();
        WebSocketServer wss = new WebSocketServer("ws://127.0.0.1:" + port);
        wss.AddWebSocketService<Echo>("/echo");
        wss.Start();
        try
        {
            bool opened = false;
            int thread = -1;
            byte[] got = null;
            Shell.Socket s = new Shell.Socket("ws://127.0.0.1:" + port + "/echo");
            s.onOpen = () => opened = true;
            // The thread id proves received messages are dispatched on the thread that pumps
            // Engine, not the socket's own thread.
            s.onMessage = ba => { got = ba.buffer; thread = Thread.CurrentThread.ManagedThreadId; };
            s.Open();
            Assert.True(Engine.RunUntil(() => opened, 10));
            // 250 is above 127, so it checks that bytes survive the round trip without a signed
            // conversion.
            s.Send(new ByteArray { buffer = new byte[] { 1, 2, 3, 250 } });
            Assert.True(Engine.RunUntil(() => got != null, 10));
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, got);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);

            s.Close();
            // Closing the client must end its session on the server side as well.
            Assert.True(Engine.RunUntil(() => wss.WebSocketServices["/echo"].Sessions.Count == 0, 10));
        }
        finally { wss.Stop(); }
    }

    [Fact]
    public void SocketRefusedReportsErrorOrCloseOnMainThread()
    {
        Host.Scene(false);
        int thread = -1;
        Shell.Socket s = new Shell.Socket("ws://127.0.0.1:" + ClosedPort() + "/echo");
        s.onError = () => thread = Thread.CurrentThread.ManagedThreadId;
        // A refused connect may report through either onError or onClose; both must run on the
        // pumping thread.
        s.onClose = code => thread = Thread.CurrentThread.ManagedThreadId;
        s.Open();
        Assert.True(Engine.RunUntil(() => thread != -1, 10));
        Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
    }
}
