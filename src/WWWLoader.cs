/*
 * Loads a batch of files with WWW in parallel, one coroutine per path on Framework. Results are
 * stored by the index of the Add call, so GetNodeByIdx matches the Add order whatever order the
 * downloads finish in. onOneFinish runs for each successful file. onAllFinish runs once after
 * every file has finished, including failed ones, or at once if nothing was added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Shell
{
    public class WWWLoader
    {
        List<string> _lstPath = new List<string>();
        WWW[] _lstWWW;

        int _leftCnt;
        public Action<WWW> onOneFinish;
        public Action onAllFinish;

        /// <summary>
        /// When set, paths always point into streaming assets, and any downloaded copy in the cache
        /// is ignored.
        /// </summary>
        bool _inApk;

        public WWWLoader(bool inApk = false)
        {
            _inApk = inApk;
        }

        public void Add(string shortPath)
        {
            _lstPath.Add(shortPath);
        }

        public void Begin()
        {
            if (_lstPath.Count == 0)
            {
                _lstWWW = new WWW[0];
                if (onAllFinish != null)
                    onAllFinish();
                return;
            }
            // Paths added after Begin are not loaded, since the count and array are fixed here.
            _leftCnt = _lstPath.Count;
            _lstWWW = new WWW[_leftCnt];
            for (int i = 0; i < _leftCnt; i++)
            {
                Framework.Coroutine(DoLoadWWW(_lstPath[i], i));
            }

        }

        public WWW GetNodeByIdx(int idx)
        {
            // Returns null for an out-of-range index. Begin must have run first, because _lstWWW
            // is null until then.
            if (idx < 0 || idx >= _lstWWW.Length)
            {
                return null;
            }
            return _lstWWW[idx];
        }

        public string GetPathByIdx(int idx)
        {
            if (idx < 0 || idx >= _lstWWW.Length)
            {
                return string.Empty;
            }
            return _lstPath[idx];
        }

        public int GetTotalCount()
        {
            return _lstWWW.Length;
        }

        private System.Collections.IEnumerator DoLoadWWW(string shortPath, int idx)
        {
            string file;
            if (_inApk)
            {
                file = FileMgr.GetWWWApkPath(shortPath);
            }
            else
            {
                file = FileMgr.GetWWWPath(shortPath);
            }
            WWW www = new WWW(file);
            yield return www;
            _lstWWW[idx] = www;
            _leftCnt--;
            if (www.error != null)
            {
                Debug.LogError("load fail " + file + "error:" + www.error);
            }
            else
            {
                if (onOneFinish != null)
                    onOneFinish(www);
            }
            if (_leftCnt <= 0 && onAllFinish != null)
                onAllFinish();
        
        }


    }
}
