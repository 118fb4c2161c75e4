/*
 * Wraps a compiled equation as a Unity sub-asset and ties it to the economy's service. Bind adds
 * the service as the equation's global variable context and subscribes to every non-null
 * referenced variable and object, so their change events are re-raised as this equation's own;
 * Unbind undoes both steps. EvaluateWorking binds lazily through the main service when needed,
 * then evaluates the equation against per-call dictionaries. Evaluate hands the work to the
 * economy evaluator instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

using SoltaVex.Frameworks.Rawhide;
using SoltaVex.Services.Evaluation;
using SoltaVex.Services.Debugging;


using UnityEngine;

using SoltaVex.Core;

public class EconomyEquation : ScriptableObject, ISubAssetManager, IEconomyDependency, IEconomyEvaluable, IEconomyBindable
{
	public event DependencyResultChangedDelegate onDependencyValueChanged;

	[SerializeField] private RawhideEquation _equation;

	private EconomyService _boundService;

	[SerializeField, HideInInspector] private List<EconomyVariable> _referencedEconomyVariables = new List<EconomyVariable>();
	[SerializeField, HideInInspector] private List<EconomyObject> _referencedEconomyObjects = new List<EconomyObject>();

	public static EconomyEquation Create(string name)
	{
		EconomyEquation instance = ScriptableObject.CreateInstance<EconomyEquation>();
		instance.name = name;
		// The equation starts from an empty source and is compiled at once, so it can be evaluated
		// before any text is set.
		instance._equation = RawhideEquation.Create(String.Empty);
		instance._equation.Recompile();
		instance.hideFlags = HideFlags.HideInHierarchy;

		return instance;
	}

	public RawhideEquation equation { get { return _equation; } }
	public IEnumerable<IEconomyDependency> dependencies { get { return referencedEconomyVariables.Cast<IEconomyDependency>().Concat(referencedEconomyObjects.Cast<IEconomyDependency>()); } }
	public IEnumerable<EconomyVariable> referencedEconomyVariables { get { return _referencedEconomyVariables.AsEnumerable(); } }
	public IEnumerable<EconomyObject> referencedEconomyObjects { get { return _referencedEconomyObjects.AsEnumerable(); } }

	public void OnDisable()
	{
		if (_boundService != null)
		{
			EconomyService.main.DisableEquation(this);
		}
	}

	public void OnDestroy()
	{
		GameObject.Destroy(_equation);
	}

	public double EvaluateWorking(Dictionary<string,double> contextVariables = null , Dictionary<string,double> contextObjects = null)
	{
		if (_boundService == null)
		{
			EconomyService.main.EnableEquation(this);
		}

		try
		{
			EvaluationContext evaluationContext = new EvaluationContext(contextVariables, contextObjects);
			// A missing equation yields 0 rather than an exception.
			double e = (_equation == null) ? 0 : _equation.Evaluate(evaluationContext);
			return e;
		}
		catch(Exception e)
		{
			// Any exception, including one for an identifier absent from the context dictionaries,
			// is reported to the user object when there is one, and the method returns 0 instead
			// of throwing.
			string message = this.name + " --> " + e.ToString();
			if (BaseGameController.instance.user != null)
			{
				BaseGameController.instance.user.ReportErrorOnce("EconomyEquation.EvaluateWorking", message);
			}
			return 0;
		}
		
	}

	public double Evaluate(Dictionary<string,double> contextVariables = null , bool ignoreModifiers = false)
	{
		// The ignoreModifiers flag is passed on to EconomyEvaluator, which produces the result.
		double result = EconomyEvaluator.Evaluate(this, contextVariables, ignoreModifiers);
		return result;
	}


	public void Bind(EconomyService service)
	{
		// A second Bind does nothing while the equation is bound, which keeps the handlers from
		// being subscribed twice.
		if (_boundService != null)
		{
			return;
		}

		_boundService = service;

		_equation.RegisterCommonFunctions();
		_equation.AddGlobalVariableContext(service);

		foreach (IEconomyDependency dependency in dependencies)
		{
			if (dependency != null)
			{
				dependency.onDependencyValueChanged += HandleDependencyChanged;
			}
			else
			{
				// A null dependency is logged with the equation's source and skipped, so the
				// remaining dependencies still get subscribed.
				string error = "Depency is missing for equation " + this.name + " --> " + _equation.name + " " + _equation.currentEquationSource;
				SoltaVex.Services.Debugging.Debug.LogError(error);
			}

		}
	}

	public void Unbind(EconomyService service)
	{
		if (_boundService == null)
		{
			return;
		}


		// Mirrors Bind: it drops the service context and unsubscribes the same dependencies, then
		// clears the bound service so that a later Bind or EvaluateWorking binds again.
		_equation.RemoveGlobalVariableContext(service);

		foreach (IEconomyDependency dependency in dependencies)
		{
			if (dependency != null)
			{
				dependency.onDependencyValueChanged -= HandleDependencyChanged;
			}
			else
			{
				string error = "Depency is missing for equation " + this.name + " --> " + _equation.ToString();
				SoltaVex.Services.Debugging.Debug.LogError(error);
			}

		}

		_boundService = null;
	}

	/// <summary>
	/// Re-raises any dependency change with this equation as the sender, so listeners see the
	/// equation as the source rather than the individual variable or object.
	/// </summary>
	void HandleDependencyChanged(IEconomyDependency dependency)
	{
		InvokeOnResultChanged();
	}

	void InvokeOnResultChanged()
	{
		if (onDependencyValueChanged != null)
		{
			onDependencyValueChanged(this);
		}
	}
	 

	/// <summary>
	/// Supplies the per-call dictionaries to the equation. Resolve uses the dictionary indexer, so
	/// an unknown identifier or a null dictionary throws, and EvaluateWorking turns that into 0.
	/// </summary>
	private class EvaluationContext : IRawhideEquationContext
	{
		public Dictionary<string,double> contextVariables;
		public Dictionary<string,double> contextObjects;

		public EvaluationContext(Dictionary<string,double> contextVariables, Dictionary<string,double> contextObjects)
		{
			this.contextVariables = contextVariables;
			this.contextObjects = contextObjects;
		}

		public double Resolve(string variableIdentifier)
		{
			return contextVariables[variableIdentifier];
		}

		public double Resolve(string objectIdentifier, string variableIdentifier)
		{
			return contextObjects[objectIdentifier];
		}

		public event Action<IRawhideEquationContext, string> onAddVariable;
		public event Action<IRawhideEquationContext, string> onRemoveVariable;
		public event Action<IRawhideEquationContext, string> onAddObject;
		public event Action<IRawhideEquationContext, string> onRemoveObject;

		public IEnumerable<string> variableIdentifiers
		{
			get
			{
				// A null dictionary reads as having no identifiers instead of throwing.
				return (contextVariables == null) ? Enumerable.Empty<string>() : contextVariables.Keys.AsEnumerable();
			}
		}

		public IEnumerable<string> objectIdentifiers
		{
			get
			{
				return (contextObjects == null) ? Enumerable.Empty<string>() : contextObjects.Keys.AsEnumerable();
			}
		}
	}


}
