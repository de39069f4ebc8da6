/*
 * Exercises the start scene end to end: Boot packs the game folder found under stubs/Game together
 * with GameLogic.dll into Host.Dir, serves Host.Dir/server through UpdateServer, points the
 * ROOT_CVM environment variable at its /route and builds the scene. Tests then pump Engine until
 * the hot logic reports started or a Confirm box appears, and click that box to retry or go on.
 * Failure cases change server files or the local cache in the beforeScene hook, which runs after
 * packing and before the scene is built. The game logic is observed through the condition strings
 * of log messages gathered into _logs. Dispose stops the server and clears ROOT_CVM.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using Server;
using Shell;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start scene over a packed stand-in game, served by the stand-in update server.</summary>
public class StartTests : IDisposable
{
    UpdateServer _server;
    /// <summary>
    /// Holds the message text of each log entry received after Boot, used to see which hot-logic
    /// calls ran.
    /// </summary>
    List<string> _logs = new List<string>();

    /// <summary>
    /// Walks up from the test binary folder until a parent holds stubs/Game; TrimEnd('/') makes
    /// GetDirectoryName go up one level instead of only dropping a trailing slash.
    /// </summary>
    static string GameDir()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs", "Game")))
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return Path.Combine(dir, "stubs", "Game");
    }

    /// <summary>Packs, serves and builds the start scene; the server is started when up.</summary>
    void Boot(bool up = true, Action beforeScene = null)
    {
        Host.Reset();
        Packer.Pack(GameDir(), Path.Combine(AppContext.BaseDirectory, "GameLogic.dll"), Host.Dir);
        _server = new UpdateServer(Host.Dir + "/server", 0);
        _server.Start();
        // Starting and then stopping keeps a known port in ROOT_CVM with nothing listening, so a
        // later server can take the same port.
        if (!up)
            _server.Stop();
        Environment.SetEnvironmentVariable("ROOT_CVM", "http://127.0.0.1:" + _server.Port + "/route");
        if (beforeScene != null)
            beforeScene();
        Host.Build(true);
        // Subscribed after Build, so only messages raised while the tests pump the engine are
        // collected.
        Application.logMessageReceived += (c, s, t) => _logs.Add(c);
    }

    /// <summary>
    /// True only once the hot logic object exists and has flagged itself started.
    /// </summary>
    static bool Started()
    {
        return Framework.s_hot != null && Framework.s_hot.logicStarted;
    }

    public void Dispose()
    {
        if (_server != null)
            _server.Stop();
        Environment.SetEnvironmentVariable("ROOT_CVM", null);
    }

    [Fact]
    public void StartUpdatesLoadsAndRunsTheGame()
    {
        Boot();
        HashSet<string> progress = new HashSet<string>();
        // The progress label is sampled on every check, so the set shows that "100%" was displayed
        // at some point.
        Assert.True(Engine.RunUntil(() =>
        {
            GameObject t = GameObject.Find("/Global/Canvas/Updater/Frame/Progress/Text");
            if (t != null)
                progress.Add(t.GetComponent<Text>().text);
            return Started();
        }, 30));
        Assert.Contains("100%", progress);
        // cvm/0 on the server holds the published configs; after the update the raw cache must
        // hold the same ResList and a SmallConfig with the same crcResList.
        string raw = FileMgr.GetCacheRawPath(), cvm = Host.Dir + "/server/cvm/0/";
        Assert.True(File.Exists(raw + "/AB/img/item"));
        Assert.Equal(File.ReadAllText(cvm + "ResList.txt"), File.ReadAllText(raw + "/ResList.txt"));
        Json small = new Json();
        small.Init(File.ReadAllText(raw + "/SmallConfig.txt"));
        Assert.Equal(JsonMapper.ToObject(File.ReadAllText(cvm + "SmallConfig.txt"))["crcResList"].ToString(), small.GetStr("crcResList"));
        Assert.True(Framework.s_xmls.Contains("Hero"));
        Assert.NotNull(Framework.s_dicAB["img/item"]);
        Assert.Contains("Game.Logic.Start", _logs);

        // A single Began touch is present for exactly one step, so the logic sees one touch.
        Engine.Touches.Add(new Touch { phase = TouchPhase.Began });
        Engine.Step();
        Engine.Touches.Clear();
        // Pumping a little over a second lets the Updater go away and the logic log its Tick with
        // 30.
        Engine.RunUntil(() => false, 1.1);
        Assert.Null(GameObject.Find("Updater"));
        Assert.Contains("Game.Logic.OnTouchBegin 1", _logs);
        Assert.Contains("Game.Logic.Tick 30", _logs);

        // One present and one missing file: onAllFinish still fires, and the missing one, at index
        // 1, carries an error.
        WWWLoader loader = new WWWLoader();
        loader.Add("ResList.txt");
        loader.Add("none.txt");
        bool all = false;
        loader.onAllFinish = () => all = true;
        loader.Begin();
        Assert.True(Engine.RunUntil(() => all, 5));
        Assert.NotNull(loader.GetNodeByIdx(1).error);
        // With no files, Begin calls onAllFinish at once, with no pumping, and the total is 0.
        WWWLoader empty = new WWWLoader();
        int total = -1;
        empty.onAllFinish = () => total = empty.GetTotalCount();
        empty.Begin();
        Assert.Equal(0, total);
    }

    [Fact]
    public void MaintenanceShowsItsBoxAndRetryAsksAgain()
    {
        string file = null, org = null;
        Boot(true, () =>
        {
            file = Host.Dir + "/server/cvm/0/SmallConfig.txt";
            org = File.ReadAllText(file);
            // Adds "maintaining":"true" to the served config object before the scene starts asking
            // for it.
            File.WriteAllText(file, org.Replace("}", ",\"maintaining\":\"true\"}"));
        });
        Assert.True(Engine.RunUntil(() => Host.BoxText("Confirm") != null, 20));
        Assert.Equal("The server is under maintenance", Host.BoxText("Confirm"));
        // The normal config is restored before clicking, so the retry is answered without
        // maintenance and the game starts.
        File.WriteAllText(file, org);
        Host.Click("Confirm");
        Assert.True(Engine.RunUntil(Started, 30));
    }

    [Fact]
    public void ServerDownShowsNetErrorAndRetryGoesOnOnceUp()
    {
        Boot(false);
        Assert.True(Engine.RunUntil(() => Host.BoxText("Confirm") != null, 20));
        Assert.Equal("Network error, please check your connection(1,0,1)", Host.BoxText("Confirm"));
        // A new server on the same port keeps the ROOT_CVM URL valid for the retry.
        _server = new UpdateServer(Host.Dir + "/server", _server.Port);
        _server.Start();
        Host.Click("Confirm");
        Assert.True(Engine.RunUntil(Started, 30));
    }

    [Fact]
    public void ResourceWithWrongCrcShowsTheErrorBoxWithThatFile()
    {
        Boot(true, () =>
        {
            // Overwriting every cfg1_ file in the cdn breaks its crc; the box names Cfg/cfg1.bin
            // and says "crc error", and the game does not start.
            foreach (string f in Directory.GetFiles(Host.Dir + "/server/cdn/0/Cfg", "cfg1_*"))
                File.WriteAllText(f, "corrupt");
        });
        Assert.True(Engine.RunUntil(() => Host.BoxText("Confirm") != null, 20));
        Assert.StartsWith("Network error, please check your connection(1,0,Cfg/cfg1.bin,", Host.BoxText("Confirm"));
        Assert.Contains("crc error", Host.BoxText("Confirm"));
        Assert.False(Started());
    }

    [Fact]
    public void RawSmallConfigWithAMissingFileShowsTheFileErrorBox()
    {
        // A cached raw SmallConfig holding only these two crc keys is written before the scene;
        // the file error box appears, and Confirm retries until the game starts.
        Boot(true, () => FileMgr.SaveToFile(Host.Dir + "/save/LDCache/LDRaw/SmallConfig.txt", "{\"crcBigConfig\":\"1\",\"crcResList\":\"2\"}"));
        Assert.True(Engine.RunUntil(() => Host.BoxText("Confirm") != null, 20));
        Assert.Equal("File error, please try again", Host.BoxText("Confirm"));
        Host.Click("Confirm");
        Assert.True(Engine.RunUntil(Started, 30));
    }

    [Fact]
    public void MobileDataWarnsOfTheSizeFirst()
    {
        Boot();
        // Set after Boot but before any pumping, so the size prompt comes before anything is
        // downloaded.
        Engine.Reachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Assert.True(Engine.RunUntil(() => Host.BoxText("Confirm") != null, 20));
        Assert.Matches(@"^No Wi-Fi\. The update needs [0-9.]+(B|KB)\. Continue\?$", Host.BoxText("Confirm"));
        Assert.False(File.Exists(FileMgr.GetCacheRawPath() + "/AB/img/item"));
        Host.Click("Confirm");
        Assert.True(Engine.RunUntil(Started, 30));
    }

    [Fact]
    public void ChangedHotDllAfterALoadAsksToReloadAndQuits()
    {
        Boot();
        Assert.True(Engine.RunUntil(Started, 30));
        string dll = Host.Dir + "/GameLogic2.dll";
        // Appending one byte makes the dll differ; packing into v2 and swapping its server folder
        // in means the next update serves the changed dll.
        File.WriteAllBytes(dll, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "GameLogic.dll")).Concat(new byte[] { 1 }).ToArray());
        Packer.Pack(GameDir(), dll, Host.Dir + "/v2");
        Directory.Delete(Host.Dir + "/server", true);
        Directory.Move(Host.Dir + "/v2/server", Host.Dir + "/server");
        bool quit = false;
        Application.quitting += () => quit = true;
        // After a load the changed dll is not loaded again: the box asks for a reload, and Confirm
        // quits on the next step.
        Framework.Restart();
        Assert.True(Engine.RunUntil(() => Host.BoxText("Confirm") != null, 20));
        Assert.Equal("The game was updated and will reload", Host.BoxText("Confirm"));
        Host.Click("Confirm");
        Engine.Step();
        Assert.True(quit);
        Assert.False(Started());
    }

    [Fact]
    public void RestartRunsTheUpdateAndStartsTheGameAgain()
    {
        Boot();
        Assert.True(Engine.RunUntil(Started, 30));
        Framework.Restart();
        // Restart stops the logic at once, then the update runs again and the logic starts a
        // second time, logging Start twice.
        Assert.False(Started());
        Assert.True(Engine.RunUntil(Started, 30));
        Assert.Equal(2, _logs.Count(l => l == "Game.Logic.Start"));
    }

    [Fact]
    public void NativeBridgeReachesSdkThenTheHotLogic()
    {
        Boot();
        Assert.True(Engine.RunUntil(Started, 30));
        // unityOK and SC_Test1 are known native commands and pay is not; Logic2Native answers with
        // the command name, and Native2Logic passes "share" on to the hot logic but quits on
        // "quit".
        Assert.True(Framework.HasNativeCmd("unityOK"));
        Assert.True(Framework.HasNativeCmd("SC_Test1"));
        Assert.False(Framework.HasNativeCmd("pay"));
        Assert.Equal("SC_Test1", Framework.Logic2Native("{\"cmd\":\"SC_Test1\"}"));
        Framework.s_framework.Native2Logic("{\"cmd\":\"share\"}");
        Assert.Contains("Game.Logic.Native2Logic {\"cmd\":\"share\"}", _logs);
        // SdkOrgin reports clientType 100 and a comma-separated cmds list that includes SC_Test3.
        SdkOrgin orgin = new SdkOrgin();
        Json info = orgin.GetVersionInfo();
        Assert.Equal(100, info.GetInt("clientType"));
        Assert.Contains("SC_Test3", info.GetStr("cmds").Split(','));
        Assert.True(orgin.HasCmd("SC_Test3"));
        Assert.Equal("SC_Test1", orgin.Logic2Native("{\"cmd\":\"SC_Test1\"}"));
        bool quit = false;
        Application.quitting += () => quit = true;
        Framework.s_framework.Native2Logic("{\"cmd\":\"quit\"}");
        Assert.True(quit);
    }

    [Fact]
    public void AssetsComeFromTheLoadedBundles()
    {
        Boot();
        Assert.True(Engine.RunUntil(Started, 30));
        Assert.Equal("unlit", Framework.FindShader("Unlit").name);
        Assert.Equal(1, Framework.GetImgFromAB("Hero/Knight").width);
        Assert.NotNull(Framework.GetImgFromAB("item/potion"));
        Assert.Equal("click", Framework.GetAudioFromAB("Click").name);
        // A known folder with an unknown name logs "img name not found"; an unknown folder logs
        // "img dir not found"; both return null.
        Assert.Null(Framework.GetImgFromAB("hero/none"));
        Assert.Contains("hero/none img name not found", _logs);
        Assert.Null(Framework.GetImgFromAB("font/none"));
        Assert.Contains("font/none img dir not found", _logs);
    }

    [Fact]
    public void ConfigsReadThroughJsonNodeRead()
    {
        Boot();
        Assert.True(Engine.RunUntil(Started, 30));
        JsonNodeRead[] heroes = Framework.GetXmlRoot("Hero").GetList("hero");
        Assert.Equal(2, heroes.Length);
        JsonNodeRead knight = heroes[0];
        // Attribute keys start with '@'; Long reads 9876543210, beyond the int range.
        Assert.Equal(120, knight.Int("@hp", 0));
        Assert.Equal(9876543210L, knight.Long("@exp", 0));
        Assert.Equal(1.5f, knight.Float("@speed", 0));
        Assert.Equal("Knight", knight.Str("@name", ""));
        Assert.Equal(7, knight.Int("@none", 7));
        Assert.Equal("d", knight.Str("@none", "d"));
        // The default is returned both for a missing attribute and for one that does not parse,
        // such as "Knight" read as an int.
        Assert.Equal(-1, knight.Int("@name", -1));
        Assert.Equal(new[] { 1, 2, 3 }, knight.IntArray("@skills", ","));
        Assert.Equal(new[] { 0.5f, 1.5f }, knight.FloatArray("@rates", ","));
        Assert.Equal(new[] { "a", "b" }, knight.StrArray("@tags", ","));
        Assert.Empty(knight.IntArray("@none", ","));
        JsonNodeRead items = Framework.GetXmlRoot("Item");
        Assert.Single(items.GetList("item"));
        Assert.Equal(25, items.GetNode("item").Int("@price", 0));
        Assert.Empty(items.GetList("none"));
    }

    [Fact]
    public void DebugOptionsReadVersionDataAndDoWhatTheyName()
    {
        Boot();
        Assert.True(Engine.RunUntil(Started, 30));
        SROptions o = SROptions.Current;
        Assert.Equal(1, o.clientType);
        Assert.Equal("http://127.0.0.1:" + _server.Port + "/cvm", o.cvm);
        Assert.Equal("http://127.0.0.1:" + _server.Port + "/cdn", o.cdn);
        // skipMaintain goes from its starting value to 1.
        o.SwitchSkipMaintain();
        Assert.Equal(1, o.skipMaintain);
        o.ShowFps();
        Assert.NotNull(GameObject.Find("/Global").GetComponent<FpsMB>());
        // The second ShowFps turns it off; the component is gone only after a step, since removal
        // waits for the frame.
        o.ShowFps();
        Engine.Step();
        Assert.Null(GameObject.Find("/Global").GetComponent<FpsMB>());
        // GoGo runs o.cmd: "Debug,1" stores debug=1, an unknown command goes to the logic's Cmd,
        // and ClearCache empties the raw cache.
        o.cmd = "Debug,1";
        o.GoGo();
        Assert.Equal(1, ShellData.GetInt("debug"));
        o.cmd = "Hello";
        o.GoGo();
        Assert.Contains("Game.Logic.Cmd Hello", _logs);
        o.cmd = "ClearCache";
        o.GoGo();
        Assert.Empty(Directory.GetFiles(FileMgr.GetCacheRawPath(), "*", SearchOption.AllDirectories));
        bool quit = false;
        Application.quitting += () => quit = true;
        // Switching the client index stores clientIdx=1 and quits the application.
        o.SwitchClientIdx();
        Assert.Equal(1, ShellData.GetInt("clientIdx"));
        Assert.True(quit);
    }
}
