using System;

/// <summary>
/// A data asset (BusinessData, CharacterData) that stands for a runtime binding provider in the Economy asset.
/// GetEconomyBindingProvider is null until the provider exists; onBound tells when it does.
/// </summary>
public interface IEconomyBindingProviderContainer
{
	event Action<IEconomyBindingProviderContainer> onBound;

	IEconomyBindingProvider GetEconomyBindingProvider();
}
