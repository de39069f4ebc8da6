/*
 * Relays Unity's OnPreCull message, which reaches scripts on a camera before that camera culls the
 * scene, to the one Action stored by SetHandler. While no handler is set, the message does
 * nothing. The static helpers get or attach the component on a GameObject.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnPreCull :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action _handler;

        public void SetHandler(Action t)
        {
            // Replaces any earlier handler, because only one is kept; passing null stops the
            // relaying.
            _handler = t;
        }

        void OnPreCull()
        {
            if (_handler != null)
            {
                _handler();
            }
        }

        public static MsgOnPreCull GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnPreCull>();
        }

        public static MsgOnPreCull AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnPreCull>();
        }

        public static MsgOnPreCull GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnPreCull>();
            if (v != null) return v;
            return go.AddComponent<MsgOnPreCull>();
        }

    }
}
