/*
 * Exception that carries the AssetSourceBase instance that raised it, exposed read-only through
 * source. Each constructor matches a base Exception constructor and stores the thrower alongside
 * the message or inner exception.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;


namespace SoltaVex.Core
{
	public class AssetSourceException : Exception
	{
		AssetSourceBase _source;

		public AssetSourceException(AssetSourceBase thrower) { _source = thrower; }
		public AssetSourceException(AssetSourceBase thrower, string message) : base(message) { _source = thrower; }
		public AssetSourceException(AssetSourceBase thrower, string message, Exception inner) : base(message, inner) { _source = thrower; }
		public AssetSourceException(AssetSourceBase thrower, SerializationInfo info, StreamingContext context) : base(info, context) { _source = thrower; }

		public AssetSourceBase source { get { return _source; } }
	}
}
