/*
 * Reports application pause (true) and resume (false) to a stored handler, with static helpers to
 * get, add or get-or-add the component.
 */
using UnityEngine;
using System;

namespace Shell
{
	public class MsgOnApplicationPause: MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<System.Object> getObj = null;
		protected Action<bool> _handler = null;
		
		public void SetHandler(Action<bool> t)
		{
			_handler = t;
		}
		
		/// <summary>
		/// On mobile this fires when the app goes to the background and when it comes back; focus
		/// changes arrive separately.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			if(_handler != null)
			{
				_handler(pauseStatus);
			}
		}
		
		public static MsgOnApplicationPause GetComponent(GameObject go)
		{
			return go.GetComponent<MsgOnApplicationPause>();
		}
		
		public static MsgOnApplicationPause AddComponent(GameObject go)
		{
			return go.AddComponent<MsgOnApplicationPause>();
		}
		
		public static MsgOnApplicationPause GetOrAddComponent(GameObject go)
		{
			MsgOnApplicationPause mb = go.GetComponent<MsgOnApplicationPause>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<MsgOnApplicationPause>();
		}
	}
}
