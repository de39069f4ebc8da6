/*
 * Implements IUpdateSelectedHandler: the EventSystem calls OnUpdateSelected on the currently
 * selected object once per frame, and this relay passes the BaseEventData to the one handler set
 * through SetHandler. The handler therefore runs every frame for as long as the object stays
 * selected. With no handler nothing runs.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Shell
{
    public  class MsgOnUpdateSelected :MonoBehaviour,IUpdateSelectedHandler
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<BaseEventData> _handler;

        public void SetHandler(Action<BaseEventData> t)
        {
            _handler = t;
        }

        /// <summary>
        /// Runs each frame while this object is selected, so the handler should stay light.
        /// </summary>
        public void OnUpdateSelected(BaseEventData eventData)
        {
            if (_handler != null)
            {
                _handler(eventData);
            }
        }

        public static MsgOnUpdateSelected GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnUpdateSelected>();
        }

        public static MsgOnUpdateSelected AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnUpdateSelected>();
        }

        public static MsgOnUpdateSelected GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnUpdateSelected>();
            if (v != null) return v;
            return go.AddComponent<MsgOnUpdateSelected>();
        }

    }
}
