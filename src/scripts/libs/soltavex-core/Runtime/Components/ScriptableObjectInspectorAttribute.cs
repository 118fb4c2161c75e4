/*
 * Property attribute carrying two inspector flags, for an initialization button and a clear
 * button; both default to false and are set only at construction.
 */
using UnityEngine;

namespace SoltaVex.Core
{
	public class ScriptableObjectInspectorAttribute : PropertyAttribute
	{
		public ScriptableObjectInspectorAttribute(bool showInitializationButton = false, bool showClearButton = false)
		{
			ShowInitializationButton = showInitializationButton;
			ShowClearButton = showClearButton;
		}

		public bool ShowInitializationButton { get; private set; }
		public bool ShowClearButton { get; private set; }
	}
}
