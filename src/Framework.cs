/*
 * Root MonoBehaviour that boots the shell and then serves as a static hub. Awake wires up logging,
 * initializes the file, hot-logic and SDK layers, reads version and saved settings, and applies
 * frame and resolution settings. Start tells the native side that Unity is ready, and NativeOk
 * hands off to Updater after two frames. Afterwards the static members route native messages to
 * the SDK and hot logic, run coroutines on the single instance, load assets from the bundles in
 * s_dicAB, and send log and analytics requests. Every static helper that starts a coroutine needs
 * Awake to have set s_framework first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Shell
{
    public class Framework : MonoBehaviour
    {
        public static AssetBundleManifest s_manifest;
        public static Json s_version;
        public static Framework s_framework;
        public static JsonData s_xmls;
        public static Hot s_hot;
        public static Sdk s_sdk;
        /// <summary>
        /// Loaded asset bundles keyed by short names such as "sd", "audio" and "img/&lt;dir&gt;";
        /// the helpers below only read from it.
        /// </summary>
        public static Dictionary<string, AssetBundle> s_dicAB;
        //资源
        private static bool _isunloading = false;
        private static bool _SRInited = false;
        void Awake()
        {
            s_framework = this;
            DontDestroyOnLoad(gameObject);
            // Hooked first so that errors raised during the rest of Awake already reach
            // LogCallback.
            Application.logMessageReceived += LogCallback;
            DownloadMB.Init();
            // FileMgr paths must exist before Hot and Sdk are created and before anything is
            // downloaded.
            FileMgr.Init();
            s_hot = Hot.Create();
            s_sdk = Sdk.Create();

            // s_version must be set before SendAnalyze below, which reads clientType, clientIdx
            // and packId from it.
            s_version = s_sdk.GetVersionInfo();

            ShellData.Load();
            // A saved client index overrides the SDK value only when it is 0 or 1. The default -1,
            // used when nothing is saved, and any other number leave the SDK value unchanged.
            var clientIdx = ShellData.GetInt("clientIdx", -1);
            if (clientIdx == 0 || clientIdx == 1)
            {
                s_version.SetInt("clientIdx", clientIdx);
            }
            InitSRDebug();
            SendAnalyze("ClientStart", "1", true);
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;
            Application.backgroundLoadingPriority = ThreadPriority.High;
            AdjustResolution();
        }

        /// <summary>
        /// A saved "resolution" value is the target width in pixels, and 0 keeps the native
        /// resolution. The screen is only ever shrunk, never enlarged. The height keeps the aspect
        /// ratio and is bumped to an even number. For a 1080x1921 screen and width 720, 1921 / 1080
        /// * 720 rounds to 1281, which becomes 1282.
        /// </summary>
        void AdjustResolution()
        {
            var idx = ShellData.GetInt("resolution", 0);
            
            if (idx == 0)
                return;

            int wid = idx;
            if (Screen.width > wid)
            {
                int hei = Mathf.RoundToInt(1f * Screen.height / Screen.width * wid);
                if (hei % 2 != 0)
                    hei++;

                Screen.SetResolution(wid, hei, true);
            }
        }

        void Start()
        {
            Json j = new Json();
            // The native side receives this as a JSON string with cmd "unityOK".
            j.SetStr("cmd", "unityOK");
            s_sdk.Logic2Native(j.Dump());
        }

        /// <summary>
        /// 原生初始化完成
        /// </summary>
        public void NativeOk()
        {
            Coroutine(WaitAndStart());
        }

        IEnumerator WaitAndStart()
        {
            //必须等一帧
            yield return null;
            yield return null;

            OnSdkOk();
        }

        void OnDisable()
        {
        }

        /// <summary>
        /// 启动协程
        /// </summary>
        public static void Coroutine(IEnumerator ie)
        {
            // All coroutines run on the single persistent Framework object. They survive scene
            // loads but stop if that object is disabled or destroyed.
            s_framework.StartCoroutine(ie);
        }
        /// <summary>
        /// 从ab加载shader, file名字为小写，只限读取dependences/shader
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static Shader FindShader(string file)
        {
            // The shader bundle is stored under the key "sd". The asset path is lowercased, so
            // "UI/Glow" becomes "assets/shader/ui/glow.shader".
            AssetBundle ab;
            s_dicAB.TryGetValue("sd", out ab);
            file = file.ToLower();
            file = string.Format("assets/shader/{0}.shader", file);
            return ab.LoadAsset(file) as Shader;
        }

        /// <summary>
        /// 从ab加载图片 name以/分割 大小写不敏感
        /// </summary>
        /// <returns></returns>
        public static Texture2D GetImgFromAB(string name)
        {
            // The name is lowercased and then split at its first "/". For example, "UI/Icon" uses
            // bundle "img/ui" and asset "assets/img/ui/icon.png". A name with no "/" makes
            // Substring throw, since IndexOf returns -1.
            string n = name.ToLower();
            int index = n.IndexOf("/");
            string dir = n.Substring(0, index);
            string path = n.Substring(index + 1);
            AssetBundle ab;
            s_dicAB.TryGetValue("img/" + dir, out ab);
            if (ab == null)
            {
                Debug.LogError(name + " img dir not found");
                return null;
            }
            //ab加载文件必须大小写匹配
            string file = string.Format("assets/img/{0}/{1}.png", dir, path);

            UnityEngine.Object o = ab.LoadAsset(file);
            if (o == null)
            {
                Debug.LogError(name + " img name not found");
                return null;
            }
            Texture2D t = o as Texture2D;
            if (t == null)
            {
                Debug.LogError(name + " not a png");
                return null;
            }
            return t;
        }

        public static UnityEngine.Object GetAudioFromAB(string name)
        {
            string n = name.ToLower();
            // The indexer throws KeyNotFoundException if no "audio" bundle has been registered.
            AssetBundle ab = s_dicAB["audio"];
            //ab加载文件必须大小写匹配
            string file = string.Format("assets/resources/prefabs/audio/{0}.prefab", n);

            UnityEngine.Object o = ab.LoadAsset(file);
            if (o == null)
            {
                Debug.LogError(name + " audio name not found");
                return null;
            }
           
            return o;
        }

        public static void OnLogicStart()
        {
            // GameObject.Find only returns active objects, so an inactive "Updater" is left in
            // place.
            var go = GameObject.Find("Updater");
            if (go != null)
                Destroy(go);
        }

        /// <summary>
        /// sdk初始化完成 开始其他工作
        /// </summary>
        static void OnSdkOk()
        {
            Updater.Begin();
        }

        /// <summary>
        /// 有原生cmd
        /// </summary>
        public static bool HasNativeCmd(string cmd)
        {
            return s_sdk.HasCmd(cmd);
        }

        public static string Logic2Native(string str)
        {
            return s_sdk.Logic2Native(str);
        }

        /// <summary>
        /// Handlers are tried in order: the SDK first, then the hot logic, which declines
        /// everything until it has started. Only a message that both decline is checked for the
        /// "quit" command.
        /// </summary>
        public void Native2Logic(string str)
        {
            Json j = new Json();
            j.Init(str);
            if (s_sdk.Native2Logic(j))
                return;

            if (s_hot.Native2Logic(j))
                return;

            string cmd = j.GetStr("cmd");

            if (cmd == "quit")
            {
                Application.Quit();
            }
            
        }

        public static UnityEngine.Transform[] GetChildren(Transform parent)
        {
            List<Transform> lst = new List<Transform>();
            foreach (Transform t in parent)
            {
                lst.Add(t);
            }
            return lst.ToArray();
        }

        public static void DestroyChildren(Transform parent)
        {
            if (parent == null)
                return;

            if (parent.childCount == 0)
                return;
            // Children are collected before any Destroy call. Destroy only takes effect at the end
            // of the frame, so childCount stays unchanged for the rest of this frame.
            List<GameObject> lst = new List<GameObject>();
            foreach (Transform t in parent)
            {
                lst.Add(t.gameObject);
            }
            for (int i = 0, iMax = lst.Count; i < iMax; i++)
            {
                var go = lst[i];
                GameObject.Destroy(go);
            }

        }

        public static string SetRichText(Text t, string str)
        {
            return RichNode.SetText(t, str);
        }

        public static void LoadScene(string name, Action cbk)
        {
            Coroutine(DoLoadScene(name, cbk));
        }

        public static void UnloadUnusedAssets()
        {
            // The flag allows only one Resources.UnloadUnusedAssets to run at a time. Calls made
            // while one is running are dropped, not queued.
            if (_isunloading)
                return;
            Coroutine(DoUnloadUnusedAssets());
        }

        private static IEnumerator DoUnloadUnusedAssets()
        {
            _isunloading = true;
            AsyncOperation op = Resources.UnloadUnusedAssets();
            yield return op;
            _isunloading = false;
        }

        private static IEnumerator DoLoadScene(string name, Action cbk)
        {
            AsyncOperation op = SceneManager.LoadSceneAsync(name);
            yield return op;
            // The callback runs only after the asynchronous scene load has completed.
            cbk();
        }

        /// <summary>
        /// Clearing logicStarted turns the hot logic's Tick, touch and message forwarding into
        /// no-ops until Start runs again. The update flow is then restarted from the beginning.
        /// </summary>
        public static void Restart()
        {
            s_hot.logicStarted = false;
            Updater.Begin();
        }


        /// <summary>
        /// 返回某个xml的root
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static JsonNodeRead GetXmlRoot(string name)
        {
            // Returns null and logs when the name is missing. s_xmls must have been assigned
            // before this, since it starts null.
            if (!s_xmls.Contains(name))
            {
                Debug.LogError(name + " xml not found");
                return null;
            }
            return new JsonNodeRead(s_xmls[name]);
        }

        /// <summary>
        /// Files are deleted recursively, but the LDRaw folder tree itself is kept. Afterwards
        /// GetFullPath falls back to streaming assets.
        /// </summary>
        public static void ClearAllCache()
        {
            if (!Directory.Exists(FileMgr.GetCacheRawPath()))
            {
                return;
            }
            string[] files = Directory.GetFiles(FileMgr.GetCacheRawPath(), "*.*", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                File.Delete(file);
            }
        }

        static string s_log = "https://bilog.example"; 
        /// <summary>
        /// Posts a client log entry only when the saved "sendLog" setting is 1, which is also the
        /// default. The hashcode field is the hex string of msg.GetHashCode(). The sign is the MD5
        /// of clientType, clientIdx, packId, msg and hashcode concatenated in that order with no
        /// separators. No callback is given, so the result is ignored.
        /// </summary>
        public static void SendLog(string msg)
        {
            int c = ShellData.GetInt("sendLog", 1);
            if (c != 1)
                return;
            string url = s_log + "/client-log/new";
            int clientType = s_version.GetInt("clientType");
            int clientIdx = s_version.GetInt("clientIdx");
            int packId = s_version.GetInt("packId");
            string hashcode = msg.GetHashCode().ToString("x2");
            string sign = Md5.Sum("" + clientType + clientIdx + packId + msg + hashcode);
            Http.Create(url, false)
                .Param("clienttype", clientType)
                .Param("clientidx", clientIdx)
                .Param("packid", packId)
                .Param("hashcode", hashcode)
                .Param("msg", msg)
                .Param("sign", sign)
                .Do(null);
        }
        
        //udid, clienttype, clientidx, packid, key, msg
        public static void SendAnalyze(string key, string msg, bool once)
        {
            // Gated by the saved "sendAnalyze" setting, which defaults to 1, in the same way as
            // SendLog.
            int c = ShellData.GetInt("sendAnalyze", 1);
            if (c != 1)
                return;

            // With once set, the event key itself is used as a saved flag. It is written as 1 only
            // after a successful response, so a failed send is retried on the next call, and two
            // calls made before the first reply both send.
            if (once && ShellData.GetInt(key, 0) != 0)
                return;

            string url = s_log + "/client-analyze/new";
            string udid = GetDeviceID();
            int clientType = s_version.GetInt("clientType");
            int clientIdx = s_version.GetInt("clientIdx");
            int packId = s_version.GetInt("packId");
            // The signature covers udid, clientType, clientIdx, packId, key and msg concatenated
            // in that order, with no separators.
            string sign = Md5.Sum("" + udid + clientType + clientIdx + packId + key + msg);
            Http.Create(url, false)
                .Param("uuid", udid)
                .Param("clienttype", clientType)
                .Param("clientidx", clientIdx)
                .Param("packid", packId)
                .Param("key", key)
                .Param("msg", msg)
                .Param("sign", sign)
                .Do((bool success, string result) => {
                    if (success && once)
                        ShellData.SetInt(key, 1);
                    
                });
        }

        public static string GetDeviceID()
        {
            // A stored non-empty ID is reused, so the value stays stable across launches once
            // saved.
            string udid = ShellData.GetStr("UDID");
            if (udid != string.Empty)
            {
                return udid;
            }
            udid = SystemInfo.deviceUniqueIdentifier;
            if (string.IsNullOrEmpty(udid))
            {
                // With no device identifier available, a random number from 10000 up to
                // Int32.MaxValue minus one is used. It is saved below, so later calls return the
                // same value.
                udid = "" + UnityEngine.Random.Range(10000, Int32.MaxValue);
            }
            ShellData.SetStr("UDID", udid);
            return udid;
        }

        void Update()
        {
            // Every touch that began this frame triggers one OnTouchBegin call, and these run
            // before the per-frame Tick of the hot logic.
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (Input.GetTouch(i).phase == TouchPhase.Began)
                    {
                        s_hot.OnTouchBegin();
                    }
                }
            }
            s_hot.Tick();
        }

        public static void InitSRDebug()
        {
            if (!_SRInited)
            {
                SRDebug.Init();
                _SRInited = true;
            }
        }

        /// <summary>
        /// Only errors and exceptions are handled, and each one opens a MsgBox. When Unity supplies
        /// no stack trace, the current managed stack is used instead, filtered to frames in the
        /// Game and Shell namespaces.
        /// </summary>
        void LogCallback(string condition, string stackTrace, LogType type)
        {

            switch (type)
            {
                case LogType.Exception:
                case LogType.Error:
                    if (string.IsNullOrEmpty(stackTrace))
                    {
                        StringBuilder sb = new StringBuilder();
                        if (!String.IsNullOrEmpty(System.Environment.StackTrace))
                        {
                            using (StringReader sr = new StringReader(System.Environment.StackTrace))
                            {
                                while (sr.Peek() >= 0)
                                {
                                    string line = sr.ReadLine();

                                    if (line.Contains("at Game.") || line.Contains("at Shell."))
                                    {
                                        sb.AppendLine(line);
                                    }
                                }
                                stackTrace = sb.ToString();
                            }
                        }
                        else
                        {
                            stackTrace = string.Empty;
                        }
                    }
                    MsgBox.ShowError(condition, stackTrace);
                    break;
                default:
                    break;
            }
        }
    }

}
