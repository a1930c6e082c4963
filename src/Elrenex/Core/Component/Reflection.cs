/*
 * Reflection helpers for the component system: looking up properties, members and methods by name
 * or by lambda, finding derived types or types with an attribute across loaded assemblies, and
 * listing serializable or editor members. Assembly scans go through GetLoadableTypes, so one bad
 * type does not hide the rest of an assembly. The serializable checks share one rule: public or
 * SerializeField fields and public read-write non-indexer properties, minus anything marked
 * SerializeIgnore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace Elrenex.Core.Component
{

    public static class Reflection
    {
        public static PropertyInfo GetPropertyInfo<TType>(string propertyName)
        {
            return GetPropertyInfo(typeof(TType), propertyName);
        }
        public static PropertyInfo GetPropertyInfo(Type type, string propertyName)
        {
            return type.GetProperty(propertyName);
        }
        /// <summary>
        /// The cast throws InvalidCastException when the lambda selects a field, such as x =&gt;
        /// x.isOn, since GetMemberInfo then returns a FieldInfo.
        /// </summary>
        public static PropertyInfo GetPropertyInfo<TNodeType, TType>(Expression<Func<TNodeType, TType>> expression)
        {
            return (PropertyInfo)GetMemberInfo(expression);
        }

        /// <summary>
        /// Only a body that is itself a member access passes: x =&gt; x.speed works, but x =&gt;
        /// x.speed * 2 throws ArgumentException, and so does a value-type member when TType is
        /// object, because it is wrapped in a conversion.
        /// </summary>
        public static MemberInfo GetMemberInfo<TNodeType, TType>(Expression<Func<TNodeType, TType>> expression)
        {
            var memberExpression = expression.Body as MemberExpression;

            if (memberExpression != null)
            {
                return memberExpression.Member;
            }

            throw new ArgumentException("Expression is not a member access", "expression");
        }


        /// <summary>
        /// With no extra arguments, params yields an empty array rather than null, so
        /// GetMethod(name, args) runs and matches only a parameterless public method. Only an
        /// explicit null looks up by name alone, which throws AmbiguousMatchException when
        /// overloads share the name.
        /// </summary>
        public static MethodInfo GetMethodInfo(Type type, string methodName, params Type[] args)
        {
            if (args == null)
            {
                return type.GetMethod(methodName);
            }
            else
            {
                return type.GetMethod(methodName, args);
            }
        }

        public static MethodInfo GetMethodInfo<TType>(string methodName, params Type[] args)
        {
            return GetMethodInfo(typeof(TType), methodName, args);
        }

        /// <summary>
        /// The body must be a conversion around a method call whose last argument is a constant
        /// holding the MethodInfo; any other shape makes one of the casts throw
        /// InvalidCastException.
        /// </summary>
        public static MethodInfo GetMethodInfo<T>(Expression<Func<T, Delegate>> expression)
        {
            var unaryExpression = (UnaryExpression)expression.Body;
            var methodCallObjectExpression = (MethodCallExpression)unaryExpression.Operand;
            var methodInfoExpression = (ConstantExpression)methodCallObjectExpression.Arguments.Last();
            return (MethodInfo)methodInfoExpression.Value;
        }



        /// <summary>Fetches all derived types from an abstract or interface type.</summary>
        /// <param name="scanAllAssemblies">
        ///   Whether or not to scan all assemblies in the domain or stay within
        ///   the type's own assembly
        /// </param>
        /// <remarks>
        ///   Types are lazyloaded, thus there's no way to know about potential derivatives in
        ///   assemblies that haven't been loaded yet. If you rely on having derives, make sure
        ///   to Activator.CreateInstance() a derived of the type, when your game starts. That
        ///   ought to make it load so the assembly is resolved by the time this method runs.
        /// </remarks>
        public static IEnumerable<Type> GetDerivedTypes<TType>(bool scanAllAssemblies = true)
        {
            return GetDerivedTypes(typeof(TType), scanAllAssemblies);
        }


        /// <summary>
        /// The iterator runs lazily, so scanning happens on enumeration and again on each new
        /// enumeration. The all-assemblies branch covers only assemblies already loaded and uses
        /// GetLoadableTypes. The own-assembly branch calls GetTypes directly and throws
        /// ReflectionTypeLoadException if a type there fails to load.
        /// </summary>
        public static IEnumerable<Type> GetDerivedTypes(Type type, bool scanAllAssemblies = true)
        {
            if (scanAllAssemblies)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();

                foreach (var assembly in assemblies)
                {
                    var types = GetDerivedTypes(type, assembly);

                    foreach (var t in types)
                    {
                        yield return t;
                    }
                }
            }
            else
            {
                var typeAssembly = type.Assembly;

                var types =
                    from t in typeAssembly.GetTypes()
                    where type.IsInterface ? type.IsAssignableFrom(t) : t.IsSubclassOf(type)
                    select t;

                foreach (var t in types)
                {
                    yield return t;
                }
            }
        }

        public static IEnumerable<Type> GetDerivedTypes(Type type, Assembly assembly)
        {
            return
                from t in GetLoadableTypes(assembly)
                where type.IsInterface ? type.IsAssignableFrom(t) : t.IsSubclassOf(type)
                select t;
        }

        /// <summary>
        /// True for IConfigableComponent itself and for any implementing type, which includes every
        /// StandardComponent subclass.
        /// </summary>
        public static bool IsElrenexComponent(this System.Type type)
        {
            return typeof(IConfigableComponent).IsAssignableFrom(type);
        }
        /// <summary>
        /// Takes the declared type of the public property named Properties and returns its
        /// serializable fields, inherited ones included; with no such property GetPropertyInfo
        /// returns null and this throws NullReferenceException.
        /// </summary>
        public static FieldInfo[] GetElrenexComponentProperties(this System.Type type)
        {
            return GetSerializableFields(GetPropertyInfo(type, "Properties").PropertyType, false);
        }
        /// <summary>
        /// NonPublic only widens the search, since IsSerializable keeps just properties with public
        /// getters and setters; DeclaredOnly, the default, drops inherited properties.
        /// </summary>
        public static PropertyInfo[] GetSerializableProperties(this Type type, bool declaredOnly = true)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            if (declaredOnly)
            {
                flags |= BindingFlags.DeclaredOnly;
            }

            var properties =
                from m in type.GetProperties(flags)
                where IsSerializable(m)
                select m;

            return properties.ToArray();
        }
        /// <summary>
        /// Private fields count only with SerializeField; with declaredOnly true, on Movement for
        /// example, the fields declared in StandardComponent are left out.
        /// </summary>
        public static FieldInfo[] GetSerializableFields(this Type type, bool declaredOnly = true)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            if (declaredOnly)
            {
                flags |= BindingFlags.DeclaredOnly;
            }

            var fields =
                from f in type.GetFields(flags)
                where IsSerializable(f)
                select f;

            return fields.ToArray();
        }

        /// <summary>
        /// Unlike the serializable helpers, this returns inherited members of every kind, methods
        /// included, and skips non-public members even when they carry EditorMember.
        /// </summary>
        public static MemberInfo[] GetEditorMembers(this Type type)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public;
            var members =
                from f in type.GetMembers(flags)
                where f.GetCustomAttribute<EditorMemberAttribute>() != null
                select f;

            return members.ToArray();
        }

        private static bool IsSerializable(this MemberInfo member)
        {
            return (member is FieldInfo && IsSerializable(member as FieldInfo))
                || (member is PropertyInfo && IsSerializable(member as PropertyInfo));
        }

        private static bool IsSerializable(this FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                && !field.IsDefined(typeof(SerializeIgnore), false);
        }

        /// <summary>
        /// Each Can check comes before its accessor lookup, so a property without a getter or
        /// setter short-circuits instead of dereferencing a null MethodInfo; indexers fail the
        /// parameter count.
        /// </summary>
        private static bool IsSerializable(this PropertyInfo property)
        {
            return property.CanWrite
                && property.GetSetMethod(true).IsPublic
                && property.CanRead
                && property.GetGetMethod(true).IsPublic
                && !property.IsDefined(typeof(SerializeIgnore), false)
                && property.GetIndexParameters().Length == 0;
        }

        /// <summary>
        /// ReflectionTypeLoadException carries the types that did load, with null in the failed
        /// slots, so dropping the nulls returns a partial list instead of throwing.
        /// </summary>
        public static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
        /// <summary>
        /// A null assembly resolves to the one holding this class; inherit true lets a type match
        /// through an inheritable attribute on a base class.
        /// </summary>
        public static IEnumerable<Type> GetTypesWithAttribute(Type attributeType, Assembly assembly = null)
        {
            assembly = ResolveAssembly(assembly);

            var types = GetLoadableTypes(assembly);
            foreach (var type in types)
            {
                var attributes = type.GetCustomAttributes(attributeType, true);

                if (attributes.Length > 0)
                {
                    yield return type;
                }
            }
        }
        public static IEnumerable<Type> GetTypesWithAttribute<TAttributeType>(Assembly assembly = null)
        {
            return GetTypesWithAttribute(typeof(TAttributeType), assembly);
        }
        public static Assembly ResolveAssembly(Assembly assembly = null)
        {
            if (assembly == null)
            {
                assembly = Assembly.GetExecutingAssembly();
            }
            return assembly;
        }
        public static IEnumerable<Type> GetAllComponentWithAttribute<TAttributeType>()
        {
            return GetAllComponentWithAttribute(typeof(TAttributeType));
        }
        /// <summary>
        /// Covers every assembly loaded when enumeration starts, lazily, and returns any type
        /// carrying the attribute whether or not it is a component.
        /// </summary>
        public static IEnumerable<Type> GetAllComponentWithAttribute(Type attributeType)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var types = GetTypesWithAttribute(attributeType, assembly);

                foreach (var t in types)
                {
                    yield return t;
                }
            }
        }

        public static MemberInfo[] GetSerializableMembers(this Type type, bool declaredOnly = true)
        {
            var members = new List<MemberInfo>();
            members.AddRange(GetSerializableProperties(type, declaredOnly));
            members.AddRange(GetSerializableFields(type, declaredOnly));
            return members.ToArray();
        }
    }


}
