/*
 * Orders CRM entity metadata by display name, logical name or object type code, in either
 * direction. The sort order is chosen once in the constructor and applied to every comparison.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xrm.Sdk.Metadata;

namespace ALVORIA.CrmDataProvider.MetaData
{
    public class EntityMetaDataComparer : IComparer<EntityMetadata>
    {
        public enum SortOrder
        {
            DisplayNameAscending,
            DisplayNameDescending,
            SchemaNameAscending,
            SchemaNameDescending,
            TypeCodeAscending,
            TypeCodeDescending
        }

        private SortOrder sortOrder;

        public EntityMetaDataComparer(SortOrder sortOrder)
        {
            this.sortOrder = sortOrder;
        }

        /// <summary>
        /// A sort order value outside the enum falls through the switch and returns 0, treating
        /// every pair as equal.
        /// </summary>
        public int Compare(EntityMetadata x, EntityMetadata y)
        {
            switch (this.sortOrder)
            {
                case SortOrder.DisplayNameAscending:
                    // Entities with no user-localized label sort before labelled ones and tie with
                    // each other. For example, if x is unlabelled and y is labelled "Account", the
                    // result is -1 and x comes first. Labels are compared with String.Compare,
                    // which is culture-sensitive.
                    if (x.DisplayName.UserLocalizedLabel == null && y.DisplayName.UserLocalizedLabel != null) return -1;
                    if (x.DisplayName.UserLocalizedLabel != null && y.DisplayName.UserLocalizedLabel == null) return 1;
                    if (x.DisplayName.UserLocalizedLabel == null && y.DisplayName.UserLocalizedLabel == null) return 0;
                    return String.Compare(x.DisplayName.UserLocalizedLabel.Label, y.DisplayName.UserLocalizedLabel.Label);
                case SortOrder.DisplayNameDescending:
                    // Mirrors the ascending case with x and y swapped, so unlabelled entities sort
                    // last.
                    if (y.DisplayName.UserLocalizedLabel == null && x.DisplayName.UserLocalizedLabel != null) return -1;
                    if (y.DisplayName.UserLocalizedLabel != null && x.DisplayName.UserLocalizedLabel == null) return 1;
                    if (y.DisplayName.UserLocalizedLabel == null && x.DisplayName.UserLocalizedLabel == null) return 0;
                    return String.Compare(y.DisplayName.UserLocalizedLabel.Label, x.DisplayName.UserLocalizedLabel.Label);
                case SortOrder.SchemaNameAscending:
                    // Both schema name orders compare the LogicalName values.
                    return String.Compare(x.LogicalName, y.LogicalName);
                case SortOrder.SchemaNameDescending:
                    return String.Compare(y.LogicalName, x.LogicalName);
                case SortOrder.TypeCodeAscending:
                    // ObjectTypeCode is cast to int and compared numerically, so 1 sorts before
                    // 10.
                    return ((int)x.ObjectTypeCode).CompareTo((int)y.ObjectTypeCode);
                case SortOrder.TypeCodeDescending:
                    return ((int)y.ObjectTypeCode).CompareTo((int)x.ObjectTypeCode);
            }
            return 0;
        }
    }
}
