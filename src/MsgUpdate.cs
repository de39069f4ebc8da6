/*
 * Relays Unity's Update message to the one Action set through SetHandler, so the handler runs once
 * per frame while the component and its GameObject are enabled. With no handler the per-frame call
 * does nothing. GetOrAddComponent keeps a single relay on each GameObject.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgUpdate :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action _handler;

        public void SetHandler(Action t)
        {
            _handler = t;
        }

        void Update()
        {
            if (_handler != null)
            {
                // The handler runs on every frame, so a costly handler adds to each frame's time.
                _handler();
            }
        }

        public static MsgUpdate GetComponent(GameObject go)
        {
            return go.GetComponent<MsgUpdate>();
        }

        public static MsgUpdate AddComponent(GameObject go)
        {
            return go.AddComponent<MsgUpdate>();
        }

        public static MsgUpdate GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgUpdate>();
            if (v != null) return v;
            return go.AddComponent<MsgUpdate>();
        }

    }
}
