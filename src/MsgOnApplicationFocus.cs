/*
 * Reports focus gained (true) and focus lost (false) to a stored handler, with static helpers to
 * get, add or get-or-add the component.
 */
using UnityEngine;
using System;

namespace Shell
{
	public class MsgOnApplicationFocus : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<System.Object> getObj = null;
		protected Action<bool> _handler = null;
		
		public void SetHandler(Action<bool> t)
		{
			_handler = t;
		}
		
		/// <summary>
		/// Unity sends this to every active component, so each instance calls its own handler.
		/// </summary>
		void OnApplicationFocus(bool focusStatus)
		{
			if(_handler != null)
			{
				_handler(focusStatus);
			}
		}
		
		public static MsgOnApplicationFocus GetComponent(GameObject go)
		{
			return go.GetComponent<MsgOnApplicationFocus>();
		}
		
		public static MsgOnApplicationFocus AddComponent(GameObject go)
		{
			return go.AddComponent<MsgOnApplicationFocus>();
		}
		
		public static MsgOnApplicationFocus GetOrAddComponent(GameObject go)
		{
			MsgOnApplicationFocus mb = go.GetComponent<MsgOnApplicationFocus>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<MsgOnApplicationFocus>();
		}
	}
}
