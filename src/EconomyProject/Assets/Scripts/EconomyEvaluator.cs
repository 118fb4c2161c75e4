/*
 * Computes the value of an economy node after walking its dependency graph. The public Evaluate
 * stores the target and fresh collection lists in static fields, which the private overload and
 * FetchDependencies then share. FetchDependencies gathers every reachable variable and, unless
 * skipped, every modifier. Collected variables are reset, active modifiers are applied in priority
 * order, and the target then computes its result from those working values.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

using UnityEngine;

public static class EconomyEvaluator
{
	/// <summary>
	/// Shared by every call; each public Evaluate call replaces these three fields before the
	/// private overload reads them.
	/// </summary>
	private static IEconomyEvaluable target;
	private static List<EconomyVariable> variables;
	private static List<EconomyModifier> modifiers;

	public static double Evaluate(IEconomyEvaluable evaluable, Dictionary<string,double> contextVariables = null, bool ignoreModifiers = false)
	{
		target = evaluable;
		variables = new List<EconomyVariable>();
		modifiers = new List<EconomyModifier>();

		return Evaluate(contextVariables, ignoreModifiers);
	}

	private static double Evaluate(Dictionary<string,double> contextVariables, bool ignoreModifiers)
	{
		EconomyVariable variable = target as EconomyVariable;
		if (variable != null)
		{
			variable.ResetWorkingValue();
		}

		// Variables are collected first and reset only afterwards, so every variable found starts
		// from a fresh working value before any modifier changes it.
		FetchDependencies(target, ignoreModifiers);

		foreach (var v in variables)
		{
			v.ResetWorkingValue();
		}

		// Sorts by rank, ascending, and puts modifiers with no priority last. For ranks 3 and 1, 3
		// - 1 = 2, so rank 1 runs first. Null against ranked gives 1 - 0 = 1, so the null one goes
		// after. Two nulls give 0.
		modifiers.Sort((EconomyModifier x, EconomyModifier y) => 
		{
			return (x.priority == null || y.priority == null) ? (x.priority == null ? 1 : 0) - (y.priority == null ? 1 : 0) : x.priority.rank - y.priority.rank;
		});

		foreach (var modifier in modifiers)
		{
			if (!modifier.isActive)
			{	
				continue;
			}
			
			modifier.Apply();
		}

		return target.EvaluateWorking(contextVariables, null);
	}

	/// <summary>
	/// Depth-first walk. The Contains checks add each node once, which also stops cycles. With
	/// ignoreModifiers set, modifiers are neither added nor walked into, so variables reachable
	/// only through a modifier are skipped.
	/// </summary>
	private static void FetchDependencies(IEconomyDependency evaluable, bool ignoreModifiers)
	{
		var dependencies = evaluable.dependencies;
		foreach (var dependency in dependencies)
		{
			var variable = dependency as EconomyVariable;
			var modifier = dependency as EconomyModifier;
			if (variable != null && !variables.Contains(variable))
			{
				variables.Add(variable);
				FetchDependencies(variable, ignoreModifiers);
			}

			if (!ignoreModifiers && modifier != null && !modifiers.Contains(modifier))
			{
				modifiers.Add(modifier);
				FetchDependencies(modifier, ignoreModifiers);
			}
		}
	}
}
