/*
 * Calls a stored handler from LateUpdate each frame, after all Update calls, with static helpers
 * to get, add or get-or-add the component.
 */
using UnityEngine;
using System;

namespace Shell
{
	public class MsgLateUpdate : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<System.Object> getObj = null;
		protected Action _handler = null;
		
		public void SetHandler(Action t)
		{
			_handler = t;
		}
		
		/// <summary>
		/// Setting the handler to null stops the calls without removing the component.
		/// </summary>
		void LateUpdate()
		{
			if(_handler != null)
			{
				_handler();
			}
		}
		
		public static MsgLateUpdate GetComponent(GameObject go)
		{
			return go.GetComponent<MsgLateUpdate>();
		}
		
		public static MsgLateUpdate AddComponent(GameObject go)
		{
			return go.AddComponent<MsgLateUpdate>();
		}
		
		public static MsgLateUpdate GetOrAddComponent(GameObject go)
		{
			MsgLateUpdate mb = go.GetComponent<MsgLateUpdate>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<MsgLateUpdate>();
		}
	}
}
