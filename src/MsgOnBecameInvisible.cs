/*
 * Calls a stored handler when the object's renderer is no longer visible to any camera, with
 * static helpers to get, add or get-or-add the component.
 */
using UnityEngine;
using System;

namespace Shell
{
	public class MsgOnBecameInvisible : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<System.Object> getObj = null;
		protected Action _handler = null;
		
		public void SetHandler(Action t)
		{
			_handler = t;
		}
		
		/// <summary>
		/// Unity sends this only to objects with a Renderer, and in the editor the scene view
		/// camera also counts.
		/// </summary>
		void OnBecameInvisible()
		{
			if(_handler != null)
			{
				_handler();
			}
		}
		
		public static MsgOnBecameInvisible GetComponent(GameObject go)
		{
			return go.GetComponent<MsgOnBecameInvisible>();
		}
		
		public static MsgOnBecameInvisible AddComponent(GameObject go)
		{
			return go.AddComponent<MsgOnBecameInvisible>();
		}
		
		public static MsgOnBecameInvisible GetOrAddComponent(GameObject go)
		{
			MsgOnBecameInvisible mb = go.GetComponent<MsgOnBecameInvisible>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<MsgOnBecameInvisible>();
		}
	}
}
