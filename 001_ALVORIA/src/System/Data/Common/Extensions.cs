using System;
using System.Data.Common;
using System.Reflection;

namespace System.Data.Common
{
    /// <summary>
    /// Provides extensions for native functions
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Provides a usefull method when developing in the Microsoft environment
        /// </summary>
        public static DbParameter AddWithValue(this DbParameterCollection parent, string parameterName, object value)
        {
            try
            {
                // Looks up AddWithValue(string, object) on the concrete collection type, since
                // DbParameterCollection does not declare it. A provider without it, a throwing
                // call or a non-DbParameter result gives null.
                MethodInfo miar = parent.GetType().GetMethod("AddWithValue", BindingFlags.Public | BindingFlags.Instance, null, new Type[] { typeof(string), typeof(object) }, null);
                if (miar != null)
                {
                    return miar.Invoke(parent, new object[] { parameterName, value }) as DbParameter;
                }
            }
            catch
            {

            }

            return null;
        }
    }
}
