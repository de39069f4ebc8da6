/*
 * Runs work on thread-pool threads and lets any thread queue actions for the main thread; an
 * active ThreadMB drains that queue in Update each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

namespace Shell
{
	public class ThreadMB : MonoBehaviour
	{
		#region static api
		static List<Action> _actions = new List<Action>();
		public static void RunOnMainThread(Action action)
		{
			lock(_actions)
			{
				_actions.Add(action);
			}
		}
		
		public static void RunAsync(Action a)
		{
			ThreadPool.QueueUserWorkItem(RunAction, a);
		}
		
		static void RunAction(object action)
		{
			((Action)action)();
		}
		#endregion
		
		List<Action> _currentActions = new List<Action>();
		void Update()
		{
			// Copies the queue under the lock and runs the actions outside it, so an action can
			// queue more without deadlock; those run the next frame.
			lock(_actions)
			{
				if(_actions.Count > 0)
				{
					_currentActions.AddRange(_actions);
					_actions.Clear();
				}
			}
			
			if(_currentActions.Count > 0)
			{
				for(int i = 0,max = _currentActions.Count;i < max;++i)
				{
					Action a = _currentActions[i];
					// A throwing action is logged as the engine would, and the rest still run once.
					try
					{
						a();
					}
					catch(Exception e)
					{
						Debug.LogException(e);
					}
				}
				_currentActions.Clear();
			}
		}
	}
}
