/*
 * Calls a stored handler when the application is about to quit, with static helpers to get, add or
 * get-or-add the component.
 */
using UnityEngine;
using System;

namespace Shell
{
	public class MsgOnApplicationQuit : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<System.Object> getObj = null;
		protected Action _handler = null;
		
		public void SetHandler(Action t)
		{
			_handler = t;
		}
		
		/// <summary>
		/// Unity sends this to active components before shutdown; the handler must be set
		/// beforehand, because nothing is queued.
		/// </summary>
		void OnApplicationQuit()
		{
			if(_handler != null)
			{
				_handler();
			}
		}
		
		public static MsgOnApplicationQuit GetComponent(GameObject go)
		{
			return go.GetComponent<MsgOnApplicationQuit>();
		}
		
		public static MsgOnApplicationQuit AddComponent(GameObject go)
		{
			return go.AddComponent<MsgOnApplicationQuit>();
		}
		
		public static MsgOnApplicationQuit GetOrAddComponent(GameObject go)
		{
			MsgOnApplicationQuit mb = go.GetComponent<MsgOnApplicationQuit>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<MsgOnApplicationQuit>();
		}
	}
}
