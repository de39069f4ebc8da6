/*
 * Relays Unity's 3D physics OnTriggerStay message to the one Action<Collider> set through
 * SetHandler. Unity sends it on each physics step for each collider that is still inside the
 * trigger, so the handler can run many times per second. With no handler nothing runs.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnTriggerStay :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<Collider> _handler;

        public void SetHandler(Action<Collider> t)
        {
            _handler = t;
        }

        /// <summary>
        /// Called once per overlapping collider on each physics step, so work done here grows with
        /// both the step rate and the overlap count.
        /// </summary>
        void OnTriggerStay(Collider other)
        {
            if (_handler != null)
            {
                _handler(other);
            }
        }

        public static MsgOnTriggerStay GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnTriggerStay>();
        }

        public static MsgOnTriggerStay AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnTriggerStay>();
        }

        public static MsgOnTriggerStay GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnTriggerStay>();
            if (v != null) return v;
            return go.AddComponent<MsgOnTriggerStay>();
        }

    }
}
