/*
 * Tests for the engine-side behaviours: lifecycle and event forwarding components, main-thread
 * dispatch, the message box, rich-text markup, the queued loader, scene loading and housekeeping,
 * animated and input-driven behaviours, and screenshots. Each test starts with Host.Scene(false),
 * which builds /Global with ThreadMB and a disabled Framework plus /Global/Canvas over new temp
 * folders. Frames are then driven by hand through Engine.Step or Engine.RunUntil. Checks made
 * right after a call and again after a Step show which work waits for the next frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Shell;
using SRDebugger.Internal;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EngineTests
{
    [Fact]
    public void EventComponentsForwardWhatTheEngineSends()
    {
        Host.Scene(false);
        List<string> got = new List<string>();
        GameObject go = new GameObject("X");
        // The object stays inactive while the handlers are attached, so Awake and OnEnable fire
        // only on SetActive(true), after every handler is set.
        go.SetActive(false);
        MsgAwake.AddComponent(go).SetHandler(() => got.Add("Awake"));
        MsgOnEnable.AddComponent(go).SetHandler(() => got.Add("OnEnable"));
        MsgStart.AddComponent(go).SetHandler(() => got.Add("Start"));
        MsgUpdate.AddComponent(go).SetHandler(() => got.Add("Update"));
        MsgLateUpdate.AddComponent(go).SetHandler(() => got.Add("LateUpdate"));
        MsgOnDisable.AddComponent(go).SetHandler(() => got.Add("OnDisable"));
        MsgOnDestroy.AddComponent(go).SetHandler(() => got.Add("OnDestroy"));
        MsgOnTransformParentChanged.AddComponent(go).SetHandler(() => got.Add("ParentChanged"));
        MsgOnPointerClick.AddComponent(go).SetHandler(e => got.Add("Click"));
        MsgOnTriggerEnter.AddComponent(go).SetHandler(c => got.Add("TriggerEnter"));
        go.SetActive(true);
        // One frame gives Start, then Update and LateUpdate.
        Engine.Step();
        go.transform.SetParent(GameObject.Find("/Global").transform, false);
        go.GetComponent<MsgOnPointerClick>().OnPointerClick(new PointerEventData());
        go.SendMessage("OnTriggerEnter", new Collider());
        // Destroy is deferred, so the count is still 8 right after it.
        UnityEngine.Object.Destroy(go);
        Assert.Equal(8, got.Count);
        // The frame after Destroy still runs Update and LateUpdate once, then OnDisable and
        // OnDestroy, for 12 entries.
        Engine.Step();
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "ParentChanged", "Click", "TriggerEnter", "Update", "LateUpdate", "OnDisable", "OnDestroy" }, got);
        // A destroyed object compares equal to null through UnityEngine.Object's == operator.
        Assert.True(go == null);

        Msg<Action> msg = new GameObject("M").AddComponent<Msg<Action>>();
        Action a = () => { };
        msg.Register(a);
        // The same delegate registered twice counts twice, and one UnRegister removes only one of
        // them.
        msg.Register(a);
        msg.UnRegister(a);
        Assert.Equal(1, msg.GetRegisterCount());
        msg.UnRegisterAll();
        Assert.Equal(0, msg.GetRegisterCount());
    }

    [Fact]
    public void ThreadMBRunsWorkOffTheMainThreadAndQueuedActionsInUpdate()
    {
        Host.Scene(false);
        int main = Thread.CurrentThread.ManagedThreadId, worker = 0, ran = 0;
        // The worker records its own thread id and queues work back to the main thread.
        ThreadMB.RunAsync(() =>
        {
            worker = Thread.CurrentThread.ManagedThreadId;
            ThreadMB.RunOnMainThread(() => ran = Thread.CurrentThread.ManagedThreadId);
        });
        // RunUntil is expected to return true once ran is set, within its limit of 5.
        Assert.True(Engine.RunUntil(() => ran != 0, 5));
        Assert.NotEqual(main, worker);
        Assert.Equal(main, ran);
        int n = 0;
        ThreadMB.RunOnMainThread(() => n++);
        // Queued actions wait for the next frame; nothing runs at the time of the call.
        Assert.Equal(0, n);
        Engine.Step();
        Assert.Equal(1, n);
        // A throwing action must not stop the queue: by the second Step the following n++ has run.
        ThreadMB.RunOnMainThread(() => { throw new InvalidOperationException("boom"); });
        ThreadMB.RunOnMainThread(() => n++);
        Engine.Step();
        Engine.Step();
        Assert.Equal(2, n);
    }

    [Fact]
    public void MsgBoxShowsClicksAndCloses()
    {
        Host.Scene(false);
        int clicks = 0;
        MsgBox.Create("Hello", "OK", () => clicks++);
        // A second box while one is open adds nothing: the canvas keeps one child, with the first
        // text.
        MsgBox.Create("Second", "No");
        Transform canvas = GameObject.Find("/Global/Canvas").transform;
        Assert.Equal(1, canvas.childCount);
        Assert.Equal("Hello", Host.BoxText("Confirm"));
        Assert.Equal("OK", GameObject.Find("/Global/Canvas/Confirm/Button/Text").GetComponent<Text>().text);
        Host.Click("Confirm");
        // The click's effects show after a Step: the callback has run and the box is gone.
        Engine.Step();
        Assert.Equal(1, clicks);
        Assert.Null(GameObject.Find("/Global/Canvas/Confirm"));

        // With the first box closed, Create opens a new Confirm box.
        MsgBox.Create("Again", "OK");
        MsgBox.ShowError("boom", "trace");
        Assert.StartsWith("boom(", Host.BoxText("Error"));
        // The error box must draw above the confirm box, which shows as a higher Canvas
        // sortingOrder.
        Assert.True(GameObject.Find("/Global/Canvas/Error").GetComponent<Canvas>().sortingOrder > GameObject.Find("/Global/Canvas/Confirm").GetComponent<Canvas>().sortingOrder);
    }

    [Fact]
    public void SetRichTextTurnsMarkupIntoTagsAndPics()
    {
        Host.Scene(false);
        GameObject go = new GameObject("T");
        go.transform.SetParent(GameObject.Find("/Global/Canvas").transform, false);
        Text t = go.AddComponent<Text>();
        Assert.Equal(string.Empty, Framework.SetRichText(t, "plain {} text"));
        // Empty braces are dropped, and no picture data is returned.
        Assert.Equal("plain  text", t.text);
        // Each option wraps the text in a tag, with b outermost and color innermost. A number
        // becomes a size and six hex digits a color with ff alpha added.
        string pics = Framework.SetRichText(t, "a{red|b|i|20|ff0000}{icon#16}");
        Assert.Equal("a<b><i><size=20><color=#ff0000ff>red</color></size></i></b><size=18>\u3000</size>", t.text);
        Assert.Equal("icon," + t.text.IndexOf('\u3000') * t.fontSize + ",0,18", pics);
        // SetRichText switches the text to Wrap.
        Assert.Equal(HorizontalWrapMode.Wrap, t.horizontalOverflow);
        Framework.SetRichText(t, "{gray|808080}");
        // A color alone gives only the color tag.
        Assert.Equal("<color=#808080ff>gray</color>", t.text);
    }

    [Fact]
    public void LoaderMgrQueuesLoadsBeyondItsLimit()
    {
        Host.Scene(false);
        List<LoaderNode> done = new List<LoaderNode>();
        LoaderMgr.SetHandler(n => done.Add(n));
        // Only one load runs at a time, so each Step finishes just one of the queued adds.
        LoaderMgr.SetMaxWWWCount(1);
        LoaderMgr.Add(0, "Shell/MsgBox", true);
        LoaderMgr.Add(0, "Shell/Updater", true);
        LoaderMgr.Add(0, "Shell/Updater", true);
        Engine.Step();
        Assert.Single(done);
        Assert.Equal("MsgBox", done[0].GetObj().name);
        Engine.Step();
        Assert.Equal(2, done.Count);
        Assert.NotNull(((GameObject)done[1].GetObj()).GetComponent<Updater>());
        // Loads that can't succeed still report back in order, with a null object.
        LoaderMgr.Add(0, "Shell/None", true);
        LoaderMgr.Add(0, "none", false);
        LoaderMgr.Add(1, "noscene", false);
        LoaderMgr.Add(0, "Shell/MsgBox", true);
        Assert.True(Engine.RunUntil(() => done.Count == 6, 5));
        Assert.Equal(new[] { "Shell/None", "none", "noscene" }, done.Skip(2).Take(3).Select(n => n.shortPath));
        Assert.All(done.Skip(2).Take(3), n => Assert.Null(n.GetObj()));
        Assert.NotNull(done[5].GetObj());
    }

    [Fact]
    public void LoadSceneKeepsGlobalAndHousekeepingDoesWhatItNames()
    {
        Host.Scene(false);
        new GameObject("Other");
        new GameObject("Updater");
        bool loaded = false;
        Framework.LoadScene("Battle", () => loaded = true);
        // OnLogicStart runs before the next frame, and the load callback still waits for Step.
        Framework.OnLogicStart();
        Assert.False(loaded);
        Engine.Step();
        Assert.True(loaded);
        Assert.Equal("Battle", SceneManager.GetActiveScene().name);
        // The scene change removes Other and Updater, while /Global and its Canvas stay for the
        // checks below.
        Assert.Null(GameObject.Find("Other"));
        Assert.Null(GameObject.Find("Updater"));

        Transform canvas = GameObject.Find("/Global/Canvas").transform;
        new GameObject("a").transform.SetParent(canvas, false);
        new GameObject("b").transform.SetParent(canvas, false);
        // Children come back in sibling order.
        Assert.Equal(new[] { "a", "b" }, Framework.GetChildren(canvas).Select(t => t.gameObject.name));
        Framework.DestroyChildren(canvas);
        // Destroying the children waits for this Step.
        Engine.Step();
        Assert.Equal(0, canvas.childCount);

        FileMgr.SaveToFile(FileMgr.GetCacheRawPath() + "/Cfg/cfg1.bin", "x");
        // Clears the raw cache file written just above.
        Framework.ClearAllCache();
        Assert.False(File.Exists(FileMgr.GetCacheRawPath() + "/Cfg/cfg1.bin"));
    }

    /// <summary>
    /// Adds one vertex before calling the base, and the test expects 0 afterwards, which shows that
    /// EmptyGraphic's base clears the helper and adds nothing. verts starts at -1, so reading 0
    /// also shows the mesh was populated during the first Step.
    /// </summary>
    class Probe : EmptyGraphic
    {
        public int verts = -1;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.AddVert(new UIVertex());
            base.OnPopulateMesh(vh);
            verts = vh.currentVertCount;
        }
    }

    [Fact]
    public void BehavioursDoTheirWork()
    {
        Host.Scene(false);
        GameObject life = new GameObject("Life");
        // second is 0.2; the object is expected alive after the first frame and gone once unscaled
        // time passes 1.2.
        life.AddComponent<LifeMB>().second = 0.2f;
        new GameObject("Fps").AddComponent<FpsMB>();
        List<bool> dirs = new List<bool>();
        int stops = 0;
        MouseScrollMB.AddComponent(new GameObject("Scroll")).SetHandler(up => dirs.Add(up), () => stops++);
        Probe probe = new GameObject("Empty").AddComponent<Probe>();
        GameObject flag = new GameObject("Flag");
        // Vertices sit at x = -5 and x = 0; the flag is expected to keep the first still and move
        // the second.
        flag.AddComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(-5, 0, 0), new Vector3(0, 0, 0) };
        flag.AddComponent<FlagMB>();
        GameObject flutter = new GameObject("Flutter");
        flutter.AddComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(0, 0, 0) };
        flutter.AddComponent<FlutterMB>().zDir = false;

        // With a positive wheel value, the first Step is expected to report up three times.
        Engine.Axes["Mouse ScrollWheel"] = 0.5f;
        Engine.Step();
        Assert.Equal(new[] { true, true, true }, dirs);
        Assert.Equal(0, probe.verts);
        Assert.False(life == null);
        Engine.Axes["Mouse ScrollWheel"] = 0f;
        // Two frames with the wheel at rest give exactly one stop callback.
        Engine.Step();
        Engine.Step();
        Assert.Equal(1, stops);

        Assert.True(Engine.RunUntil(() => Time.unscaledTime > 1.2f, 3));
        Assert.True(life == null);
        Assert.Equal(5, Engine.Labels.Count);
        // The fifth label is the fps readout, a positive whole number.
        Assert.Matches("^fps:[1-9][0-9]*$", Engine.Labels[4]);
        Vector3[] v = flag.GetComponent<MeshFilter>().mesh.vertices;
        Assert.Equal(0f, v[0].y);
        // The vertex at x = 0 follows 5·sin(1.5·time) in y, while the one at x = -5 stays at 0,
        // within a tolerance of 0.5.
        Assert.Equal(Mathf.Sin(Time.time * 1.5f) * 5, v[1].y, 0.5f);
        // With zDir false, the flutter vertex moves in y as sin(1.5·time).
        Assert.Equal(Mathf.Sin(Time.time * 1.5f), flutter.GetComponent<MeshFilter>().mesh.vertices[0].y, 0.5f);

        new GameObject("Replay").AddComponent<ReplayMB>().v = 0.5f;
        Engine.Step();
        // ReplayMB applies its v to Time.timeScale.
        Assert.Equal(0.5f, Time.timeScale);
        Engine.Keys.Add(KeyCode.Space);
        // Space clears scene objects such as Flag, but /Global survives.
        Engine.Step();
        Assert.Null(GameObject.Find("Flag"));
        Assert.NotNull(GameObject.Find("/Global"));
    }

    [Fact]
    public void ScreenshotLeavesPngBytes()
    {
        Host.Scene(false);
        BugReportScreenshotUtil.ScreenshotData = null;
        Framework.Coroutine(BugReportScreenshotUtil.ScreenshotCaptureCo());
        // The capture waits for the next frame.
        Assert.Null(BugReportScreenshotUtil.ScreenshotData);
        Engine.Step();
        // The first 8 bytes are the PNG file signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, BugReportScreenshotUtil.ScreenshotData.Take(8));
    }
}
