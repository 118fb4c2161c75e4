// Stand-in for Unity's serialization rules (UnityEngine): which fields are serialized, and the values Unity never leaves null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        // Unity stops serializing nested [Serializable] classes ten levels down.
        internal const int MaxDepth = 10;
        // How many levels of placeholder objects (a placeholder's own references, and theirs) are made.
        private const int MaxPlaceholderDepth = 10;

        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        [ThreadStatic]
        private static FillContext _context;

        private sealed class FillContext
        {
            // The engine objects being filled, outermost first: a reference back to one of them gets that object.
            public readonly List<Object> path = new List<Object>();
            public readonly HashSet<object> visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            public int placeholderDepth;
        }

        // The serialized instance fields of a type and its bases: public or [SerializeField], not static, readonly or [NonSerialized], of a type Unity serializes.
        public static FieldInfo[] Of(Type type)
        {
            lock (_fields)
            {
                FieldInfo[] result;
                if (_fields.TryGetValue(type, out result))
                {
                    return result;
                }
                List<FieldInfo> list = new List<FieldInfo>();
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                foreach (Type t in chain)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsSerialized(field))
                        {
                            list.Add(field);
                        }
                    }
                }
                result = list.ToArray();
                _fields[type] = result;
                return result;
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
            {
                return false;
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(field.FieldType);
        }

        public static bool IsSerializableType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(type.GetGenericArguments()[0]);
            }
            return IsSerializableElement(type);
        }

        private static bool IsSerializableElement(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsValueType)
            {
                return type.IsDefined(typeof(SerializableAttribute), false) || (type.Namespace != null && type.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal));
            }
            return IsSerializableClass(type);
        }

        public static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsArray && !type.ContainsGenericParameters
                && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        public static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        // Fills what a scene or asset would never leave null: strings, arrays, lists, [Serializable] classes, and
        // references to engine objects in the game's own classes (a blank placeholder of the field's type) but for an
        // asset's references to other assets.
        public static void Fill(Object target)
        {
            bool outermost = _context == null;
            if (outermost)
            {
                _context = new FillContext();
            }
            EngineLoop.BeginSuspend();
            try
            {
                _context.path.Add(target);
                FillObject(target, target, 0);
            }
            finally
            {
                _context.path.Remove(target);
                EngineLoop.EndSuspend();
                if (outermost)
                {
                    _context = null;
                }
            }
        }

        private static void FillObject(Object owner, object target, int depth)
        {
            if (!_context.visited.Add(target))
            {
                return;
            }
            foreach (FieldInfo field in Of(target.GetType()))
            {
                object value = field.GetValue(target);
                Type type = field.FieldType;
                if (value != null)
                {
                    if (!(value is Object) && !(value is IList) && !type.IsValueType && depth < MaxDepth && IsSerializableClass(value.GetType()))
                    {
                        FillObject(owner, value, depth + 1);
                    }
                    continue;
                }
                if (type == typeof(string))
                {
                    field.SetValue(target, string.Empty);
                }
                else if (type.IsArray)
                {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (IsList(type))
                {
                    field.SetValue(target, Activator.CreateInstance(type));
                }
                else if (typeof(Object).IsAssignableFrom(type))
                {
                    // The engine's own components leave their optional references empty, as in Unity, and so does an asset
                    // whose reference to another asset is unset.
                    if (field.DeclaringType.Assembly != typeof(Object).Assembly && !(owner is ScriptableObject && typeof(ScriptableObject).IsAssignableFrom(type)))
                    {
                        // Unity leaves an unassigned reference null. Here the script gets a blank
                        // object of the field's type instead, or an engine object already being
                        // filled that fits the type, and null only past the placeholder depth or
                        // for an abstract type.
                        field.SetValue(target, Placeholder(owner, type, field.Name));
                    }
                }
                else if (depth < MaxDepth && IsSerializableClass(type))
                {
                    object instance = Activator.CreateInstance(type, true);
                    field.SetValue(target, instance);
                    FillObject(owner, instance, depth + 1);
                }
            }
        }

        // A blank object of the type standing for what the scene or asset would have set.
        private static Object Placeholder(Object owner, Type type, string fieldName)
        {
            foreach (Object onPath in _context.path)
            {
                if (type.IsInstanceOfType(onPath))
                {
                    return onPath;
                }
            }
            if (_context.placeholderDepth >= MaxPlaceholderDepth || type.IsAbstract || type == typeof(Object))
            {
                return null;
            }

            Component ownerComponent = owner as Component;
            bool asAsset = ownerComponent == null || ownerComponent._gameObject._isAsset;
            Transform parent = ownerComponent == null ? null : ownerComponent.transform;

            _context.placeholderDepth++;
            try
            {
                if (type == typeof(GameObject))
                {
                    return NewPlaceholderObject(fieldName, asAsset, parent, false);
                }
                if (typeof(Component).IsAssignableFrom(type))
                {
                    bool rect = type == typeof(RectTransform) || parent is RectTransform || type.IsDefined(typeof(RequireComponent), true);
                    GameObject go = NewPlaceholderObject(fieldName, asAsset, parent, rect);
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        return type.IsInstanceOfType(go.transform) ? go.transform : null;
                    }
                    _context.path.Add(go);
                    try
                    {
                        return EngineLoop.AddComponent(go, type, true);
                    }
                    finally
                    {
                        _context.path.Remove(go);
                    }
                }
                if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    ScriptableObject so = ScriptableObject.Construct(type);
                    so.name = fieldName;
                    _context.path.Add(so);
                    try
                    {
                        FillObject(so, so, 0);
                    }
                    finally
                    {
                        _context.path.Remove(so);
                    }
                    so.SendCreated();
                    return so;
                }
                if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    return null;
                }
                Object blank = (Object)Activator.CreateInstance(type, true);
                blank.name = fieldName;
                return blank;
            }
            finally
            {
                _context.placeholderDepth--;
            }
        }

        private static GameObject NewPlaceholderObject(string name, bool asAsset, Transform parent, bool rect)
        {
            // The placeholder is linked straight under the owner's transform, without SetParent,
            // so it counts in the owner's childCount, GetChild and Find results. Unity adds no
            // such objects.
            GameObject go = new GameObject(name, asAsset, rect || parent is RectTransform);
            if (parent != null)
            {
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            return go;
        }
    }
}
