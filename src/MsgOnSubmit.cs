/*
 * Implements ISubmitHandler, so a submit input sent by the EventSystem to this object while it is
 * selected passes its BaseEventData to the one handler set through SetHandler. With no handler the
 * submit is ignored. The static helpers get, add, or get-or-add the component.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Shell
{
    public  class MsgOnSubmit :MonoBehaviour,ISubmitHandler
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<BaseEventData> _handler;

        public void SetHandler(Action<BaseEventData> t)
        {
            _handler = t;
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if (_handler != null)
            {
                _handler(eventData);
            }
        }

        public static MsgOnSubmit GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnSubmit>();
        }

        public static MsgOnSubmit AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnSubmit>();
        }

        /// <summary>
        /// Adds a component only when GetComponent finds none, so a GameObject keeps at most one
        /// relay from this helper.
        /// </summary>
        public static MsgOnSubmit GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnSubmit>();
            if (v != null) return v;
            return go.AddComponent<MsgOnSubmit>();
        }

    }
}
