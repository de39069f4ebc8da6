/*
 * Relays Unity's 3D physics OnTriggerEnter message to the one Action<Collider> set through
 * SetHandler, passing the other collider. Unity sends it only when a trigger collider is involved
 * and at least one side has a Rigidbody. The static helpers find or attach the component.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnTriggerEnter :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<Collider> _handler;

        public void SetHandler(Action<Collider> t)
        {
            _handler = t;
        }

        /// <summary>
        /// Fires once for each collider that starts to overlap, on the physics step that detects
        /// it.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (_handler != null)
            {
                _handler(other);
            }
        }

        public static MsgOnTriggerEnter GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnTriggerEnter>();
        }

        public static MsgOnTriggerEnter AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnTriggerEnter>();
        }

        public static MsgOnTriggerEnter GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnTriggerEnter>();
            if (v != null) return v;
            return go.AddComponent<MsgOnTriggerEnter>();
        }

    }
}
