/*
 * Relays Unity's Start message, which runs once before the component's first Update, to the one
 * Action set through SetHandler. The handler must be set before Start runs. Setting it in the same
 * frame as AddComponent is early enough, but a handler set later never fires.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgStart :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action _handler;

        public void SetHandler(Action t)
        {
            _handler = t;
        }

        /// <summary>
        /// Start runs only once per component, so replacing the handler afterwards has no effect.
        /// </summary>
        void Start()
        {
            if (_handler != null)
            {
                _handler();
            }
        }

        public static MsgStart GetComponent(GameObject go)
        {
            return go.GetComponent<MsgStart>();
        }

        public static MsgStart AddComponent(GameObject go)
        {
            return go.AddComponent<MsgStart>();
        }

        public static MsgStart GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgStart>();
            if (v != null) return v;
            return go.AddComponent<MsgStart>();
        }

    }
}
