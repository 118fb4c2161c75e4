// Stand-in for Unity's Instantiate (UnityEngine): a deep copy of an object's hierarchy, references inside it pointing to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original._destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go != null || component != null)
            {
                return CloneHierarchy(original, go ?? component.gameObject, parent, worldPositionStays, position, rotation);
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            ScriptableObject so = original as ScriptableObject;
            if (so != null)
            {
                ScriptableObject copy = ScriptableObject.Construct(so.GetType());
                map[so] = copy;
                BeforeSerialize(so);
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                EngineLoop.RegisterScriptableObject(copy);
                AfterDeserialize(copy);
                copy.SendCreated();
                return copy;
            }

            // The copy shares every reference-type field, such as arrays, with the original,
            // unlike Unity, whose instantiated asset is independent of its source.
            Object asset = (Object)MemberwiseCloneMethod.Invoke(original, null);
            asset.AssignNewInstanceId();
            asset.name = original.name + "(Clone)";
            return asset;
        }

        private static Object CloneHierarchy(Object original, GameObject root, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> originals = new List<Component>();
            GameObject copyRoot;
            EngineLoop.BeginSuspend();
            try
            {
                copyRoot = CopyTree(root, null, map, originals);
                copyRoot.name = root.name + "(Clone)";
                foreach (Component source in originals)
                {
                    Component target = (Component)map[source];
                    if (!(source is Transform))
                    {
                        BeforeSerialize(source);
                        CopyFields(source, target, map);
                    }
                }
                foreach (Component source in originals)
                {
                    AfterDeserialize(map[source]);
                }

                Transform copyTransform = copyRoot._transform;
                if (position.HasValue)
                {
                    copyTransform.SetParent(parent, false);
                    copyTransform.position = position.Value;
                    copyTransform.rotation = rotation ?? Quaternion.identity;
                }
                else if (parent != null)
                {
                    if (worldPositionStays)
                    {
                        Vector3 worldPosition = root._transform.position;
                        Quaternion worldRotation = root._transform.rotation;
                        copyTransform.SetParent(parent, false);
                        copyTransform.position = worldPosition;
                        copyTransform.rotation = worldRotation;
                    }
                    else
                    {
                        copyTransform.SetParent(parent, false);
                    }
                }
                else
                {
                    copyTransform.position = root._transform.position;
                    copyTransform.rotation = root._transform.rotation;
                }
                EngineLoop.RefreshActivation(copyRoot);
            }
            finally
            {
                EngineLoop.EndSuspend();
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> originals)
        {
            GameObject copy = new GameObject(source.name, false, source._transform is RectTransform);
            copy._activeSelf = source._activeSelf;
            copy.hideFlags = source.hideFlags;
            copy._transform.CopyFrom(source._transform);
            map[source] = copy;
            map[source._transform] = copy._transform;
            originals.Add(source._transform);
            if (parent != null)
            {
                copy._transform._parent = parent;
                parent._children.Add(copy._transform);
            }
            foreach (Component component in source._components)
            {
                if (component is Transform || component._destroyed)
                {
                    continue;
                }
                Component target = (Component)Activator.CreateInstance(component.GetType(), true);
                EngineLoop.AttachComponent(copy, target);
                map[component] = target;
                originals.Add(component);
            }
            foreach (Transform child in source._transform._children)
            {
                CopyTree(child._gameObject, copy._transform, map, originals);
            }
            return copy;
        }

        // Copies the serialized fields, as Unity's serialization would: values by value, engine objects by reference (to the copy when copied).
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields.Of(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map, 0));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                // A null array, list or serializable-class value stays null in the copy, unlike
                // Unity's serializer, which has no null for these and gives an empty array or list
                // or a new instance.
                return null;
            }
            Object engineObject = value as Object;
            if (!ReferenceEquals(engineObject, null))
            {
                Object mapped;
                return map.TryGetValue(engineObject, out mapped) ? mapped : engineObject;
            }
            Type type = value.GetType();
            // A struct is returned whole, so an engine reference or list inside it is neither
            // remapped nor copied, unlike Unity, where such a reference points at the new copy.
            if (type.IsValueType || type == typeof(string))
            {
                return value;
            }
            if (type.IsArray)
            {
                Array array = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (SerializedFields.IsList(type))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth));
                }
                return copy;
            }
            if (depth < SerializedFields.MaxDepth && SerializedFields.IsSerializableClass(type))
            {
                BeforeSerialize(value);
                // The copy takes the value's runtime type, unlike Unity's serializer, which
                // rebuilds a field as its declared type without SerializeReference, so a subclass
                // instance loses its subclass there.
                object copy = Activator.CreateInstance(type, true);
                foreach (FieldInfo field in SerializedFields.Of(type))
                {
                    field.SetValue(copy, CopyValue(field.GetValue(value), map, depth + 1));
                }
                AfterDeserialize(copy);
                return copy;
            }
            return value;
        }

        private static void BeforeSerialize(object source)
        {
            ISerializationCallbackReceiver receiver = source as ISerializationCallbackReceiver;
            if (receiver == null)
            {
                return;
            }
            try
            {
                receiver.OnBeforeSerialize();
            }
            catch (Exception e)
            {
                Debug.LogException(e, source as Object);
            }
        }

        internal static void AfterDeserialize(object target)
        {
            ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
            if (receiver == null)
            {
                return;
            }
            try
            {
                receiver.OnAfterDeserialize();
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
            }
        }
    }
}
