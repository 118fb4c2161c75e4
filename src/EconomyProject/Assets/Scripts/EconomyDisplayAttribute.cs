/*
 * Attaches a display name and optional context variable names to a serialized field, so a Unity
 * PropertyAttribute drawer can use them.
 */
using UnityEngine;

[System.AttributeUsage (System.AttributeTargets.Field)]
public class EconomyDisplayAttribute : PropertyAttribute
{
    public EconomyDisplayAttribute(string displayName, params string[] contextVariables)
    {
        this.displayName = displayName;
        this.contextVariables = contextVariables;
    }

	public string displayName
	{
		get;
		private set;
	}

	public string[] contextVariables
	{
		get;
		private set;
	}
}
