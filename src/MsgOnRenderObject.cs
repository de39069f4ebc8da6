/*
 * Relays Unity's OnRenderObject message, which arrives after a camera has rendered the scene, to
 * the one Action set through SetHandler. Nothing runs while no handler is set. The static helpers
 * find or attach the component on a GameObject, and GetOrAddComponent adds one only when none
 * exists.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnRenderObject :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action _handler;

        public void SetHandler(Action t)
        {
            _handler = t;
        }

        void OnRenderObject()
        {
            if (_handler != null)
            {
                _handler();
            }
        }

        public static MsgOnRenderObject GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnRenderObject>();
        }

        public static MsgOnRenderObject AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnRenderObject>();
        }

        public static MsgOnRenderObject GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnRenderObject>();
            if (v != null) return v;
            return go.AddComponent<MsgOnRenderObject>();
        }

    }
}
