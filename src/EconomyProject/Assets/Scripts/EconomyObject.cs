/*
 * Economy node that has no dependencies and a working value of zero. It reads its data from a
 * binding provider, which it gets from a container stored as a Unity object. Bind subscribes to
 * the provider's property-change events and relays each one as onDependencyValueChanged. If the
 * container has no provider yet, the subscription waits for its onBound event. Resolve reads a
 * named provider property through reflection, but only when that property is marked with
 * EconomySubscriptionAttribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
using System.Reflection;

using UnityEngine;

using SoltaVex.Services.Evaluation;

public class EconomyObject : ScriptableObject, IEconomyDependency, IEconomyEvaluable, IEconomyBindable
{
	public event DependencyResultChangedDelegate onDependencyValueChanged;

	[SerializeField, HideInInspector] private Economy _economy;
	[SerializeField, HideInInspector] private string _identifier;
	[SerializeField, HideInInspector] private UnityEngine.Object _bindingProviderContainer;

	/// <summary>
	/// Re-entrancy flag for InvokeOnValueChanged. While a notification is being sent, any nested
	/// change notification is dropped.
	/// </summary>
	private bool _isNotifying;

	public static EconomyObject Create(Economy e)
	{
		EconomyObject instance = ScriptableObject.CreateInstance<EconomyObject>();
		instance._economy = e;
		instance.hideFlags = HideFlags.HideInHierarchy;

		return instance;
	}

	public string identifier { get { return _identifier; } set { _identifier = value; } }
	public UnityEngine.Object bindingProviderContainer { get { return _bindingProviderContainer; } set { _bindingProviderContainer = value; } }

	/// <summary>
	/// Always returns 0 whatever context is passed. Values from the provider come only through
	/// Resolve.
	/// </summary>
	public double EvaluateWorking(Dictionary<string,double> contextVariables = null , Dictionary<string,double> contextObjects = null)
	{
		return 0;
	}
	
	public double Evaluate()
	{
		return EconomyEvaluator.Evaluate(this);
	}

	/// <summary>
	/// A new empty list on every read, so the evaluator collects nothing from this node.
	/// </summary>
	public IEnumerable<IEconomyDependency> dependencies { get { return new List<IEconomyDependency>(); } } 

	public void Bind(EconomyService service)
	{
		IEconomyBindingProviderContainer container = bindingProviderContainer as IEconomyBindingProviderContainer;
		IEconomyBindingProvider bindingProvider = container.GetEconomyBindingProvider();
		if (bindingProvider != null)
		{
			ListenForChanges(bindingProvider);
		}
		else
		{
			// Set to null first so the lambda can refer to itself and unsubscribe. That makes the
			// handler run once, on the first onBound after binding.
			Action<IEconomyBindingProviderContainer> bind = null;
			bind = (providerContainer) => 
			{
				providerContainer.onBound -= bind;
				ListenForChanges(providerContainer.GetEconomyBindingProvider());
			};

			container.onBound += bind;
		}
	}

	/// <summary>
	/// A provider that does not implement INotifyPropertyChanged gets no subscription, and its
	/// changes are never relayed.
	/// </summary>
	void ListenForChanges(IEconomyBindingProvider provider)
	{
		Type provider_type = provider.GetType();
		if (typeof(INotifyPropertyChanged).IsAssignableFrom(provider_type))
		{
			(provider as INotifyPropertyChanged).PropertyChanged += HandlePropertyChanged;
		}
	}

	/// <summary>
	/// Detaches only if the container has a provider at this moment.
	/// </summary>
	public void Unbind(EconomyService service)
	{
		IEconomyBindingProviderContainer container = bindingProviderContainer as IEconomyBindingProviderContainer;
		IEconomyBindingProvider bindingProvider = container.GetEconomyBindingProvider();
		if (bindingProvider != null)
		{
			INotifyPropertyChanged notifier = bindingProvider as INotifyPropertyChanged;
			if (notifier != null)
			{
				notifier.PropertyChanged -= HandlePropertyChanged;
			}
		}		
	}

	void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		InvokeOnValueChanged();
	}

	void InvokeOnValueChanged()
	{
		if (_isNotifying)
		{
			return;
		}
		_isNotifying = true;

		if (onDependencyValueChanged != null)
		{
			onDependencyValueChanged(this);
		}

		_isNotifying = false;
	}


	public double Resolve(string variableIdentifier)
	{
		IEconomyBindingProviderContainer container = bindingProviderContainer as IEconomyBindingProviderContainer;
		IEconomyBindingProvider bindingProvider = container.GetEconomyBindingProvider();
		double result = 0;
		if (bindingProvider != null)
		{
			Type providerType = bindingProvider.GetType();
			PropertyInfo propertyInfo = providerType.GetProperty(variableIdentifier);
			if (propertyInfo != null && Attribute.IsDefined(propertyInfo, typeof(EconomySubscriptionAttribute)))
			{
				result = Convert.ToDouble(propertyInfo.GetValue(bindingProvider, null));
			}
		}
		return result;
	}
}
