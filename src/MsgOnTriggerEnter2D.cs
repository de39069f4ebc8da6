/*
 * Relays Unity's 2D physics OnTriggerEnter2D message to the one Action<Collider2D> set through
 * SetHandler, passing the other collider. It reacts only to 2D colliders and rigidbodies, never to
 * 3D ones. Nothing runs while no handler is set. The static helpers get or attach the component.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnTriggerEnter2D :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<Collider2D> _handler;

        public void SetHandler(Action<Collider2D> t)
        {
            _handler = t;
        }

        /// <summary>
        /// Runs once for each Collider2D that begins to overlap this object's trigger.
        /// </summary>
        void OnTriggerEnter2D(Collider2D other)
        {
            if (_handler != null)
            {
                _handler(other);
            }
        }

        public static MsgOnTriggerEnter2D GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnTriggerEnter2D>();
        }

        public static MsgOnTriggerEnter2D AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnTriggerEnter2D>();
        }

        public static MsgOnTriggerEnter2D GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnTriggerEnter2D>();
            if (v != null) return v;
            return go.AddComponent<MsgOnTriggerEnter2D>();
        }

    }
}
