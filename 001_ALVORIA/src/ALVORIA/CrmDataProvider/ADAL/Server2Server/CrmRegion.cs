/*
 * Pairs a value string with a display name, and keeps a shared public list of seven such pairs
 * whose strings are fetched through ResourceLookup.ars by integer key when the type initializes.
 * The list is a mutable field, so any change is seen by every caller.
 */
using ALVORIA.CrmDataProvider;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    /// <summary>
    /// Represents the discovery service regions.
    /// </summary>
    public class CrmRegion
    {
        /// <summary>
        /// The collection of CRM regions.
        /// </summary>
        public static List<CrmRegion> CrmRegions = new List<CrmRegion>
        {
            new CrmRegion {Value = ResourceLookup.ars(-1282613695), DisplayName = ResourceLookup.ars(-1282613684)},
            new CrmRegion {Value = ResourceLookup.ars(-1282613725), DisplayName = ResourceLookup.ars(-1282613714)},
            new CrmRegion {Value = ResourceLookup.ars(-1282613699), DisplayName = ResourceLookup.ars(-1282613752)},
            new CrmRegion {Value = ResourceLookup.ars(-1282613737), DisplayName = ResourceLookup.ars(-1282613534)},
            new CrmRegion {Value = ResourceLookup.ars(-1282613527), DisplayName = ResourceLookup.ars(-1282613516)},
            new CrmRegion {Value = ResourceLookup.ars(-1282613562), DisplayName = ResourceLookup.ars(-1282613555)},
            new CrmRegion {Value = ResourceLookup.ars(-1282620674), DisplayName = ResourceLookup.ars(-1282613543)}
        };

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName
        {
            get
            {
                return displayName;
            }

            set
            {
                this.displayName = value;
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value
        {
            get
            {
                // A getter has no implicit value argument, so here value resolves to the private
                // field.
                return value;
            }

            set
            {
                // In a setter, value names the incoming argument, so this. is needed to reach the
                // field of the same name.
                this.value = value;
            }
        }

        /// <summary>
        /// Both fields stay null until set, so an instance made without an initializer returns null
        /// from both properties.
        /// </summary>
        private string displayName;

        private string value;
    }
}
