using System;

namespace SoltaVex.DynamicPopTables
{
    /// <summary>
    /// Limits a TypeReference field to classes derived from (or equal to) the given base type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class TypeReferenceFilterAttribute : Attribute
    {
        private readonly Type _baseType;

        public TypeReferenceFilterAttribute(Type baseType)
        {
            _baseType = baseType;
        }

        public Type baseType { get { return _baseType; } }
    }
}
