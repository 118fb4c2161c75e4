// Stand-in for Unity's ScriptableObject (UnityEngine): a data object; created by CreateInstance or loaded from a JSON asset.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool _enableDispatched;

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        // A new instance with its serialized fields filled; it gets Awake and OnEnable, as in Unity.
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created because it is not a non-abstract ScriptableObject class.");
                return null;
            }
            ScriptableObject instance = Construct(type);
            EngineLoop.RegisterScriptableObject(instance);
            SerializedFields.Fill(instance);
            instance.SendCreated();
            return instance;
        }

        internal static ScriptableObject Construct(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            return instance;
        }

        // Awake then OnEnable, once the fields hold their values.
        internal void SendCreated()
        {
            MessageTable.Messages messages = MessageTable.For(GetType());
            MessageTable.Call(this, messages.Awake);
            if (!_destroyed && !_enableDispatched)
            {
                _enableDispatched = true;
                MessageTable.Call(this, messages.OnEnable);
            }
        }

        internal void SendDestroyed()
        {
            MessageTable.Messages messages = MessageTable.For(GetType());
            if (_enableDispatched)
            {
                _enableDispatched = false;
                MessageTable.Call(this, messages.OnDisable);
            }
            MessageTable.Call(this, messages.OnDestroy);
        }
    }
}
