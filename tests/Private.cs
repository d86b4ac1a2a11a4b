namespace Suite.Tests
{
    using System;
    using System.Reflection;

    /// <summary>The private fields and handlers of the programs' screens, which the tests read and call as the screens' own events do.</summary>
    internal static class Private
    {
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        public static T Field<T>(object inOwner, string inName)
        {
            return (T)inOwner.GetType().GetField(inName, Any).GetValue(inOwner);
        }

        public static object Call(object inOwner, string inMethod, params object[] inArguments)
        {
            return inOwner.GetType().GetMethod(inMethod, Any).Invoke(inOwner, inArguments);
        }

        /// <summary>An event handler, called as a click or a timer's tick calls it: no sender, empty arguments.</summary>
        public static object Click(object inOwner, string inHandler)
        {
            return Call(inOwner, inHandler, null, EventArgs.Empty);
        }
    }
}
