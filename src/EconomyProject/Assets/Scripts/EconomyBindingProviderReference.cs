using System;
using UnityEngine;

/// <summary>
/// Stands, inside the Economy asset, for one runtime binding provider: the provider of type providerType whose
/// GetEconomyID() equals providerID. The EconomyService binds it when that provider registers, and the
/// EconomyValueWrappers subscribed to it then read the provider's properties.
/// The ID is the hash of the provider's name (GetEconomyID hashes the same name); the hash is computed at run
/// time, as string hashes differ between processes.
/// </summary>
public class EconomyBindingProviderReference : ScriptableObject
{
	// Name of the provider's class, e.g. "UserData", "Business", "Character"
	[SerializeField] private string _providerTypeName;
	// Name the provider's economy ID is made from, e.g. "UserData" or the name of a BusinessData/CharacterData
	[SerializeField] private string _providerName;

	private Type _providerType;
	private IEconomyBindingProvider _boundProvider;

	public event Action<EconomyBindingProviderReference> onBound;
	public event Action<EconomyBindingProviderReference> onUnbound;

	public Type providerType
	{
		get
		{
			if (_providerType == null && !string.IsNullOrEmpty(_providerTypeName))
			{
				_providerType = Type.GetType(_providerTypeName);
			}
			return _providerType;
		}
	}

	public int providerID { get { return (_providerName ?? string.Empty).GetHashCode(); } }

	public bool isBound { get { return _boundProvider != null; } }

	public IEconomyBindingProvider boundProvider { get { return _boundProvider; } }

	public void Bind(EconomyService service, IEconomyBindingProvider provider)
	{
		_boundProvider = provider;

		if (onBound != null)
		{
			onBound(this);
		}
	}

	public void Unbind()
	{
		// listeners still read the provider while they let go of it
		if (onUnbound != null)
		{
			onUnbound(this);
		}

		_boundProvider = null;
	}
}
