/*
 * Implements ISelectHandler: when the EventSystem makes this object the selected one, it passes
 * the BaseEventData to the one handler set through SetHandler. With no handler it does nothing.
 * GetOrAddComponent reuses an existing instance rather than attaching a second one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Shell
{
    public  class MsgOnSelect :MonoBehaviour,ISelectHandler
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<BaseEventData> _handler;

        public void SetHandler(Action<BaseEventData> t)
        {
            _handler = t;
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (_handler != null)
            {
                _handler(eventData);
            }
        }

        public static MsgOnSelect GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnSelect>();
        }

        public static MsgOnSelect AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnSelect>();
        }

        /// <summary>
        /// Returns the existing component when there is one, so callers can call this repeatedly
        /// and then call SetHandler, which replaces the earlier handler.
        /// </summary>
        public static MsgOnSelect GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnSelect>();
            if (v != null) return v;
            return go.AddComponent<MsgOnSelect>();
        }

    }
}
