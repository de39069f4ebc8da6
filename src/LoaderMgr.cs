/*
 * Queues asynchronous loads of scenes and single assets, from either Resources or asset bundles,
 * with a limited number running at once. Add ignores a path that is already pending or loading.
 * Otherwise it starts the load if a slot is free, or appends it to a singly linked queue. Each
 * LoaderNode reports back through OnLoadNode when it finishes, whether it succeeded or not. That
 * frees the slot, starts the next queued node, and then passes the finished node to the handler
 * set with SetHandler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Shell
{
    /// <summary>
    /// 加载队列管理器
    /// </summary>
    public static class LoaderMgr
    {
        private static LoaderNode _first;
        private static LoaderNode _last;
        /// <summary>
        /// Holds the number of free load slots, not a fixed limit: it goes down when a load starts
        /// and up when one finishes.
        /// </summary>
        private static int _leftCnt = 3;
        private static HashSet<string> _hs = new HashSet<string>();
        private static Action<LoaderNode> _handler;

        static LoaderMgr()
        {
            // One slot per core minus one, clamped to the range 3 to 7. For example, 8 cores give
            // 7 and 2 cores give 3.
            _leftCnt = SystemInfo.processorCount - 1;
            if (_leftCnt < 3)
                _leftCnt = 3;
            if (_leftCnt > 7)
                _leftCnt = 7;

        }

        /// <summary>
        /// Overwrites the current free-slot count directly; loads already running still give their
        /// slot back when they finish.
        /// </summary>
        public static void SetMaxWWWCount(int wwwCount)
        {
            _leftCnt = wwwCount;
        }

        /// <summary>
        /// Must be set before any load finishes, since OnLoadNode calls it without a null check.
        /// </summary>
        public static void SetHandler(Action<LoaderNode> handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// 利用加载队列加载一个文件(AB,Resources,scene通用)
        /// </summary>
        /// <param name="shortPath">文件名</param>
        /// <param name="isResources">是否在Resources内</param>
        public static void Add(int type, string shortPath, bool isResources)
        {
            // Duplicates are keyed by shortPath alone. The same path with a different type or
            // source is also dropped while the first is pending, and the handler receives only one
            // node for it.
            if (_hs.Contains(shortPath))
            {
                return;
            }

            LoaderNode node = new LoaderNode();
            node.type = type;
            node.shortPath = shortPath;
            node.isResources = isResources;
            _hs.Add(shortPath);
            if (_leftCnt > 0)
            {
                LoadNode(node);
            }
            else
            {
                AddNode(node);
            }
        }

        /// <summary>
        /// 单个文件加载后的回调
        /// </summary>
        public static void OnLoadNode(LoaderNode node)
        {
            // The next queued node is started before the handler runs, so loads that the handler
            // adds wait behind it. Failed loads also arrive here, with GetObj returning null.
            _leftCnt++;
            _hs.Remove(node.shortPath);
            LoadNext();
            _handler(node);
        }


        private static void LoadNode(LoaderNode node)
        {
            _leftCnt--;
            node.Load();
        }

        private static void AddNode(LoaderNode node)
        {
            if (_last == null)
            {
                _last = node;
                _first = node;
            }
            else
            {
                _last.next = node;
                _last = node;
            }
        }

        /// <summary>
        /// Nodes are taken from the head, so they start in the order they were added. _last is
        /// cleared when the queue empties so that AddNode starts a new list.
        /// </summary>
        private static void LoadNext()
        {
            if (_first != null)
            {
                LoaderNode node = _first;
                _first = _first.next;
                if (_first == null)
                {
                    _last = null;
                }
                LoadNode(node);
            }
        }
    }

    /// <summary>
    /// One load request. Type 1 means a scene and any other value means a single asset. isResources
    /// chooses Resources over bundle files, and next links nodes in the waiting queue.
    /// </summary>
    public class LoaderNode
    {
        public bool isResources;
        public string shortPath;
        public int type;
        public LoaderNode next;

        private UnityEngine.Object _obj;

        public void Load()
        {
            if (isResources)
            {
                if (type == 1)
                {
                    Framework.Coroutine(DoLoadResourcesScene());
                }
                else
                {
                    Framework.Coroutine(DoLoadRes());
                }
            }
            else
            {
                if (type == 1)
                {
                    Framework.Coroutine(DoLoadABScene());
                }
                else
                {
                    Framework.Coroutine(DoLoadAB());
                }
            }
        }

        public UnityEngine.Object GetObj()
        {
            return _obj;
        }

        //--------res-------
        private System.Collections.IEnumerator DoLoadResourcesScene()
        {
            AsyncOperation op = SceneManager.LoadSceneAsync(shortPath);
            yield return op;
            LoaderMgr.OnLoadNode(this);
        }
        //--------AB-------

        private System.Collections.IEnumerator DoLoadABScene()
        {
            // Scene bundles live under "scene/" in the bundle folder. The scene itself is then
            // loaded by the same short name.
            string file = FileMgr.GetABPath("scene/" + shortPath);
            AssetBundleCreateRequest acr = AssetBundle.LoadFromFileAsync(file);
            yield return acr;
            var ab = acr.assetBundle;
            if (ab == null)
            {
                Debug.LogError("load fail " + file);
            }
            else
            {
                AsyncOperation op = SceneManager.LoadSceneAsync(shortPath);
                yield return op;

                // Unloading with false frees the bundle but keeps everything already loaded from
                // it.
                ab.Unload(false);
            }
            LoaderMgr.OnLoadNode(this);
        }

        private System.Collections.IEnumerator DoLoadAB()
        {
            string file = FileMgr.GetABPath(shortPath);
            AssetBundleCreateRequest acr = AssetBundle.LoadFromFileAsync(file);
            yield return acr;
            if (acr.assetBundle == null)
            {
                Debug.LogError("load fail " + file);
            }
            else
            {
                var ab = acr.assetBundle;
                string[] names = ab.GetAllAssetNames();
                // Only the first asset name is loaded, so any other assets in the bundle are
                // ignored. A bundle with no assets makes names[0] throw.
                AssetBundleRequest abr = ab.LoadAssetAsync(names[0]);
                yield return abr;
                _obj = abr.asset;
                ab.Unload(false);
            }
            LoaderMgr.OnLoadNode(this);

        }

        private System.Collections.IEnumerator DoLoadRes()
        {
            string file = shortPath;
            ResourceRequest req = Resources.LoadAsync(file);
            yield return req;
            if (req.asset == null)
            {
                Debug.LogError("load fail " + file);
            }
            else
            {
                _obj = req.asset;
            }
            LoaderMgr.OnLoadNode(this);
        }
    }
}
