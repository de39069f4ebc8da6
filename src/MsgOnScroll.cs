/*
 * Implements the EventSystem's IScrollHandler, so scroll events aimed at this object reach the one
 * Action<PointerEventData> set through SetHandler. With no handler the event is taken and dropped.
 * The static helpers get, add, or get-or-add the component on a GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Shell
{
    public  class MsgOnScroll :MonoBehaviour,IScrollHandler
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<PointerEventData> _handler;

        public void SetHandler(Action<PointerEventData> t)
        {
            _handler = t;
        }

        /// <summary>
        /// The event system sends scroll to the nearest object in the hierarchy that implements the
        /// interface, so this object takes the event ahead of any parent scroll handler, even while
        /// _handler is null.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            if (_handler != null)
            {
                _handler(eventData);
            }
        }

        public static MsgOnScroll GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnScroll>();
        }

        public static MsgOnScroll AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnScroll>();
        }

        public static MsgOnScroll GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnScroll>();
            if (v != null) return v;
            return go.AddComponent<MsgOnScroll>();
        }

    }
}
