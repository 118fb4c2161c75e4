// Stand-in for Unity's asset deserialization (UnityEngine): builds ScriptableObjects, prefabs and other assets from JSON files.
//
// The data format (one JSON file per asset; the file name less ".json" is the asset's path, e.g. "CoreSettings.asset.json";
// the name without extensions, "CoreSettings", is the asset's name):
//
// * ScriptableObject (and any other non-GameObject asset: Sprite, AudioClip, RuntimeAnimatorController, AssetBundleManifest...):
//   an object of its serialized fields by their C# names (a [FormerlySerializedAs] name works too), e.g.
//   { "$type": "BusinessData", "_name": "Bakery", "_cost": 10, "_icon": "bakery_icon", "_perks": [ { ... } ] }
//   - "$type" names the class (short name or full name) and is needed when the loader asks for a base class (or for any
//     class, as LoadAllAssets does); otherwise the class the caller asks for is used.
//   - A field not in the file keeps the class's own value; a field left null is filled as Unity never leaves it (strings
//     "", empty arrays and lists, [Serializable] classes new, references to engine objects a blank placeholder, but a
//     ScriptableObject's reference to another ScriptableObject stays null, as an unset one does in Unity).
//   - A reference to another asset is that asset's name (or path), looked up in the same bundle (or Resources folder),
//     then in the other loaded bundles and Resources. An unknown art name (Sprite, Texture2D, AudioClip, Material,
//     AnimationClip) gives a blank object of that name; "" or null gives null (then a placeholder, as above).
//   - A reference may also be written inline as an object: a ScriptableObject (with "$type" when the field's class is a
//     base class), or a prefab object (below) for a GameObject or component field.
//   - A [Serializable] class is a nested object ("$type" allowed for a subclass); a list or array is a JSON array; an enum
//     is its member name (or number); Vector2/Vector3/Color/Rect and other structs are objects of their fields or
//     properties ({"x":1,"y":2}, {"r":1,"g":1,"b":1,"a":1}).
//   - Keys that are not serialized fields may name a public settable property (e.g. "enabled", "anchoredPosition").
// * Prefab (a GameObject asset; a file named "*.prefab.json", or any object with "components" or "children"):
//   { "name": "BusinessCard", "active": true,
//     "components": { "BusinessCardDisplay": { "_title": "#Title", "_icon": "#Icon" }, "Animator": {} },
//     "children": [ { "name": "Title", "components": { "TextMeshProUGUI": { "text": "" } } },
//                   { "name": "Icon", "components": { "Image": {} } } ] }
//   - "components" maps a class name to its fields (as above); it may also be an array of objects with "$type" when an
//     object carries two components of one class. "Transform"/"RectTransform" set the object's own transform
//     ("localPosition", "anchoredPosition", "sizeDelta", ...). Every prefab object has a RectTransform unless its
//     components name "Transform".
//   - A reference inside the prefab is "#" (the prefab's root) or "#Path/To/Child" (a descendant by names); it gives that
//     object, or its component of the field's class.
//   - Loading a prefab as a component class gives that component of the root object.
// * Bundles and Resources: a bundle is a folder of such files (named like the bundle), or one JSON file holding a packed
//   bundle {"assets": {"<path>": <asset>, ...}}. Resources.Load reads the files under every folder named "Resources"
//   below Application.dataPath, by their path there without extensions ("Data/Settings/LootSettings").
// * AssetBundleManifest: { "$type": "AssetBundleManifest", "bundles": [ { "name": "data", "dependencies": [], "hash": "1" } ] }
//   as "AssetBundleManifest.json" in the manifest bundle's folder, or alone as the manifest bundle's file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Serialization;

namespace UnityEngine
{
    internal static class AssetLoader
    {
        private static readonly Dictionary<string, Type> _typesByName = new Dictionary<string, Type>();
        private static readonly Type[] ArtTypes = { typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(AudioClip), typeof(Material), typeof(AnimationClip) };

        private sealed class Context
        {
            public AssetStore store;
            public string assetName;
            public GameObject prefabRoot;
        }

