/// <summary>
/// Immutable pairing of a UserData.Currency type with a double amount, set once in the constructor
/// and exposed through read-only properties.
/// </summary>
public class CurrencyOffset
{
    private UserData.Currency _currencyType;
    private double _amount;

    public CurrencyOffset(UserData.Currency currencyType, double amount)
    {
        _currencyType = currencyType;
        _amount = amount;
    }

    public UserData.Currency currencyType
    {
        get { return _currencyType; }
    }
	
	public double amount
    {
        get { return _amount; }
    }
}
