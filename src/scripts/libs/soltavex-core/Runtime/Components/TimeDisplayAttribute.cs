/*
 * Property attribute carrying an optional label override, null when omitted.
 */
using UnityEngine;


namespace SoltaVex.Core
{
	public class TimeDisplayAttribute : PropertyAttribute
	{
		public TimeDisplayAttribute(string overrideLabel = null)
		{
			this.overrideLabel = overrideLabel;
		}

		public string overrideLabel { get; private set; }
	}
}
