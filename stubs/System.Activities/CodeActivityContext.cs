// Stand-in for System.Activities (WF4): not in Mono and not served on NuGet. Holds only the members
// the plug-in base calls (CodeActivityContext.GetExtension), so classes with a CodeActivityContext
// field load under Mono.
using System.Collections.Generic;
using System.Linq;

namespace System.Activities
{
    public class ActivityContext
    {
        private readonly List<object> extensions = new List<object>();

        internal ActivityContext() { }

        /// <summary>Adds an extension object (workflow context, tracing service, factory).</summary>
        internal void AddExtension(object extension) { extensions.Add(extension); }

        /// <summary>The first registered extension of type T, or null.</summary>
        public T GetExtension<T>() where T : class
        {
            return extensions.OfType<T>().FirstOrDefault();
        }
    }

    public sealed class CodeActivityContext : ActivityContext
    {
    }
}
