/*
 * Wraps a WebSocket connection and forwards its open, close, error and binary message events to
 * the optional public callbacks on the main thread through ThreadMB. Connecting, closing and
 * sending run through ThreadMB.RunAsync. Each Open creates a new connection object. Close detaches
 * this wrapper and clears every callback before closing, and Send does nothing once the connection
 * is gone.
 */
using UnityEngine;
using System;
using WebSocketSharp;

namespace Shell
{
    public class Socket
    {
        public Action onOpen;
        public Action<UInt16> onClose;
        public Action onError;
        public Action<ByteArray> onMessage;
        private string _url;
        private WebSocket _ws;

        public Socket(string url)
        {
            _url = url;
        }

        public void Open()
        {
            // Handlers are attached before the asynchronous connect starts.
            _ws = new WebSocket(_url);
            _ws.OnOpen += OnOpen;
            _ws.OnClose += OnClose;
            _ws.OnError += OnError;
            _ws.OnMessage += OnMessage;
            ThreadMB.RunAsync(_ws.Connect);
        }

        private void OnOpen(System.Object sender, EventArgs e)
        {
            ThreadMB.RunOnMainThread(() => { if (onOpen != null) onOpen(); });
        }

        /// <summary>
        /// Clears _ws at once so Send stops. The callback is checked again on the main thread
        /// because Close may clear it in between.
        /// </summary>
        private void OnClose(System.Object sender, CloseEventArgs e)
        {
            _ws = null;
            if (onClose != null)
            {
                ThreadMB.RunOnMainThread(() => { if (onClose != null) onClose(e.Code); });
            }
        }

        private void OnError(System.Object sender, ErrorEventArgs e)
        {
            if (e != null && !String.IsNullOrEmpty(e.Message))
            {
                Debug.Log(e.Message);
            }
            if (onError != null)
            {
                ThreadMB.RunOnMainThread(() => { if (onError != null) onError(); });
            }
        }

        /// <summary>
        /// The raw data becomes a ByteArray with cursor 0, built before the hop to the main thread.
        /// </summary>
        private void OnMessage(System.Object sender, MessageEventArgs e)
        {
            if (onMessage != null)
            {
                ByteArray ba = new ByteArray();
                ba.buffer = e.RawData;
                ThreadMB.RunOnMainThread(() => { 
                    if (onMessage != null)
                    {
                        onMessage(ba);
                    }
                    else
                    {
                        Debug.LogWarning("OnMessage 111");
                    }
                    
                });
            }
            else
            {
                Debug.LogWarning("OnMessage 222");
            }
        }

        /// <summary>
        /// Unhooking first means the close event of this connection never reaches the callbacks.
        /// </summary>
        public void Close()
        {
            if (_ws == null)
            {
                return;
            }
            _ws.OnOpen -= OnOpen;
            _ws.OnClose -= OnClose;
            _ws.OnError -= OnError;
            _ws.OnMessage -= OnMessage;

            onOpen = null;
            onClose = null;
            onError = null;
            onMessage = null;
            ThreadMB.RunAsync(_ws.Close);
            _ws = null;
        }

        /// <summary>
        /// Copies _ws to a local so the background send uses the connection seen here even if Close
        /// clears the field. A thrown exception only logs a warning.
        /// </summary>
        public void Send(ByteArray ba)
        {
            WebSocket ws = _ws;
            if (ws == null)
            {
                return;
            }
            ThreadMB.RunAsync(() =>
            {
                try
                {
                    ws.Send(ba.buffer);
                    SendResult(true);
                }
                catch (Exception)
                {
                    SendResult(false);
                }
            });
        }

        void SendResult(bool r)
        {
            if( !(r))
            {
                Debug.LogWarning("send result " + r);
            }
        }
    }
}
