/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;

namespace Shell
{
	public class StartMB : MonoBehaviour
	{

	}
}
