/*
 * Relays Unity's 3D physics OnTriggerExit message, passing the collider that stopped touching, to
 * the one Action<Collider> set through SetHandler. It does nothing while no handler is set.
 * GetOrAddComponent returns the existing relay when present, so the handler can be replaced
 * without adding components.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnTriggerExit :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<Collider> _handler;

        public void SetHandler(Action<Collider> t)
        {
            _handler = t;
        }

        /// <summary>
        /// Fires once for each collider that stops overlapping this object's trigger.
        /// </summary>
        void OnTriggerExit(Collider other)
        {
            if (_handler != null)
            {
                _handler(other);
            }
        }

        public static MsgOnTriggerExit GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnTriggerExit>();
        }

        public static MsgOnTriggerExit AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnTriggerExit>();
        }

        public static MsgOnTriggerExit GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnTriggerExit>();
            if (v != null) return v;
            return go.AddComponent<MsgOnTriggerExit>();
        }

    }
}
