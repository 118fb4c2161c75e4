using System;
using System.Reflection;
using UnityEngine;

namespace SoltaVex.DynamicPopTables
{
    /// <summary>
    /// A serializable reference to a class, kept by its type name (assembly-qualified or full name).
    /// </summary>
    [Serializable]
    public class TypeReference
    {
        [SerializeField]
        private string _typeName = string.Empty;

        private Type _type;

        /// <summary>
        /// The class named, or null if no name is set or no loaded assembly has it.
        /// </summary>
        public Type type
        {
            get
            {
                if (_type == null && !string.IsNullOrEmpty(_typeName))
                {
                    _type = Type.GetType(_typeName);

                    if (_type == null)
                    {
                        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            _type = assembly.GetType(_typeName);
                            if (_type != null)
                            {
                                break;
                            }
                        }
                    }
                }

                return _type;
            }
        }
    }
}