        // Loads (once) the entry's asset; null when it is not, and does not carry, an object of the type.
        public static Object Load(AssetStore store, AssetStore.Entry entry, Type type)
        {
            if (type == null)
            {
                type = typeof(Object);
            }
            if (entry.loaded == null || entry.loaded._destroyed)
            {
                entry.loaded = null;
                JToken json = entry.Read();
                if (json == null)
                {
                    return null;
                }
                Context context = new Context { store = store, assetName = entry.assetName };
                if (IsPrefab(entry, json))
                {
                    entry.loaded = BuildPrefab((JObject)json, context, true);
                }
                else
                {
                    Type assetType = AssetType(json, type, entry.path);
                    if (assetType == null)
                    {
                        return null;
                    }
                    entry.loaded = CreateAsset(assetType, json as JObject, context, entry);
                }
            }
            return Adapt(entry.loaded, type);
        }

        private static bool IsPrefab(AssetStore.Entry entry, JToken json)
        {
            JObject obj = json as JObject;
            return obj != null && obj["$type"] == null
                && (entry.path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) || obj["components"] != null || obj["children"] != null);
        }

        // A prefab answers for itself, for its transform and for the components of its root.
        private static Object Adapt(Object loaded, Type type)
        {
            if (loaded == null || type.IsInstanceOfType(loaded))
            {
                return loaded;
            }
            GameObject go = loaded as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        private static Type AssetType(JToken json, Type requested, string path)
        {
            JObject obj = json as JObject;
            string typeName = obj == null ? null : (string)obj["$type"];
            if (typeName != null)
            {
                Type named = FindType(typeName, requested);
                if (named == null || !typeof(Object).IsAssignableFrom(named))
                {
                    Debug.LogError("Asset '" + path + "': \"$type\": \"" + typeName + "\" is not a known engine object class.");
                    return null;
                }
                return requested.IsAssignableFrom(named) ? named : null;
            }
            if (requested.IsAbstract || requested == typeof(Object) || typeof(Component).IsAssignableFrom(requested) || requested == typeof(GameObject))
            {
                return null;
            }
            return requested;
        }

        private static Object CreateAsset(Type type, JObject json, Context context, AssetStore.Entry entry)
        {
            Object asset;
            ScriptableObject so = null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                so = ScriptableObject.Construct(type);
                asset = so;
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            asset.name = context.assetName;
            if (entry != null)
            {
                // Known before its fields are read, so that assets that name each other find each other.
                entry.loaded = asset;
            }
            if (json != null)
            {
                Populate(asset, json, context, 0);
            }
            if (so != null)
            {
                SerializedFields.Fill(so);
                ObjectCloner.AfterDeserialize(so);
                so.SendCreated();
            }
            else
            {
                ObjectCloner.AfterDeserialize(asset);
            }
            return asset;
        }

        #region Prefabs

        private static GameObject BuildPrefab(JObject json, Context context, bool isAsset)
        {
            List<KeyValuePair<Component, JObject>> components = new List<KeyValuePair<Component, JObject>>();
            EngineLoop.BeginSuspend();
            try
            {
                GameObject root = BuildNode(json, null, context.assetName, isAsset, components);
                Context prefabContext = new Context { store = context.store, assetName = context.assetName, prefabRoot = root };
                foreach (KeyValuePair<Component, JObject> pair in components)
                {
                    Populate(pair.Key, pair.Value, prefabContext, 0);
                }
                foreach (KeyValuePair<Component, JObject> pair in components)
                {
                    if (!(pair.Key is Transform))
                    {
                        SerializedFields.Fill(pair.Key);
                    }
                }
                foreach (KeyValuePair<Component, JObject> pair in components)
                {
                    ObjectCloner.AfterDeserialize(pair.Key);
                }
                return root;
            }
            finally
            {
                EngineLoop.EndSuspend();
            }
        }

        private static GameObject BuildNode(JObject json, Transform parent, string defaultName, bool isAsset, List<KeyValuePair<Component, JObject>> components)
        {
            List<KeyValuePair<string, JObject>> declared = new List<KeyValuePair<string, JObject>>();
            JToken listed = json["components"];
            if (listed is JObject byName)
            {
                foreach (KeyValuePair<string, JToken> pair in byName)
                {
                    declared.Add(new KeyValuePair<string, JObject>(pair.Key, pair.Value as JObject ?? new JObject()));
                }
            }
            else if (listed is JArray array)
            {
                foreach (JToken item in array)
                {
                    JObject fields = item as JObject;
                    if (fields != null && fields["$type"] != null)
                    {
                        declared.Add(new KeyValuePair<string, JObject>((string)fields["$type"], fields));
                    }
                }
            }

            bool plainTransform = declared.Exists(d => d.Key == "Transform" || d.Key == "UnityEngine.Transform");
            string nodeName = (string)json["name"] ?? defaultName ?? "GameObject";
            GameObject go = new GameObject(nodeName, isAsset, !plainTransform);
            JToken active = json["active"];
            if (active != null && active.Type == JTokenType.Boolean)
            {
                go._activeSelf = (bool)active;
            }
            if (parent != null)
            {
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }

            foreach (KeyValuePair<string, JObject> pair in declared)
            {
                Type type = FindType(pair.Key, typeof(Component));
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogError("Prefab '" + nodeName + "': component class '" + pair.Key + "' is not known.");
                    continue;
                }
                Component component = typeof(Transform).IsAssignableFrom(type) ? go._transform : EngineLoop.AddComponent(go, type, false);
                if (component != null)
                {
                    components.Add(new KeyValuePair<Component, JObject>(component, pair.Value));
                }
            }

            if (json["children"] is JArray children)
            {
                foreach (JToken child in children)
                {
                    if (child is JObject childJson)
                    {
                        BuildNode(childJson, go._transform, null, isAsset, components);
                    }
                }
            }
            return go;
        }

