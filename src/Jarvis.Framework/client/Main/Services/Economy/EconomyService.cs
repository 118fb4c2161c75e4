using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using UnityEngine;
using SoltaVex.Core;
using SoltaVex.Frameworks.Rawhide;
using Parsley;
using SoltaVex.Services.Debugging;
using Debug = SoltaVex.Services.Debugging.Debug;

/// <summary>
/// Collects the globally registered EconomyElement objects in-game and exposes framework dependencies.
/// </summary>
public class EconomyService : MonoBehaviour, IRawhideEquationContext {
    /// <summary>
    /// Static reference for all to use
    /// </summary>
    private static EconomyService _main;
    [WeakReference]
    [SerializeField]
    private AssetReferenceEconomy _economy;
    /// <summary>
    /// Rounds to a whole number: 80.4 shows as "80".
    /// </summary>
    private string _rawDisplayStringFormat = "{0:F0}";
    /// <summary>
    /// The % specifier multiplies by 100: 0.8 shows as "+80 %".
    /// </summary>
    private string _percentDisplayStringFormat = "+{0:##0 %}";
    /// <summary>
    /// 0.8 shows as "80%".
    /// </summary>
    private string _fullPercentDisplayStringFormat = "{0:##0%}";
    /// <summary>
    /// 1.5 shows as "x 1.5", and 2 shows as "x 2".
    /// </summary>
    private string _xMultiplierDisplayStringFormat = "x {0:0.#}";
    /// <summary>
    /// Gets the EconomyService singleton
    /// </summary>
    public static EconomyService main {
        get {
            return _main;
        }
        // All queued providers are registered before refreshing, so a listener that spans several
        // queued providers fires once with all of them present.
        private set {
            _main = value;

            foreach (var provider in _bindingProvidersToBeRegisteredOnEnable) {
                _main._RegisterEconomyProvider(provider);
            }
            _bindingProvidersToBeRegisteredOnEnable.Clear();

            RefreshBindingListeners();
        }
    }

    #region Registration
    /// <summary>
    /// List off providers to be registered and bound by EconomyService main when it is enabled.
    /// They will be bound in order of the list, so the list order could be significant if there 
    /// are interdependencies. Once the EconomyService main has been declared and registered these,
    /// the list will be cleared.
    /// </summary>
    private static List<IEconomyBindingProvider> _bindingProvidersToBeRegisteredOnEnable = new List<IEconomyBindingProvider>();

    /// <summary>
    /// Definition of binding listeners... This system is to support parallel initializiation
    /// of dependency services at runtime. Rather than require one to be statically initialized
    /// before the others, they may petition the EconomyService to be called back when the 
    /// referenced global economy item bindings have been fulfilled.
    /// Note that equations and anything else dependent should call back with all of their 
    /// EconomyBindingProviders that they listen to (and don't expand the list at runtime), 
    /// because they are intended to be reusable and this is a one shot behavior. If you want it
    /// to call back again, create a new one.
    /// </summary>
    private static Dictionary<List<IEconomyBindingProvider>, Action<List<IEconomyBindingProvider>>> _bindingListeners =
        new Dictionary<List<IEconomyBindingProvider>, Action<List<IEconomyBindingProvider>>>();

    /// <summary>
    /// Defers registration of the EconomyBindingProvider until the EconomyService informs us it is ready.
    /// </summary>
    public static void RegisterEconomyProvider(IEconomyBindingProvider provider) {

        // Either test routes the provider into the queue. Unity's == also treats a destroyed
        // service as null.
        if (_main == null || object.Equals(_main, null)) {
            _bindingProvidersToBeRegisteredOnEnable.Add(provider);
        } else {
            _main._RegisterEconomyProvider(provider);
            // Only registration can complete a listener. Unregistering never refreshes, because
            // fired listeners are already gone.
            RefreshBindingListeners();
        }
    }
    /// <summary>
    /// Defers unregistration of the EconomyBindingProvider until the EconomyService informs us it is ready.
    /// </summary>
    public static void UnregisterEconomyProvider(IEconomyBindingProvider provider) {

        if (_main == null || object.Equals(_main, null)) {
            // With no service yet, unregistering just drops the provider from the queue. Nothing
            // happens if it was never queued.
            _bindingProvidersToBeRegisteredOnEnable.Remove(provider);
        } else {
            _main._UnregisterEconomyProvider(provider);
        }
    }
    /// <summary>
    /// Request callback when the providers listened to are bound.
    /// Note that equations and anything else dependent should call back with all of their 
    /// EconomyBindingProviders that they listen to (and don't expand the list at runtime), 
    /// because they are intended to be reusable and this is a one shot behavior. If you want it
    /// to call back again, create a new one.
    /// </summary>
    public static void ListenForProviderBindings(List<IEconomyBindingProvider> providers, Action<List<IEconomyBindingProvider>> onBound) {
        // The key is the list instance itself, so passing the same list twice throws, and an equal
        // but separate list counts as a new listener. The callback does not run here. It runs on
        // the next refresh, even if every provider is already bound.
        _bindingListeners.Add(providers, onBound);
    }

