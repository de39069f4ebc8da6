/*
 * Relays Unity's 2D physics OnTriggerExit2D message, passing the Collider2D that left, to the one
 * Action<Collider2D> set through SetHandler. It reacts only to 2D physics and does nothing while
 * no handler is set. The static helpers get, add, or get-or-add the component.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnTriggerExit2D :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<Collider2D> _handler;

        public void SetHandler(Action<Collider2D> t)
        {
            _handler = t;
        }

        /// <summary>
        /// Runs once for each Collider2D that stops overlapping this trigger.
        /// </summary>
        void OnTriggerExit2D(Collider2D other)
        {
            if (_handler != null)
            {
                _handler(other);
            }
        }

        public static MsgOnTriggerExit2D GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnTriggerExit2D>();
        }

        public static MsgOnTriggerExit2D AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnTriggerExit2D>();
        }

        public static MsgOnTriggerExit2D GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnTriggerExit2D>();
            if (v != null) return v;
            return go.AddComponent<MsgOnTriggerExit2D>();
        }

    }
}
