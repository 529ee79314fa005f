/*
 * Tags a component with its pool name and whether it is pooled.
 */
using UnityEngine;

namespace SG
{
	[DisallowMultipleComponent]
	[AddComponentMenu("")]

	public class PoolObject : MonoBehaviour
	{
		public string poolName;
		public bool isPooled = false;
	}
}
