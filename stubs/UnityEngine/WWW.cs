// Stand-in for the engine's WWW: http(s) GET, or POST of a WWWForm, through HttpClient; file://
// URLs and plain paths read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static HttpClient s_client = new HttpClient();
        Task<byte[]> _task;
        string _error;

        public WWW(string url) : this(url, (WWWForm)null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                _task = Task.Run(async () =>
                {
                    HttpResponseMessage resp = form == null ? await s_client.GetAsync(url) : await s_client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    byte[] data = await resp.Content.ReadAsByteArrayAsync();
                    if ((int)resp.StatusCode >= 400)
                        _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    return data;
                });
            }
            else
            {
                string path = url;
                if (path.StartsWith("file:"))
                    path = "/" + path.Substring(5).TrimStart('/');
                _task = Task.Run(() => File.ReadAllBytes(path));
            }
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _task.IsCompleted; }
        }

        /// <summary>null on success</summary>
        public string error
        {
            get
            {
                if (!isDone)
                    return null;
                if (_task.IsFaulted)
                    return _task.Exception.GetBaseException().Message;
                return _error;
            }
        }

        public byte[] bytes
        {
            get { return isDone && !_task.IsFaulted ? _task.Result : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        /// <summary>
        /// Does nothing here, while Unity's WWW aborts the request and frees it.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}