    /// <summary>
    /// Fire the listeners whose bindings are now fulfilled
    /// </summary>
    static void RefreshBindingListeners() {
        if (_main == null) {
            return;
        }

        // Fired keys are removed only after the loop, because changing the dictionary during
        // enumeration throws. For the same reason, a callback must not add or remove listeners
        // while it is being fired.
        var boundKeys = new List<List<IEconomyBindingProvider>>();
        foreach (var listener in _bindingListeners) {
            // A listener fires only when every provider in its list is a value in
            // _economyProviders. Providers without a matching reference are never stored there, so
            // a list containing one never fires. An empty list fires on the first refresh.
            if (listener.Key.All(provider => _main._economyProviders.Values.Contains(provider))) {
                listener.Value(listener.Key);

                boundKeys.Add(listener.Key);
            }
        }
        foreach (var key in boundKeys) {
            _bindingListeners.Remove(key);
        }
    }

    /// <summary>
    /// Is the specified EconomyBindingProvider registered?
    /// </summary>
    public static bool IsRegistered(IEconomyBindingProvider provider) {
        // Queued providers count as registered even though they are not bound yet. Once main
        // exists, only providers that found a reference count.
        return _bindingProvidersToBeRegisteredOnEnable.Contains(provider) || (_main != null && _main._economyProviders.Values.Contains(provider));
    }
    #endregion

    /// <summary>
    /// Gets the EconomyInstance.
    /// </summary>
    public Economy economy {
        get {
            return _economy.asset;
        }
    }
    #region VariableSettings
    /// <summary>
    /// Gets the default formatting string for EconomyVariables which provide raw values.
    /// This is what the 80 in (80) is. Format this as a string, using {0} if it should
    /// include the pound sign ({} means insert, and 0 means the first item, default)...
    /// About half of our values use this method - as we have no good way to tag variables/
    /// default on the definition in numeric/percent/xMul format.
    /// </summary>
    public string rawDisplayStringFormat {
        get {
            return _rawDisplayStringFormat;
        }
    }
    /// <summary>
    /// Gets the default formatting string for EconomyVariables which provide percentages agnostic
    /// to method of application (e.g. they often use XMul for this even though Percentage is more apt).
    /// This is what the 80 is in (80% + 50%). Format this as a string, using 0-9 where appropriate: 0
    /// is what the number will show at, but we have plenty of places where we include # to show a 
    /// trailer even though this is not clear from the equations...
    /// </summary>
    public string percentDisplayStringFormat {
        get {
            return _percentDisplayStringFormat;
        }
    }
    /// <summary>
    /// Gets the default formatting string for EconomyVariables where we have explicit confidence 
    /// that their values represent percentages (e.g. they are part of a Percentage shop category).
    /// This is what the 80 is in (! 80% + 50%). Format this as a string, using 0-9 where appropriate: 0
    /// is what the number will show at, but we have plenty of places where we include # to show a 
    /// trailer even though this is not clear from the equations...
    /// </summary>
    public string fullPercentDisplayStringFormat {
        get {
            return _fullPercentDisplayStringFormat;
        }
    }
    /// <summary>
    /// Gets the default formatting string for EconomyVariables which provide multipliers.
    /// This is what the 80 is in (80x 50x). Format this as a string, using 0-9 where appropriate: 0
    /// is what the number will show at, but we have plenty of places where we include # to show a 
    /// trailer even though this is not clear from the equations...
    /// </summary>
    public string xMultiplierDisplayStringFormat {
        get {
            return _xMultiplierDisplayStringFormat;
        }
    }
    #endregion

    List<EconomyModifier> _economyModifiers = new List<EconomyModifier>();
    List<EconomyEquation> _economyEquations = new List<EconomyEquation>();

    Dictionary<string, EconomyVariable> _economyVariables = new Dictionary<string, EconomyVariable>();
    Dictionary<string, EconomyObject> _economyObjects = new Dictionary<string, EconomyObject>();
    Dictionary<EconomyBindingProviderReference, IEconomyBindingProvider> _economyProviders = new Dictionary<EconomyBindingProviderReference, IEconomyBindingProvider>();


    public void Initialize() { }

