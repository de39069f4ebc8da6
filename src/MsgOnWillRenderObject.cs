/*
 * Relays Unity's OnWillRenderObject message to the one Action set through SetHandler. Unity sends
 * it once for each camera that is about to render this object while the object is visible, which
 * needs a Renderer on the same GameObject. The static helpers get or attach the component.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnWillRenderObject :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action _handler;

        public void SetHandler(Action t)
        {
            _handler = t;
        }

        /// <summary>
        /// May run several times per frame, once for each camera that renders the object.
        /// </summary>
        void OnWillRenderObject()
        {
            if (_handler != null)
            {
                _handler();
            }
        }

        public static MsgOnWillRenderObject GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnWillRenderObject>();
        }

        public static MsgOnWillRenderObject AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnWillRenderObject>();
        }

        public static MsgOnWillRenderObject GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnWillRenderObject>();
            if (v != null) return v;
            return go.AddComponent<MsgOnWillRenderObject>();
        }

    }
}
