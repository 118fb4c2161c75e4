/*
 * Shuffles in place by walking down from the end, swapping each slot with a random index at or
 * below it drawn from UnityEngine.Random.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Core
{
	public static class ListExtensions
	{
		public static void Shuffle<T>(this IList<T> list)
		{
			var shuffleDepth = list.Count;
			while (shuffleDepth > 1)
			{
				int k = Random.Range(0, shuffleDepth);
				shuffleDepth--;
				T swapTemp = list[k];
				list[k] = list[shuffleDepth];
				list[shuffleDepth] = swapTemp;
			}
		}
	}
}
