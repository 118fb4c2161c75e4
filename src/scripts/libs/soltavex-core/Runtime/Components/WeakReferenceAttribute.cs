using System;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// Marks a serialized asset reference field whose asset is loaded on demand rather than with its owner.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class WeakReferenceAttribute : PropertyAttribute
	{
		public WeakReferenceAttribute()
		{
		}
	}
}
