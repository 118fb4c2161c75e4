// Stand-in for ClassTypeReference for Unity as vendored by SoltaVex (SoltaVex.ThirdParty.TypeReferences): a serializable reference to a class, kept by its type name.
using System;
using UnityEngine;

namespace SoltaVex.ThirdParty.TypeReferences
{
    [Serializable]
    public sealed class ClassTypeReference
    {
        [SerializeField]
        private string _classRef = string.Empty;

        private Type _type;

        /// <summary>The class named by the serialized name (assembly-qualified or plain), or null if none is named or found.</summary>
        public Type Type
        {
            get
            {
                if (_type == null && !string.IsNullOrEmpty(_classRef))
                {
                    _type = Resolve(_classRef);
                }
                return _type;
            }
        }

        private static Type Resolve(string typeName)
        {
            Type type = Type.GetType(typeName);
            if (type != null)
            {
                return type;
            }

            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
