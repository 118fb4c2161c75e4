/*
 * Lifts a Vector2 to a Vector3 with the given z, which defaults to 0.
 */
using UnityEngine;

namespace SoltaVex.Core
{
	public static class VectorExtensions
	{
		public static Vector3 ToVector3(this Vector2 vector, float z = 0.0f)
		{
			return new Vector3(vector.x, vector.y, z);
		}
	}
}
