/*
 * Holds one public key string and one value string on a scene object.
 */
using UnityEngine;

namespace Shell
{
	public class DataMB : MonoBehaviour
	{
		public string key;
		public string v;
	}
}
