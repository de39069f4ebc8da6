/*
 * Stores two floats, play and destroy, both 2.5 by default, with static helpers to get, add or
 * get-or-add the component.
 */
using UnityEngine;

namespace Shell
{
	public class LengthMB : MonoBehaviour
	{
		public float play = 2.5f;
		public float destroy = 2.5f;

		public static LengthMB GetComponent(GameObject go)
		{
			return go.GetComponent<LengthMB>();
		}

		public static LengthMB AddComponent(GameObject go)
		{
			return go.AddComponent<LengthMB>();
		}

		public static LengthMB GetOrAddComponent(GameObject go)
		{
			LengthMB mb = go.GetComponent<LengthMB>();
			if(mb != null)
			{
				return mb;
			}
			return go.AddComponent<LengthMB>();
		}
	}
}
