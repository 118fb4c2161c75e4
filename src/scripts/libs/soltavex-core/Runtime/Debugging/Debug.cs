namespace SoltaVex.Services.Debugging
{
	/// <summary>
	/// The game's logging entry point. Every message is handed on to UnityEngine.Debug, so that
	/// it is printed and raised through Application.logMessageReceived as Unity does.
	/// A context object only selects the object in the editor, so it is not carried on.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			UnityEngine.Debug.Log(ToText(message));
		}

		public static void Log(object message, UnityEngine.Object context)
		{
			UnityEngine.Debug.Log(ToText(message));
		}

		public static void LogWarning(object message)
		{
			UnityEngine.Debug.LogWarning(ToText(message));
		}

		public static void LogWarning(object message, UnityEngine.Object context)
		{
			UnityEngine.Debug.LogWarning(ToText(message));
		}

		public static void LogError(object message)
		{
			UnityEngine.Debug.LogError(ToText(message));
		}

		public static void LogError(object message, UnityEngine.Object context)
		{
			UnityEngine.Debug.LogError(ToText(message));
		}

		public static void LogFormat(string format, params object[] args)
		{
			UnityEngine.Debug.Log(Format(format, args));
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			UnityEngine.Debug.LogWarning(Format(format, args));
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			UnityEngine.Debug.LogError(Format(format, args));
		}

		static string ToText(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		static string Format(string format, object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return format;
			}
			return string.Format(format, args);
		}
	}
}
