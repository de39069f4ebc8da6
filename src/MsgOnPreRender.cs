/*
 * Relays Unity's OnPreRender message, which reaches scripts on a camera just before it renders, to
 * the one Action set through SetHandler, and does nothing while none is set. GetOrAddComponent
 * returns the existing instance when the GameObject already has one, so repeated calls never stack
 * a second relay.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnPreRender :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action _handler;

        public void SetHandler(Action t)
        {
            _handler = t;
        }

        void OnPreRender()
        {
            if (_handler != null)
            {
                _handler();
            }
        }

        public static MsgOnPreRender GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnPreRender>();
        }

        public static MsgOnPreRender AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnPreRender>();
        }

        public static MsgOnPreRender GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnPreRender>();
            if (v != null) return v;
            return go.AddComponent<MsgOnPreRender>();
        }

    }
}
