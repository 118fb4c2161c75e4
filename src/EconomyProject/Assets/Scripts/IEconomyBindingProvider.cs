/// <summary>
/// A runtime object (UserData, a business, a character) whose [EconomySubscription] properties feed economy variables.
/// Its type and economy ID select the EconomyBindingProviderReference of the Economy asset it binds to.
/// </summary>
public interface IEconomyBindingProvider
{
	int GetEconomyID();
}
