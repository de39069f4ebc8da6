/*
 * Passes each audio buffer from OnAudioFilterRead to a stored handler, which can change the
 * samples in place, with static helpers to get, add or get-or-add the component.
 */
using UnityEngine;
using System;

namespace Shell
{
	public class MsgOnAudioFilterRead : MonoBehaviour
	{
		public string msgName { get; set; }
		public Func<System.Object> getObj = null;
		protected Action<Single[],int> _handler = null;
		
		public void SetHandler(Action<Single[],int> t)
		{
			_handler = t;
		}
		
		/// <summary>
		/// Unity calls this on the audio thread, not the main thread, with samples interleaved
		/// across the given channel count, so the handler must not use main-thread-only APIs.
		/// </summary>
		void OnAudioFilterRead(Single[] data,int channels)
		{
			if(_handler != null)
			{
				_handler(data,channels);
			}
		}
		
		public static MsgOnAudioFilterRead GetComponent(GameObject go)
		{
			return go.GetComponent<MsgOnAudioFilterRead>();
		}
		
		public static MsgOnAudioFilterRead AddComponent(GameObject go)
		{
			return go.AddComponent<MsgOnAudioFilterRead>();
		}
		
		public static MsgOnAudioFilterRead GetOrAddComponent(GameObject go)
		{
			MsgOnAudioFilterRead mb = go.GetComponent<MsgOnAudioFilterRead>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<MsgOnAudioFilterRead>();
		}
	}
}
