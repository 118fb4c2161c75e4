// Stand-in for ClassTypeReference for Unity as vendored by SoltaVex (SoltaVex.ThirdParty.TypeReferences): limits which classes a ClassTypeReference field may name.
using System;

namespace SoltaVex.ThirdParty.TypeReferences
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public abstract class ClassTypeConstraintAttribute : Attribute
    {
        /// <summary>True if the class may be chosen: a concrete class unless a subclass says otherwise.</summary>
        public virtual bool IsConstraintSatisfied(Type type)
        {
            return type != null && type.IsClass && !type.IsAbstract;
        }
    }
}
