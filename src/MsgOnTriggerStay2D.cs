/*
 * Relays Unity's 2D physics OnTriggerStay2D message to the one Action<Collider2D> set through
 * SetHandler. Unity sends it repeatedly for each Collider2D that stays inside the trigger, so the
 * handler runs often while an overlap lasts. The static helpers find or attach the component.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnTriggerStay2D :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<Collider2D> _handler;

        public void SetHandler(Action<Collider2D> t)
        {
            _handler = t;
        }

        /// <summary>
        /// Called once for each overlapping Collider2D on each physics step that keeps the overlap.
        /// </summary>
        void OnTriggerStay2D(Collider2D other)
        {
            if (_handler != null)
            {
                _handler(other);
            }
        }

        public static MsgOnTriggerStay2D GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnTriggerStay2D>();
        }

        public static MsgOnTriggerStay2D AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnTriggerStay2D>();
        }

        public static MsgOnTriggerStay2D GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnTriggerStay2D>();
            if (v != null) return v;
            return go.AddComponent<MsgOnTriggerStay2D>();
        }

    }
}
