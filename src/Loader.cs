/*
 * Drives startup loading in a fixed sequence. It first fetches ResList.txt into FileMgr. It then
 * starts three independent parts: the hot-loaded code, the compressed config files, and the asset
 * bundles. Each part reports completion once through OnOneGameInitFinish, which counts down from
 * three. When the count reaches zero, it sets the dllLoaded flag and starts Framework.s_hot two
 * frames later. All progress state is static, and bundle loading reports progress through the
 * callback passed to Begin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Ionic.Zlib;
using System.Text;

namespace Shell
{
	public class Loader
	{
        /// <summary>
        /// Guards Framework.s_xmls, which decode jobs write to from worker threads.
        /// </summary>
        static object s_lock=new object();		
		/// <summary>
		/// Counts the startup parts still running. It is set to 3 in InitRes.
		/// </summary>
		static int _initGameCount = 0;

		static int _totalLeftCount = 0;
		static int _totalCount = 0;
		static Action<int, int> _cbkLoad;
		static TimeRuler _tr;

        
		/// <summary>
		/// cbkLoad receives (loaded, total) bundle counts during asset bundle loading.
		/// </summary>
		public static void Begin(Action<int,int> cbkLoad)
		{			
            _cbkLoad = cbkLoad;
            OnUpdateOk();
		}

		static void Test()
		{
			Json js = new Json();
			js.Init ("{\"i\":1,\"x\":2}");
			Debug.Log(js.Dump ());
			Debug.Log (js.GetStr ("xx", "aaaaa"));
			Debug.Log (-1);
			Debug.Log (0);
			Debug.Log (1);
			Color clr;
			ColorUtility.TryParseHtmlString ("#FF0000", out clr);
			Debug.Log (clr.ToString ());
		}

		static void OnUpdateOk()
		{
			InitResList ();
		}

        /// <summary>
        /// A call made after the count already reached zero is logged and ignored, so the final
        /// step cannot run twice.
        /// </summary>
        static void OnOneGameInitFinish()
        {            
            if (_initGameCount <= 0)
            {
                Debug.LogError("_initGameCount <= 0 ");
                return;
            }
            _initGameCount--;
            
            if (_initGameCount <= 0)
            {
                Framework.s_version.SetInt("dllLoaded",1);

                Framework.Coroutine(WaitAndStart());
            }
        }

        static IEnumerator WaitAndStart()
        {
            yield return null;
            yield return null;
            Framework.s_hot.Start();
        }

        static void InitResList()
        {
			WWWLoader loader = new WWWLoader (false);
			loader.Add("ResList.txt");
            loader.onOneFinish = (www) =>
            {
                Dictionary<string, FileItem> resList = FileMgr.ParseResList(www.text);                                
                FileMgr.SetResList(resList);
            };
            loader.onAllFinish = InitRes;
            loader.Begin();
        }

        /// <summary>
        /// The counter must be set before the three calls, because InitXml and InitMainAB can
        /// finish synchronously when cached data is reused.
        /// </summary>
        static void InitRes()
        {
			_initGameCount=3;            
            InitDLL ();
            InitXml();
            InitMainAB();          
        }

        /// <summary>
        /// Reuses the cached manifest unless Updater.s_changed is set. Otherwise it unloads every
        /// previously loaded bundle together with its assets, and then loads the main "AB" bundle
        /// synchronously. Unload(false) frees that bundle while keeping the manifest object it
        /// produced.
        /// </summary>
        static void InitMainAB()
        {
            Debug.Log("is AB");
            if (Framework.s_manifest != null && !Updater.s_changed)
            {
                OnOneGameInitFinish();
                return;
            }
            Framework.s_manifest = null;

            if (Framework.s_dicAB!=null)
            {
                foreach (var kv in Framework.s_dicAB)
                {
                    AssetBundle ab = kv.Value;
                    ab.Unload(true);
                }
                Framework.s_dicAB = null;
            }

            string mainABName = "AB";
            string path = FileMgr.GetABPath(mainABName);
            AssetBundle bundle = AssetBundle.LoadFromFile(path);
            Framework.s_manifest = (bundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest);
            bundle.Unload(false);          

            LoadAllDependencyAB();
        }

		/// <summary>
		/// Checks prefix1 through prefix9 against the resource list. A missing number does not stop
		/// the search, so "tex1" and "tex3" are both found even when "tex2" is absent.
		/// </summary>
		static void LoadMultiAsset(string prefix, List<string> lstAllNames)
		{
			for (int i = 1; i <=9; i++) {
				string name = prefix + i;
				if (FileMgr.FileInResList ("AB/" + name)) {
					lstAllNames.Add (name);
				}
			}
		}

        /// <summary>
        /// When the bundle finishes loading, this adds it to s_dicAB, decrements the remaining
        /// count, and reports progress. For example, with 12 bundles and 5 left, the callback
        /// receives (7, 12). Only the last bundle to finish signals completion.
        /// </summary>
        static IEnumerator DoLoadAB(string s)
        {
            string fullPath = FileMgr.GetABPath(s);

            AssetBundleCreateRequest op = AssetBundle.LoadFromFileAsync(fullPath);						
            
            yield return op;            
			
            Framework.s_dicAB.Add(s, op.assetBundle);
            
            _totalLeftCount--;
			_cbkLoad (_totalCount - _totalLeftCount, _totalCount);
			if (_totalLeftCount == 0)
			{
				_tr.Print (" load all in ");
				OnOneGameInitFinish ();
			}           
        }

        static void LoadAllDependencyAB()
        {
            Framework.s_dicAB = new Dictionary<string, AssetBundle>();

            List<string> lstAllNames = new List<string>();
			lstAllNames.Add("img/hero");
			lstAllNames.Add("img/item");
			lstAllNames.Add("img/other");
			lstAllNames.Add("img/skill");
			lstAllNames.Add("img/soldier");
            lstAllNames.Add("sd");
            lstAllNames.Add("font");
            lstAllNames.Add("audio");
            lstAllNames.Add("otherres");
			LoadMultiAsset ("tex", lstAllNames);
			LoadMultiAsset ("mat", lstAllNames);
			LoadMultiAsset ("fbx", lstAllNames);

			for (int i = 1; i <= 9; i++) {
				string name = "ui_000" + i;
				if (FileMgr.FileInResList ("AB/" + name)) {
					lstAllNames.Add (name);
				}
			}

			// Progress starts at zero before any coroutine runs.
			_cbkLoad(0, lstAllNames.Count);

			{
				// The counters are set before any load starts, so each DoLoadAB decrements from
				// the full total.
				_totalCount = lstAllNames.Count;
				_totalLeftCount = _totalCount;
				_tr = new TimeRuler ();
				for (int i = 0, imax = lstAllNames.Count; i < imax; ++i)        
				{
					string abName = lstAllNames [i];
					Framework.Coroutine (DoLoadAB (abName));				
				}
			}

        }

        /// <summary>
        /// Probes Cfg/cfg1.bin upward and stops at the first file missing from the resource list.
        /// If cfg1 to cfg3 exist, the loop breaks at cnt = 4 and leftCnt = 3. Completion is counted
        /// per decoded file rather than in onAllFinish, because decoding ends later on a worker
        /// thread.
        /// </summary>
        static void InitXml()
        {
            if (Framework.s_xmls != null && !Updater.s_changed)
            {
                OnOneGameInitFinish();
                return;
            }
            Framework.s_xmls = new JsonData();
            WWWLoader loader = new WWWLoader(false);

            int cnt = 1;
            for (; cnt < 100; ++cnt)
            {
                string path = "Cfg/cfg" + cnt + ".bin";
                if (FileMgr.FileInResList(path))
                {
                    loader.Add(path);
                }
                else
                {
                    break;
                }
            }
            int leftCnt = cnt - 1;

            loader.onOneFinish = (www) =>
            {
                DecodeXml(www.bytes, () =>
                {                    
                    leftCnt--;
                    if (leftCnt <= 0)
                    {
                        OnOneGameInitFinish();
                    }
                });
            };
            loader.onAllFinish = () =>
            {

            };
            loader.Begin();
        }

        /// <summary>
        /// Decompression, text decoding and JSON parsing run on a worker thread. Each top-level key
        /// stores the first element of its value into the shared s_xmls under s_lock. If two files
        /// share a key, whichever decodes last wins. cbk runs back on the main thread, so the
        /// countdown is never touched from workers.
        /// </summary>
        static void DecodeXml(byte[] byteArray, Action cbk)
        {
            ThreadMB.RunAsync(() =>
           {
               byte[] buffData = Zlib.Decompress(byteArray, 0, -1);
               string str = Encoding.Default.GetString(buffData);
               JsonData jsonData = JsonMapper.ToObject(str);
               lock (s_lock)
               {
                   var collection = jsonData.Keys;
                   foreach (var key in collection)
                   {
                       var val = jsonData[key][0];
                       Framework.s_xmls[key] = val;
                   }
               }
               ThreadMB.RunOnMainThread(cbk);
           });
        }

        static void InitDLL()
        {            
            Framework.s_hot.Load(OnOneGameInitFinish);
        }
    }
}