        #endregion

        #region Fields

        private static void Populate(object target, JObject json, Context context, int depth)
        {
            Type type = target.GetType();
            HashSet<string> used = new HashSet<string> { "$type" };
            foreach (FieldInfo field in SerializedFields.Of(type))
            {
                JToken token = json[field.Name];
                string key = field.Name;
                if (token == null)
                {
                    foreach (FormerlySerializedAsAttribute former in field.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
                    {
                        if (json[former.oldName] != null)
                        {
                            key = former.oldName;
                            token = json[key];
                            break;
                        }
                    }
                }
                if (token == null)
                {
                    continue;
                }
                used.Add(key);
                field.SetValue(target, Convert(token, field.FieldType, context, depth, field.Name));
            }
            foreach (KeyValuePair<string, JToken> pair in json)
            {
                if (used.Contains(pair.Key) || pair.Key.StartsWith("$", StringComparison.Ordinal))
                {
                    continue;
                }
                PropertyInfo property = type.GetProperty(pair.Key, BindingFlags.Instance | BindingFlags.Public);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(target, Convert(pair.Value, property.PropertyType, context, depth, pair.Key));
                    continue;
                }
                FieldInfo plainField = type.GetField(pair.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (plainField != null && !plainField.IsInitOnly && !plainField.IsStatic && type.IsValueType)
                {
                    plainField.SetValue(target, Convert(pair.Value, plainField.FieldType, context, depth, pair.Key));
                    continue;
                }
                Debug.LogWarning("Asset '" + context.assetName + "': " + type.Name + " has no serialized field or settable property '" + pair.Key + "'.");
            }
        }

        private static object Convert(JToken token, Type type, Context context, int depth, string what)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            try
            {
                if (typeof(Object).IsAssignableFrom(type))
                {
                    return ConvertReference(token, type, context, depth);
                }
                if (type == typeof(string))
                {
                    return token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
                }
                if (type.IsEnum)
                {
                    return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, token.ToObject<long>());
                }
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    return token.ToObject(type);
                }
                if (type.IsArray || SerializedFields.IsList(type))
                {
                    Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    JArray array = token as JArray ?? new JArray(token);
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                    foreach (JToken item in array)
                    {
                        list.Add(Convert(item, elementType, context, depth, what));
                    }
                    if (!type.IsArray)
                    {
                        return list;
                    }
                    Array result = Array.CreateInstance(elementType, list.Count);
                    list.CopyTo(result, 0);
                    return result;
                }
                if (token is JObject obj && depth < SerializedFields.MaxDepth
                    && (type.IsValueType || SerializedFields.IsSerializableClass(type) || type.IsAbstract || obj["$type"] != null))
                {
                    Type actual = type;
                    if (obj["$type"] != null)
                    {
                        actual = FindType((string)obj["$type"], type);
                        if (actual == null || !type.IsAssignableFrom(actual))
                        {
                            Debug.LogError("Asset '" + context.assetName + "': '" + obj["$type"] + "' is not a kind of " + type.Name + " (" + what + ").");
                            return null;
                        }
                    }
                    if (actual.IsAbstract || actual.IsInterface)
                    {
                        Debug.LogError("Asset '" + context.assetName + "': " + what + " is of abstract class " + type.Name + "; name the class with \"$type\".");
                        return null;
                    }
                    object instance = Activator.CreateInstance(actual, true);
                    Populate(instance, obj, context, depth + 1);
                    ObjectCloner.AfterDeserialize(instance);
                    return instance;
                }
                return token.ToObject(type);
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                Debug.LogError("Asset '" + context.assetName + "': " + what + " = " + token.ToString(Newtonsoft.Json.Formatting.None) + " cannot be read as " + type.Name + ": " + e.Message);
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }

        private static Object ConvertReference(JToken token, Type type, Context context, int depth)
        {
            if (token is JObject inline)
            {
                if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
                {
                    Context inner = new Context { store = context.store, assetName = (string)inline["name"] ?? context.assetName };
                    return Adapt(BuildPrefab(inline, inner, true), type);
                }
                Type assetType = AssetType(inline, type, context.assetName);
                if (assetType == null)
                {
                    Debug.LogError("Asset '" + context.assetName + "': an inline " + type.Name + " needs \"$type\" naming a class of that kind.");
                    return null;
                }
                Context named = new Context { store = context.store, assetName = (string)inline["name"] ?? assetType.Name };
                return CreateAsset(assetType, inline, named, null);
            }
            if (token.Type != JTokenType.String)
            {
                Debug.LogError("Asset '" + context.assetName + "': a reference to a " + type.Name + " must be a name or an object, not " + token);
                return null;
            }
            string reference = (string)token;
            if (reference.Length == 0)
            {
                return null;
            }
            if (reference[0] == '#' && context.prefabRoot != null)
            {
                Transform found = reference.Length == 1 ? context.prefabRoot._transform : context.prefabRoot._transform.Find(reference.Substring(1));
                if (found == null)
                {
                    Debug.LogError("Prefab '" + context.prefabRoot.name + "': no child at '" + reference + "'.");
                    return null;
                }
                return Adapt(found._gameObject, type);
            }
            return Resolve(reference, type, context.store);
        }

        // An asset by name: the same store first, then the loaded bundles, then Resources; unknown art is a blank of that name.
        internal static Object Resolve(string reference, Type type, AssetStore store)
        {
            Object found = store == null ? null : store.Load(reference, type);
            if (found == null)
            {
                found = AssetBundle.LoadFromLoadedBundles(reference, type, store);
            }
            if (found == null)
            {
                found = Resources.Load(reference, type);
            }
            if (found != null)
            {
                return found;
            }
            if (type == typeof(Shader))
            {
                return Shader.Find(reference);
            }
            foreach (Type art in ArtTypes)
            {
                if (art == type)
                {
                    Object blank = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
                    blank.name = reference;
                    return blank;
                }
            }
            Debug.LogWarning("Asset reference '" + reference + "' (" + type.Name + ") was not found.");
            return null;
        }

        #endregion

        // A class by short or full name, preferring one of the wanted kind.
        internal static Type FindType(string name, Type wanted)
        {
            string key = name + "|" + wanted.FullName;
            lock (_typesByName)
            {
                Type cached;
                if (_typesByName.TryGetValue(key, out cached))
                {
                    return cached;
                }
                Type best = null;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = Array.FindAll(e.Types, t => t != null);
                    }
                    foreach (Type t in types)
                    {
                        if (t.FullName == name || t.Name == name || (t.FullName != null && t.FullName.Replace('+', '.') == name))
                        {
                            if (wanted.IsAssignableFrom(t))
                            {
                                best = t;
                                break;
                            }
                            if (best == null)
                            {
                                best = t;
                            }
                        }
                    }
                    if (best != null && wanted.IsAssignableFrom(best))
                    {
                        break;
                    }
                }
                _typesByName[key] = best;
                return best;
            }
        }
    }
}
