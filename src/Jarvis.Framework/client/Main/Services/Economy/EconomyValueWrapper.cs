using System;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A wrapper to allow EconomyVariables to store a value directly, or be hooked up to using a property on another class.
/// If the property implements INotifyPropertyChanged, it will assume its value is static and will not update the value
/// otherwise.
/// </summary>
[Serializable]
public class EconomyValueWrapper {

    public enum EconomyValueType {
        Stored,
        Property
    }

    // Type of value this wrapper holds.
    // If Stored, then _storedValue holds the actual value.
    // If Property, then _storedValue is not used, and the value is a boxed value held by a property on
    // the provider.
    [SerializeField]
    EconomyValueType _economyValueType;

    // The value of this wrapper, if it is of type Stored.
    [SerializeField]
    double _storedValue;

    // The provider to subscribe to, if this wrapper is of type Property.
    [SerializeField]
    EconomyBindingProviderReference _providerReference;
    // The name of the property on the bound provider that holds the value.
    // This is a string because Unity cannot serialize any other type.
    [SerializeField]
    string _propertyName;

    // Caching field to hold our property reference once it's fetched once.
    PropertyInfo _propertyCache;
    PropertyInfo _property {
        get {
            if (_propertyCache == null) {
                _propertyCache = _providerReference.providerType.GetProperty(_propertyName);
            }

            return _propertyCache;
        }
    }

    public event Action<EconomyValueWrapper> onValueChanged;

    public double storedValue {
        get {
            return _storedValue;
        }
    }
    public EconomyBindingProviderReference providerReference {
        get {
            return _providerReference;
        }
    }
            
    #region Constructors
    EconomyValueWrapper() { }
    public EconomyValueWrapper(int value) {
        SetAsConstant(value);
    }
    public EconomyValueWrapper(PropertyInfo property, EconomyBindingProviderReference providerReference) {
        SetAsPropertySubscription(property, providerReference);
    }
    #endregion

    public void SetAsConstant(double value) {
        _storedValue = value;

        _economyValueType = EconomyValueType.Stored;

        _providerReference = null;
        _propertyName = null;
        _propertyCache = null;
    }

    public void SetAsPropertySubscription(PropertyInfo property, EconomyBindingProviderReference providerReference) {
        _providerReference = providerReference;

        _propertyName = property.Name;
        _propertyCache = null;

        _economyValueType = EconomyValueType.Property;
        _storedValue = 0;
    }

    public void Bind() {
        if (!isPropertySubscription) {
            return;
        }

        if (_providerReference.isBound) {
            ListenForChanges();
        } else {
            Action<EconomyBindingProviderReference> bind = null;
            bind = reference => {
                _providerReference.onBound -= bind;
                ListenForChanges();
            };
            _providerReference.onBound += bind;
        }
    }

    void ListenForChanges() {

        if (typeof(INotifyPropertyChanged).IsAssignableFrom(_providerReference.providerType)) {
            (_providerReference.boundProvider as INotifyPropertyChanged).PropertyChanged += HandlePropertyChanged;
        }
    }

    public void Unbind() {
        if (!isPropertySubscription) {
            return;
        }

        if (_providerReference.isBound) {
            StopListeningForChanges();
        } else {
            Action<EconomyBindingProviderReference> unbind = null;
            unbind = reference => {
                _providerReference.onUnbound -= unbind;
                StopListeningForChanges();
            };
            _providerReference.onUnbound += unbind;
        }
    }

    void StopListeningForChanges() {
        if (typeof(INotifyPropertyChanged).IsAssignableFrom(_providerReference.providerType)) {
            (_providerReference.boundProvider as INotifyPropertyChanged).PropertyChanged -= HandlePropertyChanged;
        }
    }

    void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) {
        if (e.PropertyName == _propertyName) {
            InvokeOnValueChanged();
        }
    }

    public double ReadValue() {
        if (isPropertySubscription) {
            if (_providerReference.boundProvider == null) {
                return _storedValue;
            } else {
                return Convert.ToDouble(_property.GetValue(_providerReference.boundProvider, null));
            }
        } else {
            return _storedValue;
        }
    }

    public bool isPropertySubscription {
        get {
            return _economyValueType == EconomyValueType.Property;
        }
    }

    public void UpdateValue(double value) {
        if (isPropertySubscription) {
            if (_providerReference.boundProvider == null) {
                SetStoredValue(value);
            } else {

                _property.SetValue(_providerReference.boundProvider, Convert.ChangeType(value, _property.PropertyType), null);
            }
        } else {
            SetStoredValue(value);
        }
    }

    void SetStoredValue(double value) {
        _storedValue = value;
        InvokeOnValueChanged();
    }

    void InvokeOnValueChanged() {
        if (onValueChanged != null) {
            onValueChanged(this);
        }
    }
}
