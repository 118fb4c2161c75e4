// Stand-in for the ironSource mediation SDK (global namespace): an error the SDK reports, with its code and description.
public class IronSourceError
{
    private readonly int _code;
    private readonly string _description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        _code = errorCode;
        _description = errorDescription;
    }

    public int getCode()
    {
        return _code;
    }

    public string getDescription()
    {
        return _description;
    }

    public override string ToString()
    {
        return _code + " : " + _description;
    }
}
