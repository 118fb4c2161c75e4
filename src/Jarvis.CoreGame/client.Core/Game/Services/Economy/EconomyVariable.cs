using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// EconomyVariable holds either a stored value, or subscribes to a property on an EconomyBindingProvider, and calculates
/// a working value based on EconomyModifier objects.
/// </summary>
public class EconomyVariable : ScriptableObject, IEconomyDependency, IEconomyEvaluable, IEconomyBindable {

    #region SerializedData
    // The parent economy that this variable belongs to.
    [HideInInspector]
    [SerializeField]
    Economy _economy;
    #endregion SerializedData

    #region WorkingData
    // The value of the variable that the EconomyModifier objects work against and modify.
    // Modifiers cannot depend on each other in a cycle.
    internal double _workingValue;
    #endregion WorkingData

    #region InMemoryData
    [HideInInspector]
    [SerializeField]
    EconomyValueWrapper _baseValue;
    List<EconomyModifier> _activeModifiers = new List<EconomyModifier>();
    EconomyService _boundEconomyService;

    #endregion InMemoryData

    #region IEconomyDependency
    public event DependencyResultChangedDelegate onDependencyValueChanged;

    bool _isNotifying;
    #endregion IEconomyDependency

    public static EconomyVariable Create(Economy economy, string name, int baseValue) {
        var result = CreateInstance<EconomyVariable>();
        result.name = name;
        result._economy = economy;
        result._baseValue = new EconomyValueWrapper(baseValue);
        result.hideFlags = HideFlags.HideInHierarchy;

        return result;
    }

    public static EconomyVariable Create(Economy economy, string name, System.Reflection.PropertyInfo property, EconomyBindingProviderReference providerReference) {
        var result = CreateInstance<EconomyVariable>();
        result.name = name;
        result._economy = economy;
        result._baseValue = new EconomyValueWrapper(property, providerReference);
        result.hideFlags = HideFlags.HideInHierarchy;

        return result;
    }

    public EconomyValueWrapper baseValue {
        get {
            return _baseValue;
        }
    }

    public IEnumerable<IEconomyDependency> dependencies {
        get {
            return _activeModifiers.Cast<IEconomyDependency>();
        }
    }

    /// <summary>
    /// Rolls up variables which have been modified in the Working execution directly, for use as input into EconomyEquations.
    /// </summary>
    /// <param name="contextVariables">Can be safely ignored, it's here because interface</param>
    /// <param name="contextObjects">Never used by EconomyVariable</param>
    public double EvaluateWorking(Dictionary<string, double> contextVariables = null, Dictionary<string, double> contextObjects = null) {
        return _workingValue;
    }

    /// <summary>
    /// Rolls up variables as if they aren't modified at all.
    /// </summary>
    public double Evaluate() {
        return EconomyEvaluator.Evaluate(this, null, false);
    }

    internal void ResetWorkingValue() {
        _workingValue = _baseValue.ReadValue();
    }

    internal void ActivateModifier(EconomyModifier modifier) {
        _activeModifiers.Add(modifier);

        if (_boundEconomyService != null) {
            modifier.onDependencyValueChanged += HandleDependencyChanged;
        }
    }

    internal void DeactivateModifier(EconomyModifier modifier) {
        if (_boundEconomyService != null) {
            modifier.onDependencyValueChanged -= HandleDependencyChanged;
        }

        _activeModifiers.Remove(modifier);
    }

    public void Bind(EconomyService service) {
        foreach (var dependency in dependencies) {
            dependency.onDependencyValueChanged += HandleDependencyChanged;
        }

        _baseValue.onValueChanged += HandleValueChanged;
        _baseValue.Bind();

        _boundEconomyService = service;
    }

    public void Unbind(EconomyService service) {
        _baseValue.Unbind();
        _baseValue.onValueChanged -= HandleValueChanged;

        foreach (var dependency in dependencies) {
            dependency.onDependencyValueChanged -= HandleDependencyChanged;
        }

        _boundEconomyService = null;
    }

    void HandleValueChanged(EconomyValueWrapper baseValue) {
        InvokeDependencyValueChanged();
    }

    void HandleDependencyChanged(IEconomyDependency dependency) {
        InvokeDependencyValueChanged();
    }

    void InvokeDependencyValueChanged() {
        if (!_isNotifying) {
            _isNotifying = true;
            if (onDependencyValueChanged != null) {
                onDependencyValueChanged(this);
            }
            _isNotifying = false;
        }
    }
}
