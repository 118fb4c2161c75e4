using System.Collections.Generic;
using System;
using System.Reflection;
using System.Linq;
using SoltaVex.Services.Debugging;

namespace SoltaVex.Core
{

    /// <summary>
    /// Static helpers over System.Reflection for walking class hierarchies, finding subclasses,
    /// reading fields and invoking generic methods whose type argument is only known at runtime.
    /// </summary>
    public static class ReflectionUtils
    {

        /// <summary>
        /// Checks if the type "toCheck" is a subclass of a raw generic type "generic". Such as List in List<int>
        /// </summary>
        /// <returns><c>true</c>, if subclass of raw generic was ised, <c>false</c> otherwise.</returns>
        /// <param name="generic">Generic.</param>
        /// <param name="toCheck">To check.</param>
        public static bool IsSubclassOfRawGeneric(Type generic, Type toCheck)
        {
            // Only class types are accepted. Interfaces and value types throw here instead of
            // returning false.
            if (!toCheck.IsClass)
            {
                throw new ArgumentException("Type must be a class", "toCheck");
            }

            // The walk stops at object, so object itself is never compared, and a class that
            // matches nothing returns false after its last base class.
            while (toCheck != null && toCheck != typeof(object))
            {
                // Each generic level is reduced to its open definition, for example List<int>
                // becomes List<>. A closed type such as List<int> passed as "generic" therefore
                // never matches a generic level.
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return true;
                }

                toCheck = toCheck.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Gets the fields recursive.
        /// </summary>
        /// <returns>The fields recursive.</returns>
        /// <param name="t">T.</param>
        /// <param name="flags">Flags.</param>
        public static IEnumerable<FieldInfo> GetFieldsRecursive(Type t, BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
        {
            // Ends the recursion once BaseType runs out, and an initial null gives an empty
            // sequence.
            if (t == null)
            {
                return Enumerable.Empty<FieldInfo>();
            }

            // Fields are ordered most derived type first. DeclaredOnly in the default flags keeps
            // each level to its own fields. Without it, inherited non-private instance fields
            // would be listed again at every level below their declaring type.
            return t.GetFields(flags).Concat(GetFieldsRecursive(t.BaseType, flags));
        }


        /// <summary>
        /// Gets the subclasses of baseType declared in the assembly of baseType
        /// </summary>
        /// <param name="baseType">Base type. Must be a class</param>
        /// <returns>The subclasses, or an empty list if baseType is not a class</returns>
        public static List<System.Type> GetSubClasses(System.Type baseType)
        {
            // A non-class base type is logged and answered with an empty list rather than an
            // exception.
            if (baseType.IsClass)
            {
                // Only the assembly that declares baseType is scanned, so subclasses defined in
                // other assemblies are not returned.
                return GetSubclassesFromTypes(baseType.Assembly.GetTypes(), baseType);
            }

            Debug.LogError("[ReflectionUtils] Cannot check for subclasses of a non-class type");
            return new List<System.Type>();
        }

        /// <summary>
        /// Gets the sub classes.
        /// </summary>
        /// <returns>The sub classes.</returns>
        /// <param name="className">Class name.</param>
        public static List<System.Type> GetSubClasses(string className)
        {
            // throwOnError is true, so a name that does not resolve throws. A name that is not
            // assembly-qualified is only looked up in the calling assembly and the core library.
            return GetSubClasses(Type.GetType(className, true));
        }

        /// <summary>
        /// Gets the sub classes.
        /// </summary>
        /// <returns>The sub classes.</returns>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static List<System.Type> GetSubClasses<T>() where T : class
        {
            // The class constraint still admits interfaces. IsSubclassOf is false for every type
            // against an interface, so an interface T yields an empty list.
            return GetSubclassesFromTypes(typeof(T).Assembly.GetTypes(), typeof(T));
        }


        /// <summary>
        /// Gets the sub classes from assemblies.
        /// </summary>
        /// <returns>The sub classes from assemblies.</returns>
        /// <param name="baseType">Base type.</param>
        public static List<System.Type> GetSubClassesFromAssemblies(System.Type baseType, params Assembly[] assemblies)
        {
            if (baseType.IsClass)
            {

                List<System.Type> results = new List<System.Type>();
                // Results are appended in assembly order. An assembly passed twice contributes its
                // types twice.
                for (int i = 0; i < assemblies.Length; i++)
                {
                    // Assembly.GetTypes throws ReflectionTypeLoadException when any type fails to
                    // load. Nothing catches it here, so one such assembly ends the whole call.
                    results.AddRange(GetSubclassesFromTypes(assemblies[i].GetTypes(), baseType));
                }

                return results;
            }

            Debug.LogError("[ReflectionUtils] Cannot check for subclasses of a non-class type");
            return new List<System.Type>();
        }

        /// <summary>
        /// Gets the sub classes from assemblies.
        /// </summary>
        /// <returns>The sub classes from assemblies.</returns>
        /// <param name="className">Class name.</param>
        /// <param name="assemblies">Assemblies.</param>
        public static List<System.Type> GetSubClassesFromAssemblies(string className, params Assembly[] assemblies)
        {
            return GetSubClassesFromAssemblies(Type.GetType(className, true), assemblies);
        }

        /// <summary>
        /// Gets the sub classes from assemblies.
        /// </summary>
        /// <returns>The sub classes from assemblies.</returns>
        /// <param name="assemblies">Assemblies.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static List<System.Type> GetSubClassesFromAssemblies<T>(params Assembly[] assemblies) where T : class
        {
            // Unlike the Type overload there is no class check, so an interface T simply produces
            // an empty list.
            List<System.Type> results = new List<System.Type>();
            for (int i = 0; i < assemblies.Length; i++)
            {
                results.AddRange(GetSubclassesFromTypes(assemblies[i].GetTypes(), typeof(T)));
            }

            return results;
        }


        /// <summary>
        /// Gets the sub classes from all assemblies.
        /// </summary>
        /// <returns>The sub classes from all assemblies.</returns>
        /// <param name="baseType">Base type.</param>
        public static List<System.Type> GetSubClassesFromAllAssemblies(System.Type baseType)
        {
            if (baseType.IsClass)
            {
                // Only assemblies loaded at the moment of the call are scanned, and every type in
                // each one is tested.
                return GetSubClassesFromAssemblies(baseType, AppDomain.CurrentDomain.GetAssemblies());
            }

            Debug.LogError("[ReflectionUtils] Cannot check for subclasses of a non-class type");
            return new List<System.Type>();
        }

        /// <summary>
        /// Gets the sub classes from all assemblies.
        /// </summary>
        /// <returns>The sub classes from all assemblies.</returns>
        /// <param name="className">Class name.</param>
        public static List<System.Type> GetSubClassesFromAllAssemblies(string className)
        {
            // Unresolvable names throw, with the same lookup rules as the other string overloads.
            return GetSubClassesFromAllAssemblies(Type.GetType(className, true));
        }

        /// <summary>
        /// Gets the sub classes from all assemblies.
        /// </summary>
        /// <returns>The sub classes from all assemblies.</returns>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static List<System.Type> GetSubClassesFromAllAssemblies<T>() where T : class
        {
            return GetSubClassesFromAssemblies(typeof(T), AppDomain.CurrentDomain.GetAssemblies());
        }


        /// <summary>
        /// Gets the sub classes from types.
        /// </summary>
        /// <returns>The sub classes from types.</returns>
        /// <param name="allTypes">All types.</param>
        /// <param name="baseType">Base type.</param>
        public static List<System.Type> GetSubclassesFromTypes(System.Type[] allTypes, System.Type baseType)
        {
            List<System.Type> results = new List<System.Type>();

            for (int i = 0; i < allTypes.Length; i++)
            {
                // IsSubclassOf is strict and follows base classes only. For A, B : A and C : B,
                // baseType A gives B and C but not A, and implemented interfaces never count.
                if (allTypes[i].IsSubclassOf(baseType))
                {
                    results.Add(allTypes[i]);
                }
            }
            return results;
        }


        /// <summary>
        /// Calls the generic method methodName from a specific class and takes a generic parameter from the arguments of the method after providing it with the specific type parameter typeParameter. This only supports ONE method parameter type, which must also be the same type as specified in typeParameter.
        /// </summary>
        /// <param name="methodName">Method name.</param>
        /// <param name="classType">Class type.</param>
        /// <param name="typeParameter">Type parameter.</param>
        /// <param name="args">Arguments. The type MUST match typeParameter</param>
        /// <typeparam name="returnT">The 1st type parameter.</typeparam>
        public static returnT CallGenericUsingType<returnT>(string methodName, Type classType, Type typeParameter, object caller = null, object[] args = null)
        {
            if (args == null)
            {
                args = new object[]{ };
            }

            // GetMethods returns public methods only. The first generic definition with this name
            // and the same parameter count is taken, and First throws InvalidOperationException
            // when there is none. MakeGenericMethod supplies exactly one type argument, so methods
            // with more type parameters throw. Pass a null caller for static methods.
            MethodInfo method = classType.GetMethods().First(m => m.Name == methodName && m.IsGenericMethodDefinition && m.GetParameters().Length == args.Length).MakeGenericMethod(typeParameter);

            // Exceptions thrown by the target arrive wrapped in TargetInvocationException. A
            // return value of another type fails the cast.
            return (returnT)method.Invoke(caller, args);
        }



        /// <summary>
        /// Calls the generic method methodName from a specific class and takes a generic parameter from the arguments of the method after providing it with the specific type parameter typeParameter. This only supports ONE method parameter type, which must also be the same type as specified in typeParameter
        /// </summary>
        /// <param name="methodName">Method name.</param>
        /// <param name="classType">Class type. String form of this variable</param>
        /// <param name="typeParameter">Type parameter.</param>
        /// <param name="args">Arguments. The type MUST match typeParameter</param>
        /// <typeparam name="returnT">The 1st type parameter.</typeparam>
        public static returnT CallGenericUsingType<returnT>(string methodName, string classType, Type typeParameter, object caller = null, object[] args = null)
        {
            if (args == null)
            {
                args = new object[]{ };
            }
            // This lookup does not throw on an unknown name. It yields null, and the failure then
            // surfaces in the Type overload when it reads the methods.
            return CallGenericUsingType<returnT>(methodName, Type.GetType(classType), typeParameter, caller, args);
        }

        /// <summary>
        /// Similar to CallGenericUsingType with returnT, but for void return values instead.
        /// </summary>
        /// <param name="methodName">Method name.</param>
        /// <param name="classType">Class type.</param>
        /// <param name="typeParameter">Type parameter.</param>
        /// <param name="args">Arguments. The type MUST match typeParameter</param>
        /// <param name="caller">Caller.</param>
        public static void CallGenericUsingType(string methodName, Type classType, Type typeParameter, object caller = null, object[] args = null)
        {
            if (args == null)
            {
                args = new object[]{ };
            }
            // Methods are chosen by the same rule as the generic overload, and any return value is
            // discarded.
            MethodInfo method = classType.GetMethods().First(m => m.Name == methodName && m.IsGenericMethodDefinition && m.GetParameters().Length == args.Length).MakeGenericMethod(typeParameter);

            method.Invoke(caller, args);
        }


        /// <summary>
        /// Gets the info of a public or private instance field, searching up the class hierarchy.
        /// </summary>
        /// <returns>The <see cref="System.Reflection.FieldInfo"/>.</returns>
        /// <param name="target">Target.</param>
        /// <param name="fieldName">Field name.</param>
        public static FieldInfo GetFieldInfo(object target, string fieldName)
        {
            // Static is not included, so static fields are not found through this overload.
            BindingFlags bindingFlags =
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            return GetFieldInfo(target, fieldName, bindingFlags);
        }

        /// <summary>
        /// Gets the field info.
        /// </summary>
        /// <returns>The field info.</returns>
        /// <param name="target">Target.</param>
        /// <param name="fieldName">Field name.</param>
        /// <param name="bindingFflags">Binding fflags.</param>
        public static FieldInfo GetFieldInfo(object target, string fieldName, BindingFlags bindingFflags)
        {
            // A null target throws here.
            Type t = target.GetType();
            FieldInfo fi = null;

            // Search up the hierachy chain
            do
            {
                // Private fields of a base class are only visible when that declaring type is
                // queried, which is why the loop climbs BaseType one level at a time.
                fi = t.GetField(fieldName, bindingFflags);
                if (fi == null)
                    t = t.BaseType;
            }
            while (t != typeof(object) && fi == null);
            // Returns null when no level up to, but not including, object declares the field.
            return fi;
        }
    }
}
