/// <summary>
/// Why a call to the backend failed: the server's own error, or the network's.
/// </summary>
public class BackendServiceCallError
{
	private string _errorDescription;
	public string errorDescription { get { return _errorDescription; } }

	public BackendServiceCallError(string errorDescription)
	{
		_errorDescription = errorDescription;
	}

	public override string ToString()
	{
		return _errorDescription;
	}
}
