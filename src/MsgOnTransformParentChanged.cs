/*
 * Relays Unity's OnTransformParentChanged message, which is sent when this transform's parent
 * changes, to the one Action set through SetHandler. While no handler is set, nothing runs. The
 * static helpers get or attach the component on a GameObject, and GetOrAddComponent reuses an
 * existing one.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnTransformParentChanged :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action _handler;

        public void SetHandler(Action t)
        {
            _handler = t;
        }

        /// <summary>
        /// The handler takes no arguments, so it must read the new parent from the transform
        /// itself.
        /// </summary>
        void OnTransformParentChanged()
        {
            if (_handler != null)
            {
                _handler();
            }
        }

        public static MsgOnTransformParentChanged GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnTransformParentChanged>();
        }

        public static MsgOnTransformParentChanged AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnTransformParentChanged>();
        }

        public static MsgOnTransformParentChanged GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnTransformParentChanged>();
            if (v != null) return v;
            return go.AddComponent<MsgOnTransformParentChanged>();
        }

    }
}
