/*
 * Holds one economy's configuration as a Unity asset: variables, objects, equations, modifiers,
 * modifier priorities and binding-provider references, each kept in a serialized list hidden from
 * the inspector. The public properties hand out read-only views of these lists. The lookup methods
 * search the lists by name, identifier, or provider type and ID, and return null when nothing
 * matches. Modifier priorities are ranked by their position in the priority list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ProtoBuf;

using UnityEngine;
using UnityEngine.Assertions;

public class Economy : ScriptableObject
{
	[SerializeField, HideInInspector] private List<EconomyModifierPriority> _modifierPriorities = new List<EconomyModifierPriority>();
	[SerializeField, HideInInspector] private List<EconomyVariable> _auxVariables = new List<EconomyVariable>();
	[SerializeField, HideInInspector] private List<EconomyVariable> _subscribedPropertyVariables = new List<EconomyVariable>();
	[SerializeField, HideInInspector] private List<EconomyObject> _subscribedObjects = new List<EconomyObject>();
	[SerializeField, HideInInspector] private List<EconomyEquation> _storedEquations = new List<EconomyEquation>();
	[SerializeField, HideInInspector] private List<EconomyModifier> _storedModifiers = new List<EconomyModifier>();
	[SerializeField, HideInInspector] private List<EconomyBindingProviderReference> _bindingProviderReferences = new List<EconomyBindingProviderReference>();

	public IEnumerable<EconomyVariable> subscribedVariables { get { return _subscribedPropertyVariables.AsEnumerable(); } }
	public IEnumerable<EconomyObject> subscribedObjects { get { return _subscribedObjects.AsEnumerable(); } }
	/// <summary>
	/// Select wraps the list in an iterator, so callers can't cast the result back to the list and
	/// change it; the AsEnumerable views return the list object itself.
	/// </summary>
	public IEnumerable<EconomyVariable> auxVariables { get { return _auxVariables.Select(variable => variable); } }
	public IEnumerable<EconomyBindingProviderReference> bindingProviderReferences { get { return _bindingProviderReferences.Select(provider => provider); } }
	/// <summary>
	/// Subscribed variables come before auxiliary ones, so GetVariable returns the subscribed
	/// variable when two share a name.
	/// </summary>
	public IEnumerable<EconomyVariable> variables { get { return _subscribedPropertyVariables.Concat(_auxVariables); } }
	public IEnumerable<EconomyEquation> equations { get { return _storedEquations.AsEnumerable(); } }
	public IEnumerable<EconomyModifier> modifiers { get { return _storedModifiers.AsEnumerable(); } }
	public ReadOnlyCollection<EconomyModifierPriority> modifierPriorities { get { return _modifierPriorities.AsReadOnly(); } }

	public IEnumerable<IEconomyBindable> bindableItems { get { return variables.Cast<IEconomyBindable>().Concat(subscribedObjects.Cast<IEconomyBindable>()); } }

	public EconomyBindingProviderReference GetReferenceForProviderTypeAndID(Type providerType, int id)
	{
		// Null entries are skipped, and when several entries match, the first in list order wins.
		return _bindingProviderReferences.Where(reference => reference != null && reference.providerType == providerType && reference.providerID == id).FirstOrDefault();
	}

	public EconomyVariable GetVariable(string varRef)
	{
		return variables.Where(variable => variable.name == varRef).FirstOrDefault();
	}

	public EconomyObject GetObject(string objRef)
	{
		return subscribedObjects.Where(obj => obj.identifier == objRef).FirstOrDefault();
	}

	internal int GetPriorityRank(EconomyModifierPriority priority)
	{
		// Ranks are one-based: the first priority ranks 1, and a priority not in the list ranks 0
		// because IndexOf returns -1.
		return (_modifierPriorities.IndexOf(priority) + 1);
	}
}
