/*
 * Tags a property with a display name, which is read back through the attribute's displayName
 * property.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Property)]
public class EconomySubscriptionAttribute : Attribute
{
	public EconomySubscriptionAttribute(string displayName)
	{
		this.displayName = displayName;
	}

	public string displayName { get; private set; }
}
