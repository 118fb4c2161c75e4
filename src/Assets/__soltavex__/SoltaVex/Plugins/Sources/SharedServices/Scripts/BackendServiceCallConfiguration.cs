using System;

/// <summary>
/// Where the game's backend server is. The root address comes from the environment variable BACKEND_ROOT_URI when
/// it is set, otherwise it is the backend on this machine (<see cref="DEFAULT_ROOT_URI"/>). Calls are made to the
/// root address followed by the call's name, so the root always ends with a slash.
/// </summary>
public class BackendServiceCallConfiguration
{
	public const string ROOT_URI_VARIABLE = "BACKEND_ROOT_URI";
	public const string DEFAULT_ROOT_URI = "http://127.0.0.1:8640/";

	private static BackendServiceCallConfiguration _main;
	public static BackendServiceCallConfiguration main
	{
		get
		{
			if (_main == null)
			{
				string rootUri = Environment.GetEnvironmentVariable(ROOT_URI_VARIABLE);
				_main = new BackendServiceCallConfiguration(string.IsNullOrEmpty(rootUri) ? DEFAULT_ROOT_URI : rootUri);
			}
			return _main;
		}
	}

	private string _rootUri;
	public string rootUri { get { return _rootUri; } }

	public BackendServiceCallConfiguration(string rootUri)
	{
		_rootUri = rootUri.EndsWith("/") ? rootUri : rootUri + "/";
	}
}
