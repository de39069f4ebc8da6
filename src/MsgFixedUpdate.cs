/*
 * Calls a stored handler on every physics step through FixedUpdate, with static helpers to get,
 * add or get-or-add the component.
 */
using UnityEngine;
using System;

namespace Shell
{
	public class MsgFixedUpdate : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<System.Object> getObj = null;
		protected Action _handler = null;
		
		public void SetHandler(Action t)
		{
			_handler = t;
		}
		
		/// <summary>
		/// Can run zero or several times in one frame, depending on the fixed timestep; nothing
		/// happens while no handler is set.
		/// </summary>
		void FixedUpdate()
		{
			if(_handler != null)
			{
				_handler();
			}
		}
		
		public static MsgFixedUpdate GetComponent(GameObject go)
		{
			return go.GetComponent<MsgFixedUpdate>();
		}
		
		public static MsgFixedUpdate AddComponent(GameObject go)
		{
			return go.AddComponent<MsgFixedUpdate>();
		}
		
		public static MsgFixedUpdate GetOrAddComponent(GameObject go)
		{
			MsgFixedUpdate mb = go.GetComponent<MsgFixedUpdate>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<MsgFixedUpdate>();
		}
	}
}
