// The host's part: builds the start scene (/Global with ThreadMB and Framework, /Global/Canvas)
// over an apk folder and a save folder, then runs frames until the application quits.
using System.IO;
using Shell;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Engine.Reset(Path.GetFullPath(args[0]), Path.GetFullPath(args[1]));
        GameObject global = new GameObject("Global");
        global.AddComponent<ThreadMB>();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.transform.SetParent(global.transform, false);
        global.AddComponent<Framework>();
        Engine.Run();
    }
}
