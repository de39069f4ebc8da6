/*
 * Generic component holding a list of registered handlers of type T; Register allows duplicates
 * and UnRegister removes only the first match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Shell
{
	public class Msg<T> : MonoBehaviour
	{
        protected List<T> _lst = new List<T>();
        public string msgName { get; set; }
        public Func<System.Object> getObj = null;

        public void Register(T t)
		{
            _lst.Add(t);
        }

		public void UnRegister(T t)
		{
            _lst.Remove(t);
        }

		public void UnRegisterAll()
		{
            _lst.Clear();
        }

		public int GetRegisterCount()
		{
            return _lst.Count;
        }
	}
}
