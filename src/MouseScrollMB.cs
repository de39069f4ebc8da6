/*
 * Forwards mouse wheel input to two callbacks: one gets the direction while the wheel turns, the
 * other runs when scrolling stops.
 */
using UnityEngine;
using System;

namespace Shell
{
	public class MouseScrollMB : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<System.Object> getObj = null;
		protected Action<bool> _handler = null;
		protected Action _handler2 = null;
		
		public void SetHandler(Action<bool> t,Action t2)
		{
			_handler = t;
			_handler2 = t2;
		}

		bool isScroll_ = false;
		void Update() 
		{
			float scroll = Input.GetAxis("Mouse ScrollWheel");
			// The stop is reported once, on the first frame the axis reads about zero after
			// movement.
			if (isScroll_ && Mathf.Approximately(0, scroll))
			{
				if (_handler2 != null)
					_handler2();
				isScroll_ = false;
			} 
			else if(scroll != 0)
			{
				isScroll_ = true;
				
				if (_handler != null)
				{
					// The direction callback runs three times per scrolling frame, with true for
					// scrolling up.
					_handler(scroll > 0);
					_handler(scroll > 0);
					_handler(scroll > 0);
				}
			}	
		}
		
		public static MouseScrollMB GetComponent(GameObject go)
		{
			return go.GetComponent<MouseScrollMB>();
		}
		
		public static MouseScrollMB AddComponent(GameObject go)
		{
			return go.AddComponent<MouseScrollMB>();
		}
		
		public static MouseScrollMB GetOrAddComponent(GameObject go)
		{
			MouseScrollMB mb = go.GetComponent<MouseScrollMB>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<MouseScrollMB>();
		}
	}
}
