/*
 * Exposes a printer configuration's capabilities through a string indexer. Reads, writes and key
 * checks all go straight to the PrinterConfiguration given at construction, so the accessor keeps
 * no copy and always shows that configuration's current values.
 */
using System.Collections;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Printing
{
    public class CapabilityAccessor : IEnumerable
    {
        private PrinterConfiguration ___pConfiguration;
        internal CapabilityAccessor(PrinterConfiguration p)
        {
            ___pConfiguration = p;
        }

        public string this[string inCapabilityName]
        {
            get
            {
                return ___pConfiguration.GetCapabilityValue(inCapabilityName);
            }
            set
            {
                ___pConfiguration.SetCapabilityValue(inCapabilityName, value);
            }
        }

        public bool Contains(string inKey)
        {
            return ___pConfiguration.GetCapabilityValues().ContainsKey(inKey);
        }

        /// <summary>
        /// Only the non-generic interface is implemented, so callers get plain objects from
        /// whatever the configuration's capability-value collection enumerates.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ___pConfiguration.GetCapabilityValues().GetEnumerator();
        }
    }
}
