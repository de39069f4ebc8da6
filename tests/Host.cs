using System;
using System.IO;
using Shell;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds the start scene as the host does, over new temp folders.</summary>
static class Host
{
    public static string Dir;

    public static void Reset()
    {
        Dir = Path.Combine(Path.GetTempPath(), "shell-test-" + Guid.NewGuid().ToString("N"));
        Engine.Reset(Dir + "/apk", Dir + "/save");
    }

    /// <summary>/Global with ThreadMB and Framework, /Global/Canvas with a Canvas; started=false keeps Framework from starting the update.</summary>
    public static GameObject Scene(bool started)
    {
        Reset();
        return Build(started);
    }

    public static GameObject Build(bool started)
    {
        GameObject global = new GameObject("Global");
        global.AddComponent<ThreadMB>();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.transform.SetParent(global.transform, false);
        Framework fw = global.AddComponent<Framework>();
        fw.enabled = started;
        return global;
    }

    /// <summary>The text of the message box of that name under /Global/Canvas, null when none is open.</summary>
    public static string BoxText(string name)
    {
        GameObject box = GameObject.Find("/Global/Canvas/" + name);
        return box == null ? null : box.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text;
    }

    /// <summary>Clicks the button of the message box of that name.</summary>
    public static void Click(string name)
    {
        GameObject.Find("/Global/Canvas/" + name).transform.Find("Button").GetComponent<MsgOnPointerClick>().OnPointerClick(null);
    }
}
