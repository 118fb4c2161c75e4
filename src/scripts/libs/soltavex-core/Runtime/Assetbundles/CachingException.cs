namespace SoltaVex.Core
{
	/// <summary>
	/// Raised by an asset source when a bundle could not be loaded from the download cache.
	/// </summary>
	public class CachingException : AssetSourceException
	{
		public CachingException(AssetSourceBase thrower, string message) : base(thrower, message) { }
	}
}
