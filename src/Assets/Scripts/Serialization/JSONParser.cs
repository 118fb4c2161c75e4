/*
 * Converts GSObject graphs to and from a JSON-shaped tree of dictionaries, lists and primitives,
 * using tilde keys such as ~type, ~guid, ~refGuid, ~enum, ~dateTicks and ~null to mark special
 * values. Serializing gives each GSObject a fresh GUID the first time it is met and writes any
 * later encounter as a ~refGuid stub, so shared and cyclic references survive. Deserializing walks
 * the LitJson tree, creates each typed object and records it under its ~guid, but only queues its
 * members as PropertyAssignment entries. RootDeserialize applies that queue after the whole tree
 * is read, so a reference may name an object that appears later in the data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Linq;
using SoltaVex.ThirdParty.LitJson;

namespace SoltaVex.GenericStore
{
    public class JSONParser : IParser
    {
        /// <summary>
        /// Result of deserializing one JSON node: either a ready value or the ~refGuid of a
        /// GSObject that is looked up only when the assignments run.
        /// </summary>
        private class ReferenceOrValue
        {
            public object value;
            public string referenceGuid;
        }

        /// <summary>
        /// One deferred member write, queued during parsing and run by RootDeserialize once every
        /// ~guid has been registered.
        /// </summary>
        private class PropertyAssignment
        {
            public object target;
            public string propertyOrField;

            public ReferenceOrValue value;

            public void Assign(JSONParser parser)
            {
                GSObject gsObject = target as GSObject;
                // References are resolved here rather than in Deserialize; a guid that was never
                // registered makes the dictionary indexer throw KeyNotFoundException.
                object newValue = value.referenceGuid != null ? parser._deserializingObjectReferences[value.referenceGuid] : value.value;

                if(gsObject != null)
                {
                    // JSON arrays arrive as List<ReferenceOrValue>, so each element is resolved on
                    // its own before the list is handed over.
                    if(newValue is List<ReferenceOrValue>)
                    {
                        List<object> newObjects = new List<object>();
                        foreach (ReferenceOrValue item in newValue as List<ReferenceOrValue>)
                        {
                            object newObject = item.referenceGuid != null ? parser._deserializingObjectReferences[item.referenceGuid] : item.value;
                            newObjects.Add(newObject);
                        }

                        gsObject.SetListProperty(newObjects, propertyOrField);
                    }
                    else
                    {
                        gsObject.SetProperty(newValue, propertyOrField);
                    }
                }
                else
                {
                    // Other targets are written by reflection through a public field or property
                    // with exactly this name; if neither exists, nothing is written.
                    Type targetType = target.GetType();
                    FieldInfo field = targetType.GetField(propertyOrField);
                    PropertyInfo prop = targetType.GetProperty(propertyOrField);

                    if((field != null && typeof(IList).IsAssignableFrom(field.FieldType))
                        || (prop != null && typeof(IList).IsAssignableFrom(prop.PropertyType)))
                    {
                        IList list = Activator.CreateInstance(field.FieldType) as IList;
                        foreach(object item in (newValue as List<object>))
                        {
                            list.Add(item);
                        }

                        newValue = list;
                    }

                    // When both a field and a property match the name, both are written.
                    if(field != null)
                        field.SetValue(target, newValue);
                    if(prop != null)
                        prop.SetValue(target, newValue, null);
                }
            }
        }

        /// <summary>
        /// Deferred writes in the order they were queued; a member's value is parsed before its
        /// entry is added, so nested objects' members come before the member that holds them.
        /// </summary>
        List<PropertyAssignment> _propertiesToSet;

        /// <summary>
        /// Maps each ~guid to the object created for it; filled during parsing and read by Assign.
        /// </summary>
        Dictionary<string, GSObject> _deserializingObjectReferences;
        /// <summary>
        /// Maps each GSObject met in the current RootSerialize call to the GUID it was given;
        /// lookups use the type's Equals and GetHashCode.
        /// </summary>
        Dictionary<GSObject, string> _serializingObjectReferences;

        public GSObject RootDeserialize<T>(T data)
        {
            // Both state fields are replaced on every call, so nothing carries over from an
            // earlier document.
            _propertiesToSet = new List<PropertyAssignment>();
            _deserializingObjectReferences = new Dictionary<string, GSObject>();

            // The root is expected to be a ~type object; for an array or a scalar value the
            // as-cast yields null.
            GSObject deserializedObject = Deserialize(data as JsonData).value as GSObject;

            // Assignments must wait until parsing ends, because a ~refGuid may name an object that
            // is created further along in the tree.
            foreach(PropertyAssignment propertyAssignment in _propertiesToSet)
            {
                propertyAssignment.Assign(this);
            }

            return deserializedObject;
        }

        /// <summary>
        /// Deserializes a standard Json file
        /// </summary>
        /// <param name="data">The data parsed via LitJson</param>
        private ReferenceOrValue Deserialize(JsonData data)
        {
            if(data.IsObject)
            {
                IDictionary dictionary = (IDictionary)data;
                if(dictionary != null)
                {
                    // Tag checks run in this order, so a dictionary holding both ~dateTicks and
                    // ~type becomes a DateTime; for example {"~dateTicks": 0} gives
                    // DateTime.MinValue.
                    if(dictionary.Contains("~dateTicks"))
                    {
                        return new ReferenceOrValue()
                        {
                            value = new DateTime((Int64)(dictionary["~dateTicks"] as JsonData))
                        };
                    }
                    else if(dictionary.Contains("~null") && (bool)(dictionary["~null"] as JsonData))
                    {
                        // Reached only when ~null is true; {"~null": false} falls through to the
                        // later checks.
                        return new ReferenceOrValue()
                        {
                            value = null
                        };
                    }
                    // Deserialize the JSON Objects
                    else if(dictionary.Contains("~type"))
                    {
                        string type = (string)(dictionary["~type"] as JsonData);
                        // SerializeGSObject writes an assembly-qualified name here; a name that
                        // cannot be resolved gives null, IsAssignableFrom then returns false and
                        // the exception below is thrown.
                        Type constructedType = Type.GetType(type);

                        object deserializedJsonObject;
                        if(typeof(GSObject).IsAssignableFrom(constructedType))
                        {
                            deserializedJsonObject = GenericStore.instance.InstantiateType(constructedType);
                            // Registering before the members are parsed lets nested ~refGuid stubs
                            // point back at this object; a repeated ~guid makes Dictionary.Add
                            // throw ArgumentException.
                            _deserializingObjectReferences.Add((string)(dictionary["~guid"] as JsonData), deserializedJsonObject as GSObject);
                        }
                        else
                        {
                            throw new InvalidOperationException(string.Format("Unsupported type in data: {0}", type));
                        }

                        // Every other key becomes a queued assignment whose value is already
                        // parsed recursively but not yet written.
                        foreach(object key in dictionary.Keys)
                        {
                            if((string)key == "~type"
                                || (string)key == "~refGuid"
                                || (string)key == "~guid")
                            {
                                continue;
                            }

                            PropertyAssignment propertyAssignment = new PropertyAssignment
                            {
                                propertyOrField = (string)key,
                                target = deserializedJsonObject,
                                value = Deserialize(dictionary[key] as JsonData)
                            };

                            _propertiesToSet.Add(propertyAssignment);
                        }

                        return new ReferenceOrValue()
                        {
                            value = deserializedJsonObject
                        };
                    }
                    // Deserialize references
                    else if(dictionary.Contains("~refGuid"))
                    {
                        // Only the guid is kept here; Assign looks up the object later.
                        return new ReferenceOrValue()
                        {
                            referenceGuid = (string)(dictionary["~refGuid"] as JsonData)
                        };
                    }
                    else if(dictionary.Contains("~enum")
                        && dictionary.Contains("~enumValue"))
                    {
                        // Enum.Parse takes the member name that Serialize wrote with Enum.GetName,
                        // so ~enumValue "Red" maps back to the member named Red.
                        Type enumType = Type.GetType((string)(dictionary["~enum"] as JsonData));
                        string enumValue = (string)(dictionary["~enumValue"] as JsonData);

                        return new ReferenceOrValue()
                        {
                            value = Enum.Parse(enumType, enumValue)
                        };
                    }
                    // A plain object or dictionary, as SerializeObject and Serialize write it: its values by name, set as an object's are
                    else
                    {
                        // Its members are queued like those of any typed object, so they are
                        // filled in only when RootDeserialize runs the queue.
                        GSObject plainObject = new GSObject();
                        foreach(object key in dictionary.Keys)
                        {
                            _propertiesToSet.Add(new PropertyAssignment
                            {
                                propertyOrField = (string)key,
                                target = plainObject,
                                value = Deserialize(dictionary[key] as JsonData)
                            });
                        }

                        return new ReferenceOrValue()
                        {
                            value = plainObject.data
                        };
                    }
                }
            }
            else if(data.IsArray)
            {
                // Elements keep their ReferenceOrValue wrappers so that references inside arrays
                // can be resolved in Assign.
                List<ReferenceOrValue> list = new List<ReferenceOrValue>();
                foreach(object key in data)
                {
                    list.Add(Deserialize((JsonData)key));
                }

                return new ReferenceOrValue()
                {
                    value = list
                };
            }
            else if(data.IsBoolean)
            {
                return new ReferenceOrValue()
                {
                    value = (bool)data
                };
            }
            else if(data.IsReal)
            {
                // Reals come back as double and naturals as long, whatever numeric type was
                // serialized; an int 3 returns as 3L.
                return new ReferenceOrValue()
                {
                    value = (double)data
                };
            }
            else if(data.IsNatural)
            {
                return new ReferenceOrValue()
                {
                    value = (long)data
                };
            }
            else if(data.IsString)
            {
                return new ReferenceOrValue()
                {
                    value = (string)data
                };
            }

            // Is null
            return new ReferenceOrValue()
            {
                value = null
            };
        }

        public Dictionary<string, object> RootSerialize(GSObject gsObject)
        {
            // A fresh identity map for each root call, so GUIDs and stubs never refer across
            // separate outputs.
            _serializingObjectReferences = new Dictionary<GSObject, string>();
            
            return SerializeGSObject(gsObject);
        }

        private Dictionary<string, object> SerializeGSObject(GSObject gsObject)
        {
            // A GSObject already met in this pass is written only as a ~refGuid stub pointing at
            // its first full copy.
            if(_serializingObjectReferences.ContainsKey(gsObject))
            {
                return new Dictionary<string, object>
                {
                    { "~refGuid", _serializingObjectReferences[gsObject] }
                };
            }

            Dictionary<string, object> jsonResult = new Dictionary<string, object>();

            // A new random GUID is made on every serialization, so the same object gets different
            // ids on separate runs.
            string guid = Guid.NewGuid().ToString();
            jsonResult["~type"] = gsObject.GetType().AssemblyQualifiedName;
            jsonResult["~guid"] = guid;

            // The object is registered before its data is walked, so a member leading back to it
            // stops at the ContainsKey check instead of recursing forever. If A holds B and B
            // holds A, the output is A {~type, ~guid g1, child: B {~type, ~guid g2, parent:
            // {~refGuid g1}}}.
            _serializingObjectReferences.Add(gsObject, guid);
            Dictionary<string, object> serializedData = Serialize(gsObject.data);

            // Data keys are copied over the tag keys, so a data key named ~type or ~guid would
            // replace the tag.
            foreach(KeyValuePair<string, object> data in serializedData)
            {
                jsonResult[data.Key] = data.Value;
            }

            return jsonResult;
        }

        private Dictionary<string, object> SerializeObject(object obj)
        {
            Dictionary<string, object> jsonResult = new Dictionary<string, object>();
            Type type = obj.GetType();

            // Takes public instance fields not marked NonSerialized, plus any instance field,
            // public or not, that carries Unity's SerializeField; properties are ignored.
            IEnumerable<FieldInfo> fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .Where(field => (field.IsPublic && Attribute.GetCustomAttribute(field, typeof(NonSerializedAttribute)) == null)
                    || Attribute.GetCustomAttribute(field, typeof(SerializeField)) != null);

            foreach(FieldInfo field in fields)
            {
                // Field values are stored as they are, without going through Serialize.
                jsonResult[field.Name] = field.GetValue(obj);
            }

            return jsonResult;
        }

        protected Dictionary<string, object> Serialize(Dictionary<string, object> data)
        {
            Dictionary<string, object> serializedDictionary = new Dictionary<string, object>();

            foreach(KeyValuePair<string, object> keyPair in data)
            {
                // Lists are checked first, so any IList value, arrays included, becomes a
                // List<object> of converted items.
                if(keyPair.Value is IList)
                {
                    List<object> serializedList = new List<object>();
                    foreach(object obj in keyPair.Value as IList)
                    {
                        if(obj is Dictionary<string, object>)
                        {
                            serializedList.Add(Serialize(obj as Dictionary<string, object>));
                        }
                        else if(obj is GSObject)
                        {
                            serializedList.Add(SerializeGSObject(obj as GSObject));
                        }
                        else if(obj == null)
                        {
                            // Null list items become a ~null marker, which Deserialize turns back
                            // into null.
                            serializedList.Add(new Dictionary<string, object>
                            {
                                { "~null", true }
                            });
                        }
                        else if(!(obj is ValueType) && !(obj is string))
                        {
                            serializedList.Add(SerializeObject(obj));
                        }
                        else
                        {
                            // Inside lists, value types and strings are kept as they are, so enum
                            // and DateTime items get no tag here.
                            serializedList.Add(obj);
                        }
                    }

                    serializedDictionary[keyPair.Key] = serializedList;
                }
                else if(keyPair.Value is GSObject)
                {
                    serializedDictionary[keyPair.Key] = SerializeGSObject(keyPair.Value as GSObject);
                }
                else if(keyPair.Value is Enum)
                {
                    // Stores the enum's assembly-qualified type and member name so Deserialize can
                    // rebuild it with Type.GetType and Enum.Parse.
                    serializedDictionary[keyPair.Key] = new Dictionary<string, object>
                    {
                        { "~enum", keyPair.Value.GetType().AssemblyQualifiedName },
                        { "~enumValue", Enum.GetName(keyPair.Value.GetType(), keyPair.Value) }
                    };
                }
                else if(keyPair.Value is DateTime)
                {
                    // Only Ticks is kept, so Kind is not stored and the restored DateTime has Kind
                    // Unspecified.
                    serializedDictionary[keyPair.Key] = new Dictionary<string, object>
                    {
                        { "~dateTicks", ((DateTime)keyPair.Value).Ticks }
                    };
                }
                else if(keyPair.Value == null)
                {
                    // This check must come before the IsPrimitive test below, which calls GetType
                    // and would throw on null.
                    serializedDictionary[keyPair.Key] = new Dictionary<string, object>
                    {
                        { "~null", true }
                    };
                }
                else if(keyPair.Value.GetType().IsPrimitive || keyPair.Value is string)
                {
                    // Primitives and strings are written directly and come back through the
                    // matching JsonData type checks in Deserialize.
                    serializedDictionary[keyPair.Key] = keyPair.Value;
                }
                else
                {
                    // Any other value, reference type or struct, is flattened to its serializable
                    // fields by SerializeObject.
                    serializedDictionary[keyPair.Key] = SerializeObject(keyPair.Value);
                }
            }

            return serializedDictionary;
        }
    }
}
