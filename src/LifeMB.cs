/*
 * Destroys its GameObject once `second` seconds have passed since Start, counted in scaled or
 * unscaled time as scaleTime selects.
 */
using System;
using UnityEngine;

namespace Shell
{
	public class LifeMB : MonoBehaviour
	{
		public bool scaleTime = false;
		public float second = 1;
		private float _begin;

		void Start()
		{
			_begin = this.GetCurrentTime();
		}

		void Update()
		{
			if (this.GetCurrentTime() >= _begin + second)
			{
                UnityEngine.Object.Destroy(gameObject);
			}
		}

        float GetCurrentTime()
        {
            return scaleTime ? Time.time : Time.unscaledTime;
        }
	}
}
