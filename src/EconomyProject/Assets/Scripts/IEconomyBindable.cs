/// <summary>
/// An item of the Economy asset that hooks itself up to the running EconomyService while that service is enabled.
/// </summary>
public interface IEconomyBindable
{
	void Bind(EconomyService service);

	void Unbind(EconomyService service);
}
