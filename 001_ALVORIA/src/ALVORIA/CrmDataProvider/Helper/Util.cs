using System.Diagnostics;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Names the calling method for debug lines.
    /// </summary>
    internal static class Util
    {
        internal static string GetMethodDetails()
        {
            var method = new StackFrame(1).GetMethod();
            return method.DeclaringType + "." + method.Name;
        }
    }
}
