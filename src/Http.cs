using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace Shell
{
    /// 请求
    public class Http
    {
        bool _isGET = true;
        string _url;
        Dictionary<string, string> _dic;
        bool _needEncodeURL;
        bool _isStop;

        Action<bool, string> _cbk;

        Http(string url, bool isGet)
        {
            _dic = new Dictionary<string, string>();
            _url = url;
            _isGET = isGet;
            // URL escaping defaults to on for GET and off for POST. NeedEncodeURL overrides this,
            // and it only affects the query string and AutoSign callers that pass it on.
            _needEncodeURL = _isGET;
        }

        public static Http Create(string url, bool isGet)
        {
            return new Http(url, isGet);
        }

        public Http NeedEncodeURL(bool need)
        {
            _needEncodeURL = need;
            return this;
        }
        public void Stop()
        {
            _isStop = true;
        }

        public Http Param(string k, string v)
        {
            _dic[k] = v;
            return this;
        }

        public Http Param(string k, int v)
        {
            _dic[k] = "" + v;
            return this;
        }

        /// <summary>
        /// Values, not keys, are concatenated in sorted key order, optionally URL-escaped, and
        /// their MD5 is stored as "sign". For a=1 and b=2 the input is "12". Fields added after
        /// this call are not covered, and an existing "sign" field is included in the input and
        /// then overwritten.
        /// </summary>
        public Http AutoSign(bool needEncodeURL)
        {
            List<string> lst = new List<string>();
            foreach (var kvp  in _dic)
            {
                lst.Add(kvp.Key);
            }
            lst.Sort();

            string sign = string.Empty;
            for (int i = 0, iMax = lst.Count; i < iMax; i++)
            {
                var k = lst[i];
                if (needEncodeURL)
                {
                    sign += WWW.EscapeURL(_dic[k]);
                }
                else
                {
                    sign += _dic[k];
                }
            }

            string md5 = Md5.Sum(sign);
            return Param("sign", md5);
        }

        public Http Do(Action<bool, string> cbk)
        {
            // Returns immediately; the callback runs later from the coroutine, or never if Stop is
            // called first.
            _cbk = cbk;
            Framework.Coroutine(DoLoadWWW());
            return this;
        }

        private System.Collections.IEnumerator DoLoadWWW()
        {
            WWW www = null;
            // The query string is built for both methods, with fields in dictionary enumeration
            // order. For POST it is only used in the log lines.
            string strGet = _url;
            if (_dic.Count > 0)
            {
                bool first = true;
                foreach (var kvp in _dic)
                {
                    if (first)
                    {
                        first = false;
                        strGet += "?";
                    }
                    else
                    {
                        strGet += "&";
                    }

                    if (_needEncodeURL)
                    {
                        strGet += kvp.Key + "=" + WWW.EscapeURL(kvp.Value);
                    }
                    else
                    {
                        strGet += kvp.Key + "=" + kvp.Value;
                    }
                }
            }

            if (_isGET)
            {
                www = new WWW(strGet);
            }
            else
            {
                WWWForm form = new WWWForm();
                foreach (var kvp in _dic)
                {
                    form.AddField(kvp.Key, kvp.Value);
                }
                www = new WWW(_url, form);
            }

            // Unscaled time keeps the 15 second limit working even while Time.timeScale is 0.
            var startTime = Time.unscaledTime;
            while (!www.isDone && !_isStop)
            {
                
                if (Time.unscaledTime > startTime + 15)
                {
                    break;
                }
                yield return null;
            }

            // After Stop the callback is skipped. A request still unfinished after 15 seconds is
            // reported as (false, "timeout") and then disposed.
            if (!_isStop && _cbk != null)
            {
                Debug.Log((_isGET ? "GET," : "POST,") + strGet);

                if (!www.isDone)
                {
                    Debug.LogWarning(" --------timeout:");
                    _cbk(false, "timeout");
                }
                else if (www.error != null)
                {
                    Debug.LogWarning(" --------error:" + www.error);
                    _cbk(false, www.error);
                }
                else
                {
                    Debug.Log(" --------result:" + www.text);
                    _cbk(true, www.text);
                }
            }
            else
            {
                Debug.Log((_isGET ? "GET," : "POST,") + (www.isDone ? "done " : "not done ") + strGet);
            }
            www.Dispose();
        }
    }
}
