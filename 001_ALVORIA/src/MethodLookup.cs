/*
 * Extension methods over reflection types: most just return a property of Type, MemberInfo or
 * Delegate, and the rest search type hierarchies and method lists. TryFindBaseTypeByName and
 * HasTypeNamed test a type against a name, FindMethod picks a method by name and parameter types
 * through ParametersMatch, and EnumerateAllMethods flattens over a type and its bases. Delegates
 * used in the LINQ calls are built on first use and kept in static fields of the nested cache
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal static partial class MethodLookup
{
    public static MethodInfo DelegateMethod(this Delegate source)
    {
        return source.Method;
    }

    public static MemberTypes MemberKind(this MemberInfo member)
    {
        return member.MemberType;
    }

    public static bool HasGenericParameters(this Type type)
    {
        return type.ContainsGenericParameters;
    }

    public static bool IsInterfaceType(this Type type)
    {
        return type.IsInterface;
    }

    public static bool IsGenericInstance(this Type type)
    {
        return type.IsGenericType;
    }

    public static bool IsGenericDefinition(this Type type)
    {
        return type.IsGenericTypeDefinition;
    }

    public static Type GetBaseType(this Type type)
    {
        return type.BaseType;
    }

    public static bool IsEnumType(this Type type)
    {
        return type.IsEnum;
    }

    public static bool IsClassType(this Type type)
    {
        return type.IsClass;
    }

    public static bool IsSealedType(this Type type)
    {
        return type.IsSealed;
    }

    public static bool IsAbstractType(this Type type)
    {
        return type.IsAbstract;
    }

    public static bool IsVisibleOutside(this Type type)
    {
        return type.IsVisible;
    }

    /// <summary>
    /// Returns IsValueType, so enums and other structs all answer true.
    /// </summary>
    public static bool IsStructType(this Type type)
    {
        return type.IsValueType;
    }

    /// <summary>
    /// Walks the class chain from the type itself upward, comparing full names ordinally, so a
    /// class only matches a namespace-qualified name. Interfaces are tried only after that, by
    /// short name, and an interface match sets match to the starting type rather than to the
    /// interface.
    /// </summary>
    public static bool TryFindBaseTypeByName(this Type type, string typeName, out Type match)
    {
        for (Type current = type; current != (Type)null; current = GetBaseType(current))
        {
            if (string.Equals(current.FullName, typeName, StringComparison.Ordinal))
            {
                match = current;
                return true;
            }
            continue;
        }

        foreach (Type interfaceType in type.GetInterfaces())
        {
            if (string.Equals(interfaceType.Name, typeName, StringComparison.Ordinal))
            {
                match = type;
                return true;
            }
        }
        match = null;
        return false;
    }

    /// <summary>
    /// Answers the same question as TryFindBaseTypeByName and discards the matched type.
    /// </summary>
    public static bool HasTypeNamed(this Type type, string typeName)
    {
        Type match;
        return TryFindBaseTypeByName(type, typeName, out match);
    }

    /// <summary>
    /// Scans the public methods that pass the name filter and returns the first whose parameter
    /// types match, or null when none do; among overloads, the order GetMethods returns decides
    /// which one wins.
    /// </summary>
    public static MethodInfo FindMethod(this Type type, string name, Type[] parameterTypes)
    {
        MethodNameFilter filter = new MethodNameFilter();
        filter.name = name;
        foreach (MethodInfo methodInfo in Enumerable.Where<MethodInfo>((IEnumerable<MethodInfo>)type.GetMethods(), new Func<MethodInfo, bool>(filter.bon)))
        {
            if (ParametersMatch(methodInfo, parameterTypes))
                return methodInfo;
        }
        return (MethodInfo)null;
    }

    public static bool ParametersMatch(this MethodInfo method, Type[] parameterTypes)
    {
        ParameterInfo[] parameters = method.GetParameters();
        // The selector delegate is created once and reused through a static field.
        Func<ParameterInfo, Type> selector = DelegateCache.cachedParameterTypeSelector;
        if (selector == null)
        {
            selector = new Func<ParameterInfo, Type>(DelegateCache.Instance.bol);
            DelegateCache.cachedParameterTypeSelector = selector;
        }
        Type[] array = Enumerable.ToArray<Type>(Enumerable.Select<ParameterInfo, Type>((IEnumerable<ParameterInfo>)parameters, selector));
        if (array.Length != parameterTypes.Length)
            return false;
        for (int index = 0; index < array.Length; ++index)
        {
            // Parameters are compared position by position by their ToString text, so distinct
            // types that print the same text count as equal.
            if (array[index].ToString() != parameterTypes[index].ToString())
                return false;
        }
        return true;
    }

    public static IEnumerable<MethodInfo> EnumerateAllMethods(this Type type)
    {
        // Base types come first, in the order EnumerateBaseTypes yields them, and the type itself
        // is appended last, so its entry is flattened after those of its bases.
        List<Type> types = Enumerable.ToList<Type>(type.EnumerateBaseTypes());

        types.Add(type);

        Func<Type, IEnumerable<MethodInfo>> methodSelector = DelegateCache.cachedMethodSelector;

        if (methodSelector == null)
        {
            methodSelector = new Func<Type, IEnumerable<MethodInfo>>(DelegateCache.Instance.bol);
            DelegateCache.cachedMethodSelector = methodSelector;
        }

        Func<Type, MethodInfo, MethodInfo> resultSelector = DelegateCache.cachedMethodSelectMany;

        if (resultSelector == null)
        {
            resultSelector = new Func<Type, MethodInfo, MethodInfo>(DelegateCache.Instance.bol);
            DelegateCache.cachedMethodSelectMany = resultSelector;
        }

        // SelectMany is deferred, so nothing is gathered until the result is enumerated.
        return Enumerable.SelectMany<Type, MethodInfo, MethodInfo>((IEnumerable<Type>)types, methodSelector, resultSelector);
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
        public static readonly DelegateCache Instance = new DelegateCache();
        public static Func<ParameterInfo, Type> cachedParameterTypeSelector;
        public static Func<Type, IEnumerable<MethodInfo>> cachedMethodSelector;
        public static Func<Type, MethodInfo, MethodInfo> cachedMethodSelectMany;
    }

    private sealed partial class MethodNameFilter
    {
        /// <summary>
        /// Set by FindMethod before the filter's bon method is handed to Where.
        /// </summary>
        public string name;
    }
}
