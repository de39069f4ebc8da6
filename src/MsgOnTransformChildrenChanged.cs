/*
 * Relays Unity's OnTransformChildrenChanged message, which is sent when the set of direct children
 * under this transform changes, to the one Action set through SetHandler. Nothing runs while no
 * handler is set. The static helpers find or attach the component, and GetOrAddComponent attaches
 * only when none exists.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnTransformChildrenChanged :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action _handler;

        public void SetHandler(Action t)
        {
            _handler = t;
        }

        /// <summary>
        /// Unity sends this after the change has taken place, so the handler sees the new child
        /// list.
        /// </summary>
        void OnTransformChildrenChanged()
        {
            if (_handler != null)
            {
                _handler();
            }
        }

        public static MsgOnTransformChildrenChanged GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnTransformChildrenChanged>();
        }

        public static MsgOnTransformChildrenChanged AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnTransformChildrenChanged>();
        }

        public static MsgOnTransformChildrenChanged GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnTransformChildrenChanged>();
            if (v != null) return v;
            return go.AddComponent<MsgOnTransformChildrenChanged>();
        }

    }
}
