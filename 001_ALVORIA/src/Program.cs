/*
 * Reads options from the process command line, builds and caches runtime proxy types, and supplies
 * small string and dictionary helpers. CommandLine rescans Environment.GetCommandLineArgs on every
 * call, skipping element 0, and its static constructor fills FlagEnabled before any member is
 * used. ProxyFactory creates one dynamic module lazily under a lock. For each interface/target
 * pair it emits a sealed type that derives from ValueHolder and implements the interface, then
 * keeps it in a ProxyTypeCache. CreateProxy<T> instantiates that type and stores the target in
 * Tag. The string helpers wrap framework calls for formatting, URL escaping, UTF-8 encoding and
 * query parsing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

/// <summary>
/// An option is an argument starting with '/' or '-' followed by a name compared
/// case-insensitively. A value option carries its value after one separator character that follows
/// the name.
/// </summary>
internal sealed class CommandLine
{
    /// <summary>
    /// Set to true by the static constructor when any argument matches one of three ResourceLookup
    /// names as a flag, and stays false otherwise.
    /// </summary>
    internal static bool FlagEnabled;
    static CommandLine()
    {
        FlagEnabled = false;
        ParseFlags();
    }
    /// <summary>
    /// Every argument is scanned, so when a name appears more than once the last match wins. For
    /// example, with name "out", "-out:x.txt" gives "x.txt", because the value starts at
    /// name.Length + 2 = 5 and runs for 10 - 3 - 2 = 5 characters.
    /// </summary>
    internal static string GetArgument(string name, string defaultValue)
    {
        string result;
        string[] args;
        int index;

        result = defaultValue;
        args = System.Environment.GetCommandLineArgs();
        for (index = 1; index < args.Length; index++)
        {
            ReadValue(args[index], name, ref result);
        };
        return result;
    }
    /// <summary>
    /// Only arguments not starting with '/' or '-' are counted, and the one at the zero-based
    /// position is returned. For example, args "a -x b" with position 1 return "b". With fewer
    /// positionals the result is defaultValue.
    /// </summary>
    internal static string GetIndexedArgument(int position, string defaultValue)
    {
        string result;
        string[] args;
        int found;
        int index;

        result = defaultValue;
        args = System.Environment.GetCommandLineArgs();
        found = 0;
        for (index = 1; index < args.Length; index++)
        {
            if (ReadPositional(args[index], ref result))
                if (position == found)
                    return result;
                else
                {
                    // Resetting here keeps a skipped positional from leaking out as the result
                    // when the requested position is never reached.
                    result = defaultValue;
                    found = (found + 1);
                }
        };
        return result;
    }
    /// <summary>
    /// Returns true when any argument is '/' or '-' followed by the name. A match can only turn the
    /// default on, never off.
    /// </summary>
    internal static bool GetFlag(string name, bool defaultValue)
    {
        bool result;
        string[] args;
        int index;

        result = defaultValue;
        args = System.Environment.GetCommandLineArgs();
        for (index = 1; index < args.Length; index++)
        {
            ReadFlag(args[index], name, ref result);
        };
        return result;
    }
    /// <summary>
    /// Parses the value with Convert.ToInt32. A value that fails to parse is ignored and leaves the
    /// earlier result, so "-n:abc" keeps the default.
    /// </summary>
    internal static int GetIntArgument(string name, int defaultValue)
    {
        int result;
        string[] args;
        int index;

        result = defaultValue;
        args = System.Environment.GetCommandLineArgs();
        for (index = 1; index < args.Length; index++)
        {
            ReadInt(args[index], name, ref result);
        };
        return result;
    }
    private static void ReadFlag(string arg, string name, ref bool value)
    {
        // The length guard keeps Substring(1, name.Length) in range. Only that many characters are
        // compared, so "-verbose" also sets the flag for the name "verb".
        if ((arg.Length >= (name.Length + 1)) && ((('/' == arg[0]) || ('-' == arg[0])) && (arg.Substring(1, name.Length).ToLowerInvariant() == name.ToLowerInvariant())))
            value = true;
    }
    private static void ReadInt(string arg, string name, ref int value)
    {
        // Requires the prefix, the name, a separator and at least one value character (name.Length
        // + 3), so an option with an empty value is skipped.
        if ((arg.Length >= (name.Length + 3)) && ((('/' == arg[0]) || ('-' == arg[0])) && (arg.Substring(1, name.Length).ToLowerInvariant() == name.ToLowerInvariant())))
            try
            {
                // The catch below swallows every conversion failure, including format errors and
                // values outside the int range.
                value = System.Convert.ToInt32(arg.Substring((name.Length + 2), ((arg.Length - name.Length) - 2)));
            }
            catch
            {
            }
    }
    private static bool ReadPositional(string arg, ref string value)
    {
        // An empty argument, or one starting with '/' or '-', is not positional.
        if ((arg.Length > 0) && (('/' != arg[0]) && ('-' != arg[0])))
        {
            value = arg;
            return true;
        }
        return false;
    }
    private static void ReadValue(string arg, string name, ref string value)
    {
        // Uses the same name.Length + 3 rule as ReadInt. The character at name.Length + 1 is taken
        // as the separator and is not checked.
        if ((arg.Length >= (name.Length + 3)) && ((('/' == arg[0]) || ('-' == arg[0])) && (arg.Substring(1, name.Length).ToLowerInvariant() == name.ToLowerInvariant())))
            value = arg.Substring((name.Length + 2), ((arg.Length - name.Length) - 2));
    }
    /// <summary>
    /// All three names write the same field, so any one of them turns FlagEnabled on.
    /// </summary>
    private static void ParseFlags()
    {
        string[] args;
        int index;

        args = System.Environment.GetCommandLineArgs();
        for (index = 1; index < args.Length; index++)
        {
            {
                ReadFlag(args[index], ResourceLookup.ars(-1282655069), ref FlagEnabled);
                ReadFlag(args[index], ResourceLookup.ars(-1282655061), ref FlagEnabled);
                ReadFlag(args[index], ResourceLookup.ars(-1282655053), ref FlagEnabled);
            };
        };
    }
}

internal static class ProxyFactory
{
    /// <summary>
    /// Created once by EnsureModuleBuilder and shared by every proxy type built afterwards.
    /// </summary>
    private static System.Reflection.Emit.ModuleBuilder moduleBuilder;
    /// <summary>
    /// Guards both the module creation and the check-then-build step in GetProxyType.
    /// </summary>
    private static readonly object syncRoot = new object();
    private static readonly ProxyTypeCache typeCache = new ProxyTypeCache();

    private static System.Reflection.Emit.ModuleBuilder GetModuleBuilder()
    {
        EnsureModuleBuilder();
        return moduleBuilder;
    }

    /// <summary>
    /// The field is checked outside the lock and again inside it, so concurrent first callers
    /// define only one dynamic assembly.
    /// </summary>
    private static void EnsureModuleBuilder()
    {
        if (ProxyFactory.moduleBuilder == null)
        {
            object lockObject;
            bool lockTaken;

            lockObject = ProxyFactory.syncRoot;
            lockTaken = false;
            try
            {
                // The ref overload sets lockTaken only when the lock is taken, so finally never exits a
                // monitor it does not hold.
                System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                if (ProxyFactory.moduleBuilder == null)
                {
                    System.Reflection.AssemblyName an;

                    an = new System.Reflection.AssemblyName(ResourceLookup.ars(-1282607538));
                    // The assembly is strong-named with a key pair from an embedded resource.
                    // ReadKeyPair throws MissingManifestResourceException if that resource is
                    // absent.
                    an.KeyPair = new System.Reflection.StrongNameKeyPair(ReadKeyPair());
                    // AssemblyBuilderAccess.Run keeps the assembly in memory only, and the module
                    // is defined without symbol info.
                    ProxyFactory.moduleBuilder = System.AppDomain.CurrentDomain.DefineDynamicAssembly(an, System.Reflection.Emit.AssemblyBuilderAccess.Run).DefineDynamicModule(ResourceLookup.ars(-1282607576), false);
                };
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }
        };
    }

    private static byte[] ReadKeyPair()
    {
        int length;
        byte[] buffer;

        using (System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceLookup.ars(-1282607604)))
        {
            if (s == null)
                throw new System.Resources.MissingManifestResourceException(ResourceLookup.ars(-1282607374));
            // The buffer is sized from the stream's Length and filled by a single Read call.
            length = ((int)s.Length);
            {
                buffer = new byte[length];
                s.Read(buffer, 0, length);
                return buffer;
            };
        }
    }
    /// <summary>
    /// Checks the cache without the lock first, then rechecks under syncRoot before building. Two
    /// threads asking for the same pair therefore do not both build and store a type.
    /// </summary>
    public static System.Type GetProxyType(System.Type interfaceType, System.Type targetType)
    {
        System.Type result;

        result = ProxyFactory.typeCache.GetType(interfaceType, targetType);
        if (result == null)
            lock (syncRoot)
            {
                result = typeCache.GetType(interfaceType, targetType);
                if (result == null)
                {
                    result = BuildProxyType(interfaceType, targetType);
                    ProxyFactory.typeCache.SetType(interfaceType, targetType, result);
                };
            }
        return result;
    }

    /// <summary>
    /// Despite the name, this unwraps a proxy. It returns the target stored in Tag of a ValueHolder
    /// instance and throws ArgumentException for any other object, including null.
    /// </summary>
    public static object CreateProxy(object proxy)
    {
        ValueHolder holder;

        holder = proxy as ValueHolder;
        if (holder == null)
            throw new System.ArgumentException(ResourceLookup.ars(-1282607435), ResourceLookup.ars(-1282607468));
        return holder.Tag;
    }

    /// <summary>
    /// The type name comes from a ResourceLookup format filled with the interface and target type
    /// names. ProxyTypeBuilder emits every method that MethodLookup.EnumerateAllMethods yields for
    /// the interface, and only then does CreateType finalize the type.
    /// </summary>
    private static System.Type BuildProxyType(System.Type interfaceType, System.Type targetType)
    {
        System.Type baseType;
        System.Reflection.Emit.ModuleBuilder module;
        System.Reflection.Emit.TypeBuilder typeBuilder;
        ProxyTypeBuilder builder;

        baseType = typeof(ValueHolder);
        module = ProxyFactory.GetModuleBuilder();
        typeBuilder = module.DefineType(FormatHelper.FormatWith(ResourceLookup.ars(-1282607773), System.Globalization.CultureInfo.InvariantCulture, interfaceType.Name, targetType.Name), System.Reflection.TypeAttributes.Sealed, baseType, new System.Type[] { interfaceType });
        builder = new ProxyTypeBuilder(targetType, typeBuilder);
        foreach (System.Reflection.MethodInfo method in MethodLookup.EnumerateAllMethods(interfaceType))
            builder.EmitProxyMethod(method);
        return typeBuilder.CreateType();
    }

    /// <summary>
    /// The target must not be null, since its runtime type selects the proxy type. The instance is
    /// made with its parameterless constructor, and Tag is set before it is returned.
    /// </summary>
    public static T CreateProxy<T>(object target) where T : class
    {
        ValueHolder holder;

        holder = ((ValueHolder)System.Activator.CreateInstance(GetProxyType(typeof(T), target.GetType())));
        holder.Tag = target;
        return holder as T;
    }
}



internal static partial class StringExtensions
{

    /// <summary>
    /// True for null, empty or whitespace-only strings such as "  ".
    /// </summary>
    public static bool IsBlank(this string value)
    {
        if (string.IsNullOrEmpty(value))
            return true;
        return value.Trim() == string.Empty;
    }

    /// <summary>
    /// Ordinal, case-insensitive comparison, so no culture rules apply. Two nulls compare equal.
    /// </summary>
    public static bool EqualsIgnoreCase(this string value, string other)
    {
        bool result;

        result = string.Compare(value, other, System.StringComparison.OrdinalIgnoreCase) == 0;
        return result;
    }

    /// <summary>
    /// Folds the patterns, starting from false, with NeedleClosure.awh, which receives the running
    /// result and each pattern. An empty array gives false.
    /// </summary>
    public static bool EqualsAny(this string value, string[] patterns)
    {
        StringExtensions.NeedleClosure closure;
        bool result;

        closure = new StringExtensions.NeedleClosure();
        closure.Needle = value;
        result = System.Linq.Enumerable.Aggregate(patterns, false, new System.Func<bool, string, bool>(closure.awh));
        return result;
    }
    /// <summary>
    /// Formats with the current culture, unlike FormatInvariant below.
    /// </summary>
    public static string FormatWith(this string format, object[] args)
    {
        string result;

        result = string.Format(format, args);
        return result;
    }

    public static string FormatInvariant(this string format, object[] args)
    {
        string result;

        result = string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
        return result;
    }
    public static string Append(this string value, string suffix)
    {
        string result;

        result = value + suffix;
        return result;
    }
    public static string UrlEncode(this string value)
    {
        string result;

        result = System.Uri.EscapeDataString(value);
        return result;
    }
    public static string UrlDecode(this string value)
    {
        string result;

        result = System.Uri.UnescapeDataString(value);
        return result;
    }
    public static System.Uri ToUri(this string value)
    {
        System.Uri result;

        result = new System.Uri(value);
        return result;
    }
    public static string ToBase64(this byte[] data)
    {
        string result;

        result = System.Convert.ToBase64String(data);
        return result;
    }
    public static byte[] ToUtf8Bytes(this string value)
    {
        byte[] result;

        result = System.Text.Encoding.UTF8.GetBytes(value);
        return result;
    }
    /// <summary>
    /// Formats each UTF-8 byte with a ResourceLookup format string and appends the results in
    /// order. An empty string gives "".
    /// </summary>
    public static string ToHexString(this string value)
    {
        System.Text.StringBuilder builder;
        byte[] bytes;
        byte[] items;
        int index;

        bytes = StringExtensions.ToUtf8Bytes(value);
        builder = new System.Text.StringBuilder();
        items = bytes;
        for (index = 0; index < items.Length; index++)
        {
            byte item;

            item = items[index];
            builder.Append(string.Format(ResourceLookup.ars(-1283040504), ((object)item)));
        };
        return builder.ToString();
    }
    /// <summary>
    /// The query must not be null. If it starts with a ResourceLookup prefix, the first character
    /// is dropped. An empty remainder gives an empty dictionary. Otherwise the text is split on
    /// '&amp;' and passed through the SelectorCache delegates. ToDictionary throws on a repeated
    /// key.
    /// </summary>
    public static System.Collections.Generic.IDictionary<string, string> ParseQueryString(this string query)
    {
        string[] pairs;

        if (query.StartsWith(ResourceLookup.ars(-1282655069)))
            query = query.Substring(1);
        if (query.Equals(string.Empty))
            return new System.Collections.Generic.Dictionary<string, string>();
        pairs = query.Split(new char[] { '&' });
        // Each delegate is created on first use and kept in a static SelectorCache field, so later
        // calls reuse it.
        return System.Linq.Enumerable.ToDictionary(System.Linq.Enumerable.Select(pairs, StringExtensions.SelectorCache.SplitSelector ?? (StringExtensions.SelectorCache.SplitSelector = new System.Func<string, string[]>(StringExtensions.SelectorCache.Instance.awe))), StringExtensions.SelectorCache.KeySelector ?? (StringExtensions.SelectorCache.KeySelector = new System.Func<string[], string>(StringExtensions.SelectorCache.Instance.awe)), StringExtensions.SelectorCache.ValueSelector ?? (StringExtensions.SelectorCache.ValueSelector = new System.Func<string[], string>(StringExtensions.SelectorCache.Instance.awf)));
    }

    [System.Serializable]
    private sealed partial class SelectorCache
    {
        /// <summary>
        /// Single instance that the cached delegates are bound to.
        /// </summary>
        public static readonly StringExtensions.SelectorCache Instance;

        public static System.Func<string, string[]> SplitSelector;

        public static System.Func<string[], string> KeySelector;

        public static System.Func<string[], string> ValueSelector;

        static SelectorCache()
        {
            Instance = new StringExtensions.SelectorCache();
        }
    }
    private sealed partial class NeedleClosure
    {
        /// <summary>
        /// Holds the searched value for awh while EqualsAny aggregates.
        /// </summary>
        public string Needle;
    }
}

internal static class DictionaryExtensions
{

    /// <summary>
    /// Returns defaultValue when the key is absent. TryGetValue throws on a null key, which TKey :
    /// class permits.
    /// </summary>
    public static TValue GetValueOrDefault<TKey, TValue>(System.Collections.Generic.Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue) where TKey : class
    {
        TValue value;

        return dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }
}
