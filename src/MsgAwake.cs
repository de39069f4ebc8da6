/*
 * Calls a stored handler from Unity's Awake, with static helpers to get, add or get-or-add the
 * component.
 */
using UnityEngine;
using System;

namespace Shell
{
	public class MsgAwake : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<System.Object> getObj = null;
		protected Action _handler = null;
		
		public void SetHandler(Action t)
		{
			_handler = t;
		}
		
		/// <summary>
		/// Unity calls Awake only once, so the handler runs only if it is set before then, for
		/// example while the object is still inactive.
		/// </summary>
		void Awake()
		{
			if(_handler != null)
			{
				_handler();
			}
		}
		
		public static MsgAwake GetComponent(GameObject go)
		{
			return go.GetComponent<MsgAwake>();
		}
		
		public static MsgAwake AddComponent(GameObject go)
		{
			return go.AddComponent<MsgAwake>();
		}
		
		public static MsgAwake GetOrAddComponent(GameObject go)
		{
			MsgAwake mb = go.GetComponent<MsgAwake>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<MsgAwake>();
		}
	}
}
