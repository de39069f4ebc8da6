/*
 * Runs the startup update chain as a series of callbacks. It reads localized texts and tips from a
 * compressed config, asks a root server for the update host and CDN, checks the cached raw files,
 * downloads a changed small config, big config, resource list and resources, and then starts the
 * game loader. Each step starts the next one from its completion callback. Every network or file
 * failure shows a message box whose button re-runs the failed step. ShellData is a separate string
 * key–value store saved as name|value lines in the document folder.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;
using LitJson;
using Ionic.Zlib;

namespace Shell
{
    /// <summary>
    /// Keeps all settings in a static dictionary that mirrors ShellData.txt. Load must run first,
    /// because it sets the file path that Save writes to.
    /// </summary>
    public class ShellData
    {
            private static string _file = string.Empty;
            /// <summary>
            /// Reused by every Save so the whole file text is built in one buffer.
            /// </summary>
            private static System.Text.StringBuilder _sb = new System.Text.StringBuilder();
            private static Dictionary<string, string> _dic = new Dictionary<string, string>();

            public static void Load()
            {
                    // Sets the path on every Load and starts from an empty dictionary, so entries
                    // that are no longer in the file disappear.
                    _file = FileMgr.GetDocumentPath() + "/ShellData.txt";
                    _dic = new Dictionary<string, string>();
                    if (!File.Exists(_file))
                    {
                            // With no file the store stays empty and every Get returns its
                            // default.
                            return;
                    }
                    string[] lines = FileMgr.ReadAllLines(_file);
                    for (int i = 0, l = lines.Length; i < l; i++)
                    {
                            string line = lines[i];
                            string[] parts = line.Split('|');
                            // A value containing '|' splits into more than two parts, so that line
                            // is skipped with a warning instead of loaded.
                            if (2 == parts.Length)
                            {
                                    string name = parts[0];
                                    string val = parts[1];
                                    // Add throws if a name is repeated, so each name may appear on
                                    // only one line of the file.
                                    _dic.Add(name, val);
                            }
                            else
                            {
                                    Debug.LogWarning(line + " error");
                            }
                    }
            }

            /// <summary>
            /// Rewrites the whole file from the dictionary each time it is called. It is called
            /// only from the setters.
            /// </summary>
            public static void Save()
            {
                    _sb.Length = 0;
                    foreach (KeyValuePair<string, string> item in _dic)
                    {
                            _sb.AppendLine(item.Key + "|" + item.Value);
                    }
                    FileMgr.SaveToFile(_file, _sb.ToString());
            }

            public static void SetInt(string name, int v)
            {
                    string strInt = v.ToString();
                    string orgVal;
                    // Saves only when the stored text actually changes, so writing the same number
                    // again does no file write.
                    if (_dic.TryGetValue(name, out orgVal))
                    {
                            if (orgVal != strInt)
                            {
                                    _dic[name] = strInt;
                                    Save();
                            }
                    }
                    else
                    {
                            _dic.Add(name, strInt);
                            Save();
                    }
            }

            public static int GetInt(string name, int def = 0)
            {
                    string strInt;
                    if (_dic.TryGetValue(name, out strInt))
                    {
                            int ret = 0;
                            // A stored value that fails to parse yields 0 rather than def. def is
                            // returned only when the name is absent.
                            int.TryParse(strInt, out ret);
                            return ret;
                    }
                    return def;
            }

            public static void SetStr(string name, string val)
            {
                    string orgVal;
                    if (_dic.TryGetValue(name, out orgVal))
                    {
                            if (orgVal != val)
                            {
                                    _dic[name] = val;
                                    Save();
                            }
                    }
                    else
                    {
                            _dic.Add(name, val);
                            Save();
                    }
            }

            public static string GetStr(string name, string def = "")
            {
                    string ret;
                    if (_dic.TryGetValue(name, out ret))
                    {
                            return ret;
                    }
                    return def;
            }
    }
    /// <summary>
    /// Drives the update flow and its UI. Begin creates and starts it, and every later step runs
    /// from a network, loader or message-box callback.
    /// </summary>
    public class Updater : MonoBehaviour
    {
        /// <summary>
        /// Reset by Begin and set true only when the resource comparison finds files to download.
        /// </summary>
        public static bool s_changed = false;
        /// <summary>
        /// The single pending callback for DelayCall. A newer call replaces it.
        /// </summary>
        Action _delayHandler;
        Text _tStatus;
        Text _tTip;
        Text _tProgress;
        GameObject _goProgress;
        /// <summary>
        /// Width of this mask is scaled to show progress. _maskWidth holds its full-width size,
        /// read once in Init.
        /// </summary>
        RectTransform _rtProgressMask;
        float _maskWidth;
        /// <summary>
        /// Time.time at which Update may show the next tip. Starting at 0 means the first tip
        /// appears on the first frame after tips are loaded.
        /// </summary>
        float _nextTime;
        /// <summary>
        /// These texts are fallbacks, replaced by LoadUpdaterText when the matching ids are found
        /// in the config.
        /// </summary>
        string _netError = "Net Error";
        string _fileError = "File Error";
        /// <summary>
        /// The {0} placeholder receives the download size formatted by GetKMB.
        /// </summary>
        string _noWifiWarning = "No Wifi Warning {0}";
        string _checking = "Checking";
        string _updating = "Updating";
        string _loading = "Loading";
        string _maintaining = "Maintaining";
        string _needReload = "Need Reload";
        string _retry = "Retry";
        string _ok = "Ok";
        List<string> _lstTip = new List<string>();
        /// <summary>
        /// Index of the tip on screen. Starting at -1 means no tip is excluded from the first pick.
        /// </summary>
        int _lastIdx = -1;
        enum EStatusType
        {
            Normal,
            Error,
            Tip,
        }
        /// <summary>
        /// Entry point: resets s_changed, instantiates the Resources prefab and parents it under
        /// /Global/Canvas. worldPositionStays is false, so the prefab keeps its local layout. Init
        /// then starts the chain.
        /// </summary>
        public static void Begin()
        {
            s_changed = false;
            GameObject go = Instantiate(Resources.Load("Shell/Updater")) as GameObject;
            go.name = "Updater";
            GameObject parent = GameObject.Find("/Global/Canvas");
            go.transform.SetParent(parent.transform, false);
            Updater updater = go.GetComponent<Updater>();
            updater.Init();
        }
        /// <summary>
        /// Caches the UI parts found by child name under Frame, hides the progress bar and clears
        /// the texts, then starts the chain by loading texts.
        /// </summary>
        private void Init()
        {
            GameObject go = gameObject;
            Transform tFrame = go.transform.Find("Frame");
            _tStatus = tFrame.Find("Status").GetComponent<Text>();
            _tTip = tFrame.Find("Tip").GetComponent<Text>();
            _goProgress = tFrame.Find("Progress").gameObject;
            _tProgress = _goProgress.transform.Find("Text").GetComponent<Text>();
            _rtProgressMask = _goProgress.transform.Find("Mask").GetComponent<RectTransform>();
            // Read before any progress call shrinks the mask, so it is the width for 100%.
            _maskWidth = _rtProgressMask.rect.width;

            SetStatus(string.Empty, EStatusType.Normal);
            ShowProgress(false);
            _tTip.text = _needReload;
            _tTip.text = string.Empty;
            LoadUpdaterText();
        }

        void LoadUpdaterText()
        {
            Debug.Log("LoadUpdaterText");
            // The first step of the chain. Every later step is reached only through the finally
            // block below.
            WWWLoader loader = new WWWLoader(false);
            loader.Add("Cfg/cfg2.bin");
            loader.onOneFinish = (WWW www) =>
                    {
                            try
                            {
                                    // The config is zlib-compressed and decoded with the platform
                                    // default encoding before JSON parsing, at
                                    // data.UpdaterInfo.root.text. Each element there carries an
                                    // @id and an @str.
                                    byte[] buf = Zlib.Decompress(www.bytes, 0, -1);
                                    string str = System.Text.Encoding.Default.GetString(buf);
                                    JsonData data = JsonMapper.ToObject(str);
                                    JsonData node = data["UpdaterInfo"]["root"]["text"];
                                    for (int i = 0; i < node.Count; i++)
                                    {
                                            JsonData item = node[i];
                                            string id = (string)item["@id"];
                                            string value = (string)item["@str"];
                                            switch (id)
                                            {
                                                    case "netError":
                                                    {
                                                            _netError = value;
                                                    }
                                                    break;
                                                    case "fileError":
                                                    {
                                                            _fileError = value;
                                                    }
                                                    break;
                                                    case "noWifiWarning":
                                                    {
                                                            _noWifiWarning = value;
                                                    }
                                                    break;
                                                    case "checking":
                                                    {
                                                            _checking = value;
                                                    }
                                                    break;
                                                    case "updating":
                                                    {
                                                            _updating = value;
                                                    }
                                                    break;
                                                    case "loading":
                                                    {
                                                            _loading = value;
                                                    }
                                                    break;
                                                    case "maintaining":
                                                    {
                                                            _maintaining = value;
                                                    }
                                                    break;
                                                    case "needReload":
                                                    {
                                                            _needReload = value;
                                                    }
                                                    break;
                                                    case "retry":
                                                    {
                                                            _retry = value;
                                                    }
                                                    break;
                                                    case "ok":
                                                    {
                                                            _ok = value;
                                                    }
                                                    break;
                                                    default:
                                                    {
                                                            // Any other id beginning with "tip" adds a tip, in
                                                            // file order. Unknown ids are ignored.
                                                            if (id.StartsWith("tip"))
                                                            {
                                                                    _lstTip.Add(value);
                                                            }
                                                    }
                                                    break;
                                            }
                                    }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                    // Runs whether or not parsing succeeded, so the update
                                    // continues even without localized texts.
                                    SetStatus(_checking, EStatusType.Normal);
                                    ReqRootCvm();
                            }
                    };
                    loader.Begin();
        }

        /// <summary>
        /// Asks the root address from the version data for the real update host (cvm) and CDN,
        /// passing the client type and pack id.
        /// </summary>
        void ReqRootCvm()
        {
            Debug.Log("ReqRootCvm");
            string cvm = Framework.s_version.GetStr("rootCvm", string.Empty);
            int type = Framework.s_version.GetInt("clientType", 0);
            int packId = Framework.s_version.GetInt("packId", 0);
            Http.Create(cvm, true).Param("clientType", type).Param("packId", packId).Do((bool success, string response) =>
            {
                if (success)
                {
                    Json json = new Json();
                    json.Init(response);
                    // A missing ret_code reads as -1 and is treated as failure. Error code 2 is a
                    // server refusal, and code 1 below is a transport failure. Both retry this
                    // same request.
                    int ret = json.GetInt("ret_code", -1);
                    if (ret != 0)
                    {
                        ShowNetErrorBox(2, ReqRootCvm);
                    }
                    else
                    {
                        string newCvm = json.GetStr("cvm", string.Empty);
                        string newCdn = json.GetStr("cdn", string.Empty);
                        // Both values are stored before branching, because ReqRemoteSmallConfig
                        // and LoadLocalResList read them back from s_version.
                        Framework.s_version.SetStr("cvm", newCvm);
                        Framework.s_version.SetStr("cdn", newCdn);
                        // An empty cvm skips every update step and goes straight to loading the
                        // game.
                        if (newCvm == string.Empty)
                        {
                            LoadGame();
                        }
                        else
                        {
                            CheckFile();
                        }
                    }
                }
                else
                {
                    ShowNetErrorBox(1, ReqRootCvm);
                }
            });
        }

        /// <summary>
        /// Checks that the raw cache is consistent before anything is downloaded. Any problem is
        /// reported through OnCheckFile with a name describing the first failure found, and an
        /// empty name means the cache passed.
        /// </summary>
        void CheckFile()
        {
            Debug.Log("CheckFile");
            string rawSmallConfigFile = FileMgr.GetCacheRawPath() + "/SmallConfig.txt";
            string rawBigConfigFile = FileMgr.GetCacheRawPath() + "/BigConfig.txt";
            string rawResListFile = FileMgr.GetCacheRawPath() + "/ResList.txt";
            // Without a raw SmallConfig the raw folder must be empty. Any file there counts as
            // unknown.
            if (!File.Exists(rawSmallConfigFile))
            {
                if (!Directory.Exists(FileMgr.GetCacheRawPath()))
                {
                    Directory.CreateDirectory(FileMgr.GetCacheRawPath());
                }
                string[] files = Directory.GetFiles(FileMgr.GetCacheRawPath(), "*.*", SearchOption.AllDirectories);
                if (files.Length == 0)
                {
                    OnCheckFile(string.Empty);
                }
                else
                {
                    string file = files[0];
                    // Strips the raw path and its separator. For example, a raw path of /c/raw and
                    // a file /c/raw/Cfg/a.bin give Cfg/a.bin.
                    file = file.Substring(FileMgr.GetCacheRawPath().Length + 1);
                    OnCheckFile("unknown_" + file);
                }
            }
            else
            {
                Json jsonRawSmallConfig = new Json();
                jsonRawSmallConfig.Init(File.ReadAllText(rawSmallConfigFile));

                // GetNodeByIdx below follows the Add order: 0 is SmallConfig.txt and 1 is
                // ResList.txt.
                WWWLoader loader = new WWWLoader(true);
                loader.Add("SmallConfig.txt");
                loader.Add("ResList.txt");
                loader.onAllFinish = () =>
                        {
                            Json jsonLocalSmallConfig = new Json();
                            jsonLocalSmallConfig.Init(loader.GetNodeByIdx(0).text);
                            // When the loaded SmallConfig and the raw one disagree on the
                            // BigConfig crc, a raw BigConfig must exist. When they agree, a
                            // leftover raw copy is deleted.
                            if (jsonLocalSmallConfig.GetStr("crcBigConfig", string.Empty) != jsonRawSmallConfig.GetStr("crcBigConfig", string.Empty))
                            {
                                if (!File.Exists(rawBigConfigFile))
                                {
                                    OnCheckFile("BigConfig");
                                    return;
                                }
                            }
                            else if (File.Exists(rawBigConfigFile))
                            {
                                File.Delete(rawBigConfigFile);
                            }
                            // Same rule for the resource list. After these checks a raw ResList
                            // exists only when its crc differs from the loaded one.
                            if (jsonLocalSmallConfig.GetStr("crcResList", string.Empty) != jsonRawSmallConfig.GetStr("crcResList", string.Empty))
                            {
                                if (!File.Exists(rawResListFile))
                                {
                                    OnCheckFile("ResList");
                                    return;
                                }
                            }
                            else if (File.Exists(rawResListFile))
                            {
                                File.Delete(rawResListFile);
                            }
                            if (!File.Exists(rawResListFile))
                            {
                                OnCheckFile(string.Empty);
                            }
                            else
                            {
                                // Each entry of the raw list whose crc differs from the loaded
                                // list must have its file in the raw folder. An entry missing from
                                // the loaded list has c2 empty, so it always counts as different.
                                Dictionary<string, FileItem> dicRawRes = FileMgr.ParseResList(File.ReadAllText(rawResListFile));
                                Dictionary<string, FileItem> dicLocalRes = FileMgr.ParseResList(loader.GetNodeByIdx(1).text);
                                foreach (var kvp in dicRawRes)
                                {
                                    string c1 = kvp.Value.crc;
                                    string c2 = string.Empty;
                                    FileItem item = null;
                                    dicLocalRes.TryGetValue(kvp.Key, out item);
                                    if (item != null)
                                    {
                                        c2 = item.crc;
                                    }
                                    if (c1 != c2)
                                    {
                                        if (!File.Exists(FileMgr.GetCacheRawPath() + "/" + kvp.Key))
                                        {
                                            OnCheckFile(kvp.Key);
                                            return;
                                        }
                                    }
                                }
                                OnCheckFile(string.Empty);
                            }
                        };
                        loader.Begin();
            }
        }

        /// <summary>
        /// An empty name continues the chain. Otherwise all caches are cleared, the failure is
        /// logged, and after OK the small config is fetched again.
        /// </summary>
        void OnCheckFile(string fileFail)
        {
            Debug.Log("OnCheckFile:" + fileFail);
            if (fileFail == string.Empty)
            {
                ReqRemoteSmallConfig();
            }
            else
            {
                Framework.ClearAllCache();
                Framework.SendLog("CheckFile Error." + fileFail);
                MsgBox.Create(_fileError, _ok, ReqRemoteSmallConfig);
            }
        }

        /// <summary>
        /// Downloads the remote SmallConfig into the temp folder from cvm/clientIdx. An empty crc
        /// is passed to DownloadFile for this file.
        /// </summary>
        void ReqRemoteSmallConfig()
        {
            Debug.Log("ReqRemoteSmallConfig");
            string cvm = Framework.s_version.GetStr("cvm", string.Empty);
            int clientIdx = Framework.s_version.GetInt("clientIdx", 0);
            string cvmPath = cvm + "/" + clientIdx;
            List<DownloadFile> lstDown = new List<DownloadFile>();
            DownloadFile smallConfigFile = new DownloadFile(cvmPath, "SmallConfig.txt", string.Empty, false, false);
            lstDown.Add(smallConfigFile);
            DownloadMB.Download(lstDown, () =>
            {
                if (DownloadMB.lstError.Count > 0)
                {
                    // ReDownload repeats the failed download and is handed to the error box, so
                    // the same completion callback runs again.
                    ShowNetErrorBox(3, DownloadMB.ReDownload);
                }
                else
                {
                    string response = File.ReadAllText(FileMgr.GetCacheTempPath() + "/SmallConfig.txt");
                    Debug.LogFormat("ReqRemoteSmallConfig ,response={0}", response);
                    Json jsonRemoteSmallConfig = new Json();
                    jsonRemoteSmallConfig.Init(response);
                    string crcBigConfig = jsonRemoteSmallConfig.GetStr("crcBigConfig", string.Empty);
                    string crcResList = jsonRemoteSmallConfig.GetStr("crcResList", string.Empty);
                    string maintaining = jsonRemoteSmallConfig.GetStr("maintaining", string.Empty);
                    int skipMaintain = Framework.s_version.GetInt("skipMaintain", 0);
                    // A maintenance flag blocks the update unless skipMaintain is 0 only in the
                    // check. Retry asks again, so the box repeats while maintenance lasts.
                    if (maintaining == "true" && skipMaintain == 0)
                    {
                        string maintainStr = jsonRemoteSmallConfig.GetStr("maintainStr", string.Empty);
                        if (maintainStr == string.Empty)
                        {
                            maintainStr = _maintaining;
                        }
                        MsgBox.Create(maintainStr, _retry, ReqRemoteSmallConfig);
                    }
                    else if (crcBigConfig == string.Empty || crcResList == string.Empty)
                    {
                        // A config without both crcs is rejected with error code 4 and fetched
                        // again.
                        ShowNetErrorBox(4, ReqRemoteSmallConfig);
                    }
                    else
                    {
                        if (skipMaintain == 1)
                        {
                            // Resets the skip after one pass, so a set skipMaintain bypasses
                            // maintenance for a single successful check.
                            Framework.s_version.SetInt("skipMaintain", 0);
                        }
                        LoadLocalSmallConfig(jsonRemoteSmallConfig);
                    }
                }
            }
            );
        }

        /// <summary>
        /// Compares the remote crcs with the SmallConfig read through the loader and downloads only
        /// the big config and resource list whose crcs differ.
        /// </summary>
        void LoadLocalSmallConfig(Json jsonRemoteSmallConfig)
        {
            Debug.Log("LoadLocalSmallConfig");
            WWWLoader loader = new WWWLoader(false);
            loader.Add("SmallConfig.txt");
            loader.onOneFinish = (WWW www) =>
            {
                string strSmallConfig = www.text;
                Json jsonLocalSmallConfig = new Json();
                jsonLocalSmallConfig.Init(strSmallConfig);
                string crcLocalBigConfig = jsonLocalSmallConfig.GetStr("crcBigConfig", string.Empty);
                string crcLocalResList = jsonLocalSmallConfig.GetStr("crcResList", string.Empty);
                if (crcLocalBigConfig == string.Empty || crcLocalResList == string.Empty)
                {
                    if (File.Exists(FileMgr.GetCacheRawPath() + "/SmallConfig.txt"))
                    {
                        File.Delete(FileMgr.GetCacheRawPath() + "/SmallConfig.txt");
                    }
                    // After OK the small config is fetched again, as after a file error.
                    MsgBox.Create("read SmallConfig.txt error!", "ok", ReqRemoteSmallConfig);
                }
                else
                {
                    string crcRemoteBigConfig = jsonRemoteSmallConfig.GetStr("crcBigConfig", string.Empty);
                    string crcRemoteResList = jsonRemoteSmallConfig.GetStr("crcResList", string.Empty);

                    string cvm = Framework.s_version.GetStr("cvm", string.Empty);
                    int clientIdx = Framework.s_version.GetInt("clientIdx", 0);
                    string cvmPath = cvm + "/" + clientIdx;
                    List<DownloadFile> lstDown = new List<DownloadFile>();
                    if (crcRemoteBigConfig != crcLocalBigConfig)
                    {
                        DownloadFile bigConfigFile = new DownloadFile(cvmPath, "BigConfig.txt", crcRemoteBigConfig, false, false);
                        lstDown.Add(bigConfigFile);
                    }
                    if (crcRemoteResList != crcLocalResList)
                    {
                        DownloadFile resListFile = new DownloadFile(cvmPath, "ResList.txt", crcRemoteResList, false, false);
                        lstDown.Add(resListFile);
                    }
                    // When both crcs match nothing is downloaded, and the raw SmallConfig is left
                    // as it is.
                    if (lstDown.Count == 0)
                    {
                        LoadGame();
                    }
                    else
                    {
                        DownloadMB.Download(lstDown, () =>
                        {
                            if (DownloadMB.lstError.Count > 0)
                            {
                                ShowNetErrorBox(5, DownloadMB.ReDownload);
                            }
                            else
                            {
                                if (crcRemoteBigConfig != crcLocalBigConfig)
                                {
                                    // BigConfig goes straight from temp to the raw folder.
                                    MoveFileFromTempToCache("BigConfig.txt");
                                }
                                // The raw SmallConfig is written only after its files are in
                                // place. Without a ResList change that happens here. Otherwise it
                                // happens in OnUpdateResOk after the resources have downloaded.
                                if (crcRemoteResList == crcLocalResList)
                                {
                                    FileMgr.SaveToFile(FileMgr.GetCacheRawPath() + "/SmallConfig.txt", jsonRemoteSmallConfig.Dump());
                                    LoadGame();
                                }
                                else
                                {
                                    // The new ResList waits in the cache path rather than the raw
                                    // folder until OnUpdateResOk moves it there. LoadLocalResList
                                    // reads it from this path.
                                    string fileResList = FileMgr.GetCachePath() + "/ResList.txt";
                                    if (File.Exists(fileResList))
                                    {
                                        File.Delete(fileResList);
                                    }
                                    File.Move(FileMgr.GetCacheTempPath() + "/ResList.txt", fileResList);
                                    LoadLocalResList(jsonRemoteSmallConfig);
                                }
                            }
                        });
                    }
                }
            };
            loader.Begin();
        }

        /// <summary>
        /// Compares the list read through the loader with the newly downloaded one at the cache
        /// path. New or changed entries of the downloaded list are downloaded from the CDN. Entries
        /// present only in the loaded list are collected for deletion.
        /// </summary>
        void LoadLocalResList(Json jsonRemoteSmallConfig)
        {
            Debug.Log("LoadLocalResList");
            WWWLoader loader = new WWWLoader(false);
            loader.Add("ResList.txt");
            loader.onOneFinish = (WWW www) =>
            {
                Dictionary<string, FileItem> dicFileLocal = FileMgr.ParseResList(www.text);
                Dictionary<string, FileItem> dicFileRemote = FileMgr.ParseResList(File.ReadAllText(FileMgr.GetCachePath() + "/ResList.txt"));
                const string cfg0 = "Cfg/cfg0.bin";
                string cfg0CrcLocal = string.Empty, cfg0CrcRemote = string.Empty;
                FileItem item;
                dicFileLocal.TryGetValue(cfg0, out item);
                if (item != null) cfg0CrcLocal = item.crc;
                dicFileRemote.TryGetValue(cfg0, out item);
                if (item != null) cfg0CrcRemote = item.crc;
                // True when Cfg/cfg0.bin differs between the two lists, including when it is
                // present in only one of them. This later decides whether the app must quit and
                // restart.
                bool cfg0Changed = (cfg0CrcLocal != cfg0CrcRemote);

                List<FileItem> lstDiff = new List<FileItem>();
                List<FileItem> lstDel = new List<FileItem>();
                foreach (var kvp in dicFileRemote)
                {
                    FileItem file = kvp.Value;
                    if (dicFileLocal.ContainsKey(kvp.Key))
                    {
                        FileItem fileLocal = dicFileLocal[kvp.Key];
                        if (fileLocal.crc != file.crc)
                        {
                            lstDiff.Add(file);
                        }
                    }
                    else
                    {
                        lstDiff.Add(file);
                    }
                }
                foreach (var kvp in dicFileLocal)
                {
                    if (!dicFileRemote.ContainsKey(kvp.Key))
                    {
                        lstDel.Add(kvp.Value);
                    }
                }
                Debug.LogFormat("diff:{0},del:{1}", lstDiff.Count, lstDel.Count);
                s_changed = (lstDiff.Count > 0);
                if (lstDiff.Count > 0)
                {
                    SetStatus(_updating, EStatusType.Normal);
                    // Resources come from cdn/clientIdx, unlike the configs, which come from
                    // cvm/clientIdx.
                    string cdn = Framework.s_version.GetStr("cdn", string.Empty) + "/" + Framework.s_version.GetInt("clientIdx", 0);
                    List<DownloadFile> lstDown = new List<DownloadFile>();
                    long totalSize = 0;
                    for (int i = 0, l = lstDiff.Count; i < l; i++)
                    {
                        FileItem file = lstDiff[i];
                        DownloadFile itemDown = new DownloadFile(cdn, file.shortFile, file.crc, true, true);
                        lstDown.Add(itemDown);
                        // The total used for the progress bar and the mobile-data warning is the
                        // sum of the sizes listed in the downloaded list.
                        totalSize += file.size;
                    }
                    // Wrapped in an action so the download can either start at once or start only
                    // after the warning box is confirmed.
                    Action runner = () =>
                    {
                        DownloadMB.Download(lstDown, () =>
                        {
                            if (DownloadMB.lstError.Count > 0)
                            {
                                // Only the first failed file is shown, as name, crc and error in
                                // place of a numeric code.
                                DownloadFile errItem = DownloadMB.lstError[0];
                                string desc = errItem.shortFile + "," + errItem.crc + "," + errItem.error;
                                ShowNetErrorBox(desc, DownloadMB.ReDownload);
                            }
                            else
                            {
                                OnUpdateResOk(cfg0Changed, jsonRemoteSmallConfig, lstDel);
                            }
                        }, (curSize, deltaSize) =>
                        {
                            SetDownProgress(curSize, totalSize, deltaSize);
                        });
                    };
                    // On mobile data the user must confirm the size first. For example, 5,242,880
                    // bytes is shown as 5MB.
                    if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                    {
                        string info = string.Format(_noWifiWarning, GetKMB(totalSize));
                        MsgBox.Create(info, _ok, runner);
                    }
                    else
                    {
                        runner();
                    }
                }
                else
                {
                    OnUpdateResOk(cfg0Changed, jsonRemoteSmallConfig, lstDel);
                }
            };
            loader.Begin();
        }

        /// <summary>
        /// Finishes the resource update. It deletes the collected raw files, promotes the new
        /// ResList to the raw folder and records the remote SmallConfig there.
        /// </summary>
        void OnUpdateResOk(bool cfg0Changed, Json jsonRemoteSmallConfig, List<FileItem> lstDel)
        {
            Debug.Log("OnUpdateResOk");
            for (int i = 0, l = lstDel.Count; i < l; i++)
            {
                FileItem file = lstDel[i];
                if (File.Exists(FileMgr.GetCacheRawPath() + "/" + file.shortFile))
                {
                    File.Delete(FileMgr.GetCacheRawPath() + "/" + file.shortFile);
                }
            }
            MoveFile(FileMgr.GetCachePath() + "/ResList.txt", FileMgr.GetCacheRawPath() + "/ResList.txt");
            FileMgr.SaveToFile(FileMgr.GetCacheRawPath() + "/SmallConfig.txt", jsonRemoteSmallConfig.Dump());
            // If dllLoaded is 1 and cfg0 changed, the app quits after OK instead of loading.
            if (1 == Framework.s_version.GetInt("dllLoaded", 0) && cfg0Changed)
            {
                MsgBox.Create(_needReload, _ok, () =>
                        {
                            Application.Quit();
                        });
            }
            else
            {
                LoadGame();
            }
        }

        /// <summary>
        /// Hides the download bar and hands control to Loader. The bar reappears through
        /// SetLoadProgress once Loader reports a positive total.
        /// </summary>
        void LoadGame()
        {
            SetStatus(_loading, EStatusType.Normal);
            ShowProgress(false);
            Loader.Begin((int cur, int total) =>
            {
                SetLoadProgress(cur, total);
            });
        }

        /// <summary>
        /// Does nothing when the source is missing. An existing destination is deleted first
        /// because File.Move throws when the target exists.
        /// </summary>
        void MoveFile(string src, string dest)
        {
            if (!File.Exists(src))
            {
                return;
            }
            if (File.Exists(dest))
            {
                File.Delete(dest);
            }
            File.Move(src, dest);
        }

        void MoveFileFromTempToCache(string file)
        {
            string src = FileMgr.GetCacheTempPath() + "/" + file;
            string dest = FileMgr.GetCacheRawPath() + "/" + file;
            MoveFile(src, dest);
        }

        /// <summary>
        /// errorCode is an object so either a numeric step code or a file description can be
        /// passed. For example, clientType 2, packId 7 and code 3 give "Net Error(2,7,3)".
        /// </summary>
        void ShowNetErrorBox(object errorCode, Action action)
        {
            int type = Framework.s_version.GetInt("clientType", 0);
            int packId = Framework.s_version.GetInt("packId", 0);
            string info = _netError + string.Format("({0},{1},{2})", type, packId, errorCode);
            MsgBox.Create(info, _retry, action);
        }

        void SetStatus(string str, EStatusType t)
        {
            if (t == EStatusType.Error)
            {
                _tStatus.color = Color.red;
            }
            else if (t == EStatusType.Normal)
            {
                _tStatus.color = Color.white;
            }
            else if (t == EStatusType.Tip)
            {
                _tStatus.color = Color.yellow;
            }
            _tStatus.text = str;
        }

        void ShowProgress(bool show)
        {
            _goProgress.SetActive(show);
        }

        /// <summary>
        /// Does nothing until the total is positive. For example, cur 524,288 of total 2,097,152
        /// sets the mask to 25% width. The rate shown is twice delta.
        /// </summary>
        void SetDownProgress(long cur, long total, long delta)
        {
            if (total <= 0)
            {
                return;
            }
            ShowProgress(true);
            float per = 1f * cur / total;
            per = Mathf.Clamp01(per);
            // 防止最低进度看不见
            if (per == 0) per = 0.01f;
            _rtProgressMask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _maskWidth * per);
            _tProgress.text = string.Format("{0}/{1}({2}/s)", GetKMB(cur), GetKMB(total), GetKMB(delta * 2));
        }

        /// <summary>
        /// Shows the percentage truncated to one decimal. For example, cur 1 of total 3 gives
        /// 0.3333, then (int)333.3 = 333, then 33.3%.
        /// </summary>
        void SetLoadProgress(int cur, int total)
        {
            if (total <= 0)
            {
                return;
            }
            ShowProgress(true);
            float per = 1f * cur / total;
            per = Mathf.Clamp01(per);
            // A tiny minimum keeps the bar visible at zero, like the download bar but with a
            // smaller floor.
            if (per == 0) per = 0.001f;
            _rtProgressMask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _maskWidth * per);
            string str = "" + (int)(per * 1000f) / 10f + "%";
            _tProgress.text = str;
        }

        /// <summary>
        /// Uses binary units and truncates to two decimals. Thresholds are strict: 1024 stays
        /// "1024B", 1536 gives 1.5KB, and 1,600,000 gives 1.52MB.
        /// </summary>
        string GetKMB(long size)
        {
            float dMB = Mathf.Pow(2, 20);
            float dKB = Mathf.Pow(2, 10);
            string str = string.Empty;
            if (size > dMB)
            {
                str = ((int)(size / dMB * 100f)) / 100f + "MB";
            }
            else if (size > dKB)
            {
                str = ((int)(size / dKB * 100f)) / 100f + "KB";
            }
            else
            {
                str = size + "B";
            }
            return str;
        }

        /// <summary>
        /// Shows a random tip every 2 seconds. The loop re-rolls so the same tip is not shown twice
        /// in a row, unless there is only one tip.
        /// </summary>
        void Update()
        {
            if (_lstTip.Count > 0 && Time.time >= _nextTime)
            {
                int index = UnityEngine.Random.Range(0, _lstTip.Count);
                while (index == _lastIdx && _lstTip.Count > 1)
                {
                    index = UnityEngine.Random.Range(0, _lstTip.Count);
                }
                _lastIdx = index;
                string strTip = _lstTip[index];
                if (_tTip != null)
                {
                    _tTip.text = strTip;
                }
                _nextTime = Time.time + 2f;
            }
        }

        /// <summary>
        /// Runs and clears the pending handler. A second Invoke that finds it already cleared does
        /// nothing.
        /// </summary>
        void Delay()
        {
            if (_delayHandler != null)
            {
                _delayHandler();
                _delayHandler = null;
            }
        }

        /// <summary>
        /// Only one handler is held. A later call replaces a pending one, and whichever Invoke
        /// fires first runs the current handler.
        /// </summary>
        void DelayCall(float s, Action handler)
        {
            _delayHandler = handler;
            Invoke("Delay", s);
        }
    }
}