    #region Setup
    public void OnEnable() {
        // Setting main drains the queue and fires listeners before the variable and object
        // dictionaries below are filled. Callbacks running at that moment cannot resolve those
        // identifiers yet.
        main = this;

        foreach (var economyVariable in economy.variables) {
            // Add throws on a duplicate name. OnDisable removes these entries, so each enable must
            // be paired with a disable.
            _economyVariables.Add(economyVariable.name, economyVariable);
        }
        foreach (var subscribed in economy.subscribedObjects) {
            _economyObjects.Add(subscribed.identifier, subscribed);
        }

        // A null bindable is skipped with a warning, so the rest are still bound.
        foreach (var bindable in economy.bindableItems) {
            if (bindable != null) {
                bindable.Bind(this);
            } else {
                Debug.LogWarning("Bindable was null!");
            }
        }
    }

    public void OnDisable() {

        // Bindables are unbound before the variables and objects they may use are removed, which
        // reverses the order in OnEnable.
        foreach (var bindable in economy.bindableItems) {
            if (bindable != null) {
                bindable.Unbind(this);
            } else {
                Debug.LogWarning("Bindable was null!");
            }
        }


        foreach (var economyVariable in economy.variables) {
            _economyVariables.Remove(economyVariable.name);
        }
        foreach (var subscribed in economy.subscribedObjects) {
            _economyObjects.Remove(subscribed.identifier);
        }
    }

    public void EnableEquation(EconomyEquation equation) {
        // The guard keeps the list unique, but Bind runs on every call, so enabling twice binds
        // twice.
        if (!_economyEquations.Contains(equation)) {
            _economyEquations.Add(equation);
        }

        equation.Bind(this);
    }
    public void DisableEquation(EconomyEquation equation) {
        // Unbind runs even for an equation that was never enabled.
        equation.Unbind(this);

        if (_economyEquations.Contains(equation)) {
            _economyEquations.Remove(equation);
        }
    }

    private void _RegisterEconomyProvider(IEconomyBindingProvider provider) {
        EconomyBindingProviderReference reference = null;
        // If the economy asset is missing, no reference is found and the provider is silently
        // ignored.
        if (economy != null) {
            reference = economy.GetReferenceForProviderTypeAndID(provider.GetType(), provider.GetEconomyID());
        }

        if (reference != null) {
            // Add throws if this reference is already registered, for example when the same
            // provider registers twice or two providers share a type and ID.
            _economyProviders.Add(reference, provider);
            reference.Bind(this, provider);
        } else {
            // This provider has no corresponding reference. That's fine, it just means it wasn't added to the Economy instance.
        }
    }
    private void _UnregisterEconomyProvider(IEconomyBindingProvider provider) {
        EconomyBindingProviderReference reference = null;
        if (economy != null) {
            reference = economy.GetReferenceForProviderTypeAndID(provider.GetType(), provider.GetEconomyID());
        }

        if (reference != null) {
            reference.Unbind();
            _economyProviders.Remove(reference);
        }
    }

    public IEconomyBindingProvider GetEconomyProviderByTypeAndId(Type providerType, int providerID) {
        foreach (var key in _economyProviders.Keys) {
            // Type equality is exact, so a base or derived type will not match. This is a linear
            // scan over all registered references.
            if (key.providerID == providerID && key.providerType == providerType) {
                return _economyProviders[key];
            }
        }
        return null;
    }
    #endregion


    #region IRawhideEquationContext
    public event Action<IRawhideEquationContext, string> onAddVariable;
    public event Action<IRawhideEquationContext, string> onRemoveVariable;
    public event Action<IRawhideEquationContext, string> onAddObject;
    public event Action<IRawhideEquationContext, string> onRemoveObject;

    public double Resolve(string variableIdentifier) {
        // An unknown identifier throws KeyNotFoundException here, whereas GetEconomyVariable
        // returns null.
        return _economyVariables[variableIdentifier]._workingValue;
    }

    public double Resolve(string objectIdentifier, string variableIdentifier) {
        // An unknown object identifier also throws here.
        return _economyObjects[objectIdentifier].Resolve(variableIdentifier);
    }

    public IEnumerable<string> variableIdentifiers {
        get { return _economyVariables.Keys; }
    }

    public IEnumerable<string> objectIdentifiers {
        get { return _economyObjects.Keys; }
    }

    public EconomyVariable GetEconomyVariable(string variableIdentifier) {
        return _economyVariables.ContainsKey(variableIdentifier) ? _economyVariables[variableIdentifier] : null;
    }

    public EconomyObject GetEconomyObject(string objectIdentifier) {
        return _economyObjects.ContainsKey(objectIdentifier) ? _economyObjects[objectIdentifier] : null;
    }

    #endregion
}
