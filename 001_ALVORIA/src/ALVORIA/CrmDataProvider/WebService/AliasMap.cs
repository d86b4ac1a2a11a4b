/*
 * Pairs an optional query alias with an id attribute name and optional post-processing metadata.
 * It builds alias-qualified field names by joining the alias, a separator from dx.ars, and the
 * field name. Equality and hashing use the qualified id name, ignoring case, together with the
 * metadata logical name. This lets instances act as keys in sets or dictionaries. IdAddedToQuery
 * is a flag for callers and nothing here reads it.
 */
using System;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class AliasMap
    {
        public AliasMap(string inAlias, string inIdAttributeName, FetchFilePostProcessingInfo inMetaData)
        {
            Alias = inAlias;
            IdAttributeName = inIdAttributeName;
            MetaData = inMetaData;
        }

        public string Alias { get; set; }
        public string IdAttributeName { get; set; }
        public bool IdAddedToQuery { get; set; }

        /// <summary>
        /// Can be NULL
        /// </summary>
        public string AliasedIdFieldName
        {
            get
            {
                // A blank or whitespace alias yields the bare name. Alias "a" and id "x" yield
                // "a", then the separator, then "x".
                return string.IsNullOrWhiteSpace(Alias)
                  ? IdAttributeName
                  : Alias + dx.ars(-1282627813) + IdAttributeName;
            }
        }

        /// <summary>
        /// Can be NULL
        /// </summary>
        public string AliasedBodyFieldName
        {
            get
            {
                // With an alias but null MetaData, concatenating null gives the alias and
                // separator only. Without an alias, null MetaData returns null.
                return string.IsNullOrWhiteSpace(Alias)
                  ? MetaData?.BodyField
                  : Alias + dx.ars(-1282627813) + MetaData?.BodyField;
            }
        }

        /// <summary>
        /// Can be NULL
        /// </summary>
        public FetchFilePostProcessingInfo MetaData { get; set; }

        public override bool Equals(object obj)
        {
            // An object that is not an AliasMap falls back to the default object equality.
            return obj is AliasMap other
              ? AliasedIdFieldName.Equals(other.AliasedIdFieldName, StringComparison.OrdinalIgnoreCase) &&
                MetaData?.LogicalName == other.MetaData?.LogicalName
              : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The id name is hashed ignoring case and the logical name exactly, matching Equals.
            return string.IsNullOrWhiteSpace(AliasedIdFieldName)
                ? base.GetHashCode()
                : StringComparer.OrdinalIgnoreCase.GetHashCode(AliasedIdFieldName) ^ (MetaData?.LogicalName?.GetHashCode() ?? 0);
        }
    }
}
