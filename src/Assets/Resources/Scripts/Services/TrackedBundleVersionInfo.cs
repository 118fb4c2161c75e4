/// <summary>
/// One released version of the game: its version name and its position in the release history.
/// </summary>
public class TrackedBundleVersionInfo {
	public string version;
	public int code;

	public TrackedBundleVersionInfo(string version, int code)
	{
		this.version = version;
		this.code = code;
	}
}
