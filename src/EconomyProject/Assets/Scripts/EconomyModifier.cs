/*
 * Describes a modifier that, while active, replaces its target variable's working value with the
 * result of a transformation equation. Activate stores an optional callback, registers the
 * modifier with the target and subscribes to the equation's change event; Deactivate reverses
 * these steps, and both raise the modifier's own change event. Apply asks the callback to fill
 * context values, then writes the equation's result to the target. FormatString renders a value by
 * display type, using the main service's format strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ProtoBuf;

using UnityEngine;
using SoltaVex.Core;

using SoltaVex.Services.Debugging;


public delegate void EconomyModifierEvaluationContextDelegate(EconomyModifier modifier, Dictionary<string, double> variableDictionary);

public class EconomyModifier : ScriptableObject, ISubAssetManager, IEconomyDependency
{
	public enum DisplayType
	{
		Raw = 0,
		Percent,
		XMultiplier,
		Duration,
		FullPercent
	}

	public EconomyModifierPriority priority;
	public event DependencyResultChangedDelegate onDependencyValueChanged;

	[SerializeField] private EconomyVariable _target;

	[SerializeField, EconomyDisplay("transformEquation")] private EconomyEquation _transformationEquation;

	[SerializeField] private DisplayType _displayType;

	private EconomyModifierEvaluationContextDelegate _onBuildEvaluationContext;

	private bool _active;

	/// <summary>
	/// One buffer is shared by every modifier and cleared on each Apply, so its contents are valid
	/// only during that call.
	/// </summary>
	private static Dictionary<string, double> _variableDictionary;

	public static EconomyModifier Create(string name)
	{
		EconomyModifier instance = ScriptableObject.CreateInstance<EconomyModifier>();
		instance.name = name;
		instance.hideFlags = HideFlags.HideInHierarchy;

		return instance;
	}

	public EconomyVariable target { get { return _target; } set { _target = value; } }
	public EconomyEquation transformationEquation { get { return _transformationEquation; } }
	public DisplayType displayType { get { return _displayType; } set { _displayType = value; } }
	/// <summary>
	/// Joins only the nonzero parts: 3725 seconds gives "1h 2min 5s", and zero gives an empty
	/// string.
	/// </summary>
	private static string ToReadableString(TimeSpan span)
	{
		string formatted = string.Format("{0}{1}{2}{3}",
				span.Duration().Days > 0 ? string.Format("{0:0}d ", span.Days) : string.Empty,
						 span.Duration().Hours > 0 ? string.Format("{0:0}h ", span.Hours) : string.Empty,
						 span.Duration().Minutes > 0 ? string.Format("{0:0}min ", span.Minutes) : string.Empty,
						 span.Duration().Seconds > 0 ? string.Format("{0:0}s", span.Seconds) : string.Empty);

		return formatted;     
	} 
	public string FormatString(double input)
	{
		switch(displayType)
		{
			case DisplayType.Percent:
				// Percent shows the change from 1, so 1.25 is formatted as 0.25; FullPercent also
				// takes the absolute value, so 0.75 becomes 0.25.
				return string.Format(EconomyService.main.percentDisplayStringFormat, input - 1);
			case DisplayType.FullPercent:
				return string.Format(EconomyService.main.fullPercentDisplayStringFormat, Math.Abs(input - 1));
			case DisplayType.XMultiplier:
				return string.Format(EconomyService.main.xMultiplierDisplayStringFormat, input);
			case DisplayType.Duration:
				// The int cast truncates fractional seconds.
				TimeSpan span = new TimeSpan(0, 0, 0, (int)input);
				return ToReadableString(span);
			case DisplayType.Raw:
				break;
		}

		// Raw, and any enum value not listed above, falls through to the raw format.
		return string.Format(EconomyService.main.rawDisplayStringFormat, input);
	}

	public IEnumerable<IEconomyDependency> dependencies { get { return referencedVariables.Cast<IEconomyDependency>(); } }
	public IEnumerable<EconomyVariable> referencedVariables { get { return transformationEquation.referencedEconomyVariables; } }
	public bool isActive { get { return _active; } }


	public void Activate(EconomyModifierEvaluationContextDelegate onBuildEvaluationContext = null)
	{
		_onBuildEvaluationContext = onBuildEvaluationContext;
		_active = true;
		RefreshActive();
	}

	public void Deactivate()
	{
		_onBuildEvaluationContext = null;
		_active = false;
		RefreshActive();
	}

	void RefreshActive()
	{
		if (isActive)
		{
			target.ActivateModifier(this);
			transformationEquation.onDependencyValueChanged += HandleDependencyChanged;

			if (onDependencyValueChanged != null)
			{
				onDependencyValueChanged(this);
			}
		}
		else
		{
			// On deactivation the change event fires first. The unsubscribe and the removal from
			// the target run inside a try, so a failure there is logged rather than thrown.
			if (onDependencyValueChanged != null)
			{
				onDependencyValueChanged(this);
			}

			try
			{
				transformationEquation.onDependencyValueChanged -= HandleDependencyChanged;
				target.DeactivateModifier(this);
			}
			catch(Exception e)
			{
				SoltaVex.Services.Debugging.Debug.LogError(_target.name + " throw an exception: " + e.ToString());
			}
		}
	}
	 
	void HandleDependencyChanged(IEconomyDependency dependency)
	{
		if (onDependencyValueChanged != null)
		{
			onDependencyValueChanged(this);
		}
	}

	internal void Apply()
	{
		_variableDictionary = _variableDictionary ?? new Dictionary<string, double>();
		_variableDictionary.Clear();

		if (_onBuildEvaluationContext != null)
		{
			_onBuildEvaluationContext(this, _variableDictionary);
		}

		// The result overwrites the target's working value directly.
		target._workingValue = _transformationEquation.EvaluateWorking(_variableDictionary);
	}
}
