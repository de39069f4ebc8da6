/*
 * Passes the string argument of an animation event that calls OnAnimationEvent to a stored
 * handler, with static helpers to get, add or get-or-add the component.
 */
using UnityEngine;
using System;

namespace Shell
{
	public class MsgOnAnimationEvent : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<System.Object> getObj = null;
		protected Action<string> _handler = null;
		
		public void SetHandler(Action<string> t)
		{
			_handler = t;
		}
		
		/// <summary>
		/// Must sit on the same object as the Animator playing the clip; events that fire while no
		/// handler is set are dropped.
		/// </summary>
		void OnAnimationEvent(String p)
		{
			if(_handler != null)
			{
				_handler(p);
			}
		}
		
		public static MsgOnAnimationEvent GetComponent(GameObject go)
		{
			return go.GetComponent<MsgOnAnimationEvent>();
		}
		
		public static MsgOnAnimationEvent AddComponent(GameObject go)
		{
			return go.AddComponent<MsgOnAnimationEvent>();
		}
		
		public static MsgOnAnimationEvent GetOrAddComponent(GameObject go)
		{
			MsgOnAnimationEvent mb = go.GetComponent<MsgOnAnimationEvent>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<MsgOnAnimationEvent>();
		}
	}
}
