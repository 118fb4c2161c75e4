// Stand-in for Unity's script messages (UnityEngine): finds Awake, Update and the rest on a script class by name, at any access level.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class MessageTable
    {
        internal sealed class Messages
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo Start;
            public MethodInfo FixedUpdate;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo OnDisable;
            public MethodInfo OnDestroy;
            public MethodInfo OnApplicationPause;
            public MethodInfo OnApplicationQuit;
        }

        private static readonly Dictionary<Type, Messages> _cache = new Dictionary<Type, Messages>();
        private static readonly object[] NoArgs = new object[0];

        public static Messages For(Type type)
        {
            lock (_cache)
            {
                Messages messages;
                if (!_cache.TryGetValue(type, out messages))
                {
                    messages = new Messages
                    {
                        Awake = FindMethod(type, "Awake", 0),
                        OnEnable = FindMethod(type, "OnEnable", 0),
                        Start = FindMethod(type, "Start", 0),
                        FixedUpdate = FindMethod(type, "FixedUpdate", 0),
                        Update = FindMethod(type, "Update", 0),
                        LateUpdate = FindMethod(type, "LateUpdate", 0),
                        OnDisable = FindMethod(type, "OnDisable", 0),
                        OnDestroy = FindMethod(type, "OnDestroy", 0),
                        OnApplicationPause = FindMethod(type, "OnApplicationPause", 1),
                        OnApplicationQuit = FindMethod(type, "OnApplicationQuit", 0)
                    };
                    _cache[type] = messages;
                }
                return messages;
            }
        }

        // The most derived instance method of that name and parameter count, public or not, declared below the engine's own classes.
        public static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length == parameterCount)
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        // Calls a message; an exception is logged, as Unity does, and the caller goes on.
        public static object Call(Object target, MethodInfo method, params object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args.Length == 0 ? NoArgs : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
            return null;
        }
    }
}
