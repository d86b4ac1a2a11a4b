/*
 * Orders AttributeMetadata either by display label or by logical name, in a direction fixed when
 * the comparer is built. In the display-label orders, attributes with no user-localized label come
 * first when ascending and last when descending, and two unlabeled attributes compare equal.
 * String.Compare uses the current culture here, so the order of labels can change with the
 * thread's culture.
 */
using System;
using System.Collections.Generic; 
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;

namespace ALVORIA.CrmDataProvider.MetaData
{
    public class AttributeMetaDataComparer : IComparer<AttributeMetadata>
    {
        public enum SortOrder { DisplayNameAscending, DisplayNameDescending, SchemaNameAscending, SchemaNameDescending}
        private SortOrder m_SortOrder;
        public AttributeMetaDataComparer(SortOrder sortOrder)
        {
            this.m_SortOrder = sortOrder;
        }

        public int Compare(AttributeMetadata x, AttributeMetadata y)
        {
            switch (m_SortOrder)
            {
                case SortOrder.DisplayNameAscending:
                    // Only UserLocalizedLabel is checked for null, so DisplayName itself must be
                    // non-null on both attributes.
                    if (x.DisplayName.UserLocalizedLabel == null && y.DisplayName.UserLocalizedLabel != null)
                        return -1; 
                    else if (x.DisplayName.UserLocalizedLabel != null && y.DisplayName.UserLocalizedLabel == null)
                        return 1; 
                    else if (x.DisplayName.UserLocalizedLabel == null && y.DisplayName.UserLocalizedLabel == null)
                        return 0; 
                    else
                        return String.Compare(x.DisplayName.UserLocalizedLabel.Label, y.DisplayName.UserLocalizedLabel.Label);
                case SortOrder.DisplayNameDescending:
                    // x and y are swapped throughout, so each result is the reverse of the
                    // ascending case, including where unlabeled attributes go.
                    if (y.DisplayName.UserLocalizedLabel == null && x.DisplayName.UserLocalizedLabel != null)
                        return -1; 
                    else if (y.DisplayName.UserLocalizedLabel != null && x.DisplayName.UserLocalizedLabel == null)
                        return 1; 
                    else if (y.DisplayName.UserLocalizedLabel == null && x.DisplayName.UserLocalizedLabel == null)
                        return 0; 
                    else
                        return String.Compare(y.DisplayName.UserLocalizedLabel.Label, x.DisplayName.UserLocalizedLabel.Label);
                case SortOrder.SchemaNameAscending:
                    // The schema-name orders compare LogicalName.
                    return String.Compare(x.LogicalName, y.LogicalName);
                case SortOrder.SchemaNameDescending:
                    return String.Compare(y.LogicalName, x.LogicalName);
                // Any other enum value ends at the final return, which treats every pair as equal.
                default:
                    break;
            }
            return 0;
        }
    }
}
