// Stand-in for the engine: log, application, time, screen, device, input and immediate GUI,
// each doing its plain work on this machine.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum ThreadPriority
    {
        Low,
        BelowNormal,
        Normal,
        High,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public enum KeyCode
    {
        None,
        Space,
        Escape,
        Return,
    }

    public enum TextureFormat
    {
        RGB24,
        RGBA32,
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    /// <summary>One line on stdout a message; on the main thread it also raises logMessageReceived.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception e)
        {
            Write(LogType.Exception, e.GetType().Name + ": " + e.Message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args));
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            if (Thread.CurrentThread.ManagedThreadId != Engine.s_mainThread)
                return;
            Application.LogCallback cbk = Application.s_log;
            if (cbk != null)
            {
                try
                {
                    // The stack trace given to listeners is always empty here, while Unity passes
                    // the trace for errors and exceptions.
                    cbk(text, string.Empty, type);
                }
                catch (Exception e)
                {
                    Console.WriteLine("log callback: " + e.Message);
                }
            }
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback s_log;
        public static string dataPath { get; private set; }
        public static string streamingAssetsPath { get; private set; }
        public static string persistentDataPath { get; private set; }
        public static int targetFrameRate { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static event Action quitting;

        public static event LogCallback logMessageReceived
        {
            add { s_log += value; }
            remove { s_log -= value; }
        }

        public static NetworkReachability internetReachability
        {
            get { return Engine.Reachability; }
        }

        internal static void Reset(string data, string persistent)
        {
            dataPath = data;
            streamingAssetsPath = data + "/assets";
            persistentDataPath = persistent;
            s_log = null;
            quitting = null;
        }

        /// <summary>Sends OnApplicationQuit and ends Engine.Run.</summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            foreach (GameObject root in Engine.s_roots.ToArray())
                Engine.Walk(root, go => go.SendMessage("OnApplicationQuit"));
            if (quitting != null)
                quitting();
            Engine.s_quit = true;
        }
    }

    public static class Time
    {
        static double s_last;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; }

        public static float realtimeSinceStartup
        {
            get { return (float)Engine.s_clock.Elapsed.TotalSeconds; }
        }

        internal static void Reset()
        {
            s_last = 0;
            time = unscaledTime = deltaTime = 0;
            frameCount = 0;
            timeScale = 1;
        }

        internal static void Advance()
        {
            double now = Engine.s_clock.Elapsed.TotalSeconds;
            float delta = (float)(now - s_last);
            s_last = now;
            unscaledTime = (float)now;
            deltaTime = delta * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            // The fullscreen flag is ignored and the new size shows at once, where Unity applies a
            // resolution change in a later frame.
            width = w;
            height = h;
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable per machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))); }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }
    }

    /// <summary>Reads the input state that the host sets in Engine.</summary>
    public static class Input
    {
        public static int touchCount
        {
            get { return Engine.Touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return Engine.Touches[index];
        }

        public static float GetAxis(string axisName)
        {
            float v;
            // An axis name that was never set gives 0 here, unlike Unity, which throws an
            // ArgumentException for an axis that is not set up.
            Engine.Axes.TryGetValue(axisName, out v);
            return v;
        }

        public static bool GetKey(KeyCode key)
        {
            return Engine.Keys.Contains(key);
        }
    }

    /// <summary>Labels are recorded in Engine.Labels.</summary>
    public static class GUI
    {
        public static Color color { get; set; }

        public static void Label(Rect position, string text)
        {
            Engine.Labels.Add(text);
        }
    }

    /// <summary>Calls a static method of the .NET class of that full name in the loaded assemblies.</summary>
    public class AndroidJavaObject
    {
        Type _type;

        public AndroidJavaObject(string className, params object[] args)
        {
            // The constructor arguments are ignored and no instance is made; if no assembly has
            // the name, _type stays null and CallStatic throws a NullReferenceException.
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                _type = a.GetType(className);
                if (_type != null)
                    break;
            }
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)_type.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }
    }
}
