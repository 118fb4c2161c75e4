// Stand-in for Unity's Debug (UnityEngine): logs to the console (errors to stderr) and raises Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object _lock = new object();

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, context);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, context);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, context);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), null);
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Emit(LogType.Exception, condition, exception.ToString(), context);
        }

        private static void Write(LogType type, object message, Object context)
        {
            string condition = message == null ? "Null" : message.ToString();
            Emit(type, condition, new StackTrace(2, false).ToString(), context);
        }

        /// <summary>
        /// The context object is passed in but never used here; in Unity it is kept with the
        /// message so that the editor's console can select that object.
        /// </summary>
        private static void Emit(LogType type, string condition, string stackTrace, Object context)
        {
            lock (_lock)
            {
                bool error = type == LogType.Error || type == LogType.Exception || type == LogType.Assert;
                string prefix = type == LogType.Log ? string.Empty : "[" + type + "] ";
                if (error)
                {
                    Console.Error.WriteLine(prefix + (type == LogType.Exception ? stackTrace : condition));
                }
                else
                {
                    Console.Out.WriteLine(prefix + condition);
                }
            }
            // As in Unity, logMessageReceived is raised on the frame loop's thread only.
            if (EngineLoop.isMainThread)
            {
                Application.RaiseLogMessage(condition, stackTrace, type);
            }
            else
            {
                EngineLoop.QueueOnMainThread(() => Application.RaiseLogMessage(condition, stackTrace, type));
            }
        }
    }
}
