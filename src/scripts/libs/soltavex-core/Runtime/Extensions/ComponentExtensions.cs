/*
 * Clones a component onto another GameObject by reflection. It adds a component of type T, or
 * reuses an existing one unless alwaysAdd is set. It then copies every instance field and every
 * writable property of the source's runtime type, public or not. It returns null when either
 * argument is null.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace SoltaVex.Core
{
	public static class ComponentExtensions
	{
		public static T CopyTo<T>(this T component, GameObject target, bool alwaysAdd) where T : Component
		{
			if (component == null || target == null) return null;

			T newComponent = null;

			if (alwaysAdd) newComponent = target.AddComponent<T>();
			else
			{
				newComponent = target.GetComponent<T>();

				if (newComponent == null) newComponent = target.AddComponent<T>();
			}

			Type type = component.GetType();
			var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

			FieldInfo[] fields = type.GetFields(flags);
			foreach (var field in fields)
			{
				field.SetValue(newComponent, field.GetValue(component));
			}

			var props = type.GetProperties(flags);
			foreach (var property in props)
			{
				// name is skipped so the target keeps its own GameObject's name.
				if (!property.CanWrite || property.Name == "name") continue;
				property.SetValue(newComponent, property.GetValue(component, null), null);
			}

			return newComponent;
		}
	}
}
