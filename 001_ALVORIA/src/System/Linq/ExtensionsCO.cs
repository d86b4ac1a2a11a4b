/*
 * Extension helpers that walk a TreeNode subtree depth-first, compare strings case-insensitively
 * while tolerating null, and join a sequence into one separated string. Both ToCSV overloads
 * append a separator after every item and then strip the last one. The untyped overload emits an
 * IRESTable item as its RestExpression and can also mark null or empty values and shorten long
 * ones.
 */
using ALVORIA.CrmDataProvider.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace System.Linq
{
    public static class ExtensionsCO
    {
        public static IEnumerable<TreeNode> Descendants(this TreeNode root)
        {
            // Pre-order: the root comes first, and each child's whole subtree is finished before
            // the next sibling starts, through one nested iterator per depth level.
            yield return root;
            foreach (TreeNode node in root.Nodes)
            {
                foreach (TreeNode child in node.Descendants())
                    yield return child;
            }
        }
        /// <summary>
        /// Check if the Strings are the same (Case insensitive)
        /// </summary>
        /// <param name="source">String A</param>
        /// <param name="target">String B</param>
        /// <returns>true === source equals target</returns>
        public static bool Eq(this string source, string target)
        {
            // Same reference or both null returns true here, so Eq(null, null) is true before any
            // null check.
            if (source == target)
                return true;

            // Exactly one null argument gives false.
            if (source == null || target == null)
                return false;
            else
                return source.Equals(target, StringComparison.OrdinalIgnoreCase);
        }
        public static string ToCSV(this IEnumerable source, string inSeperator = ",", bool markupEmptyValues = false, int maxValueLength = int.MaxValue)
        {
            object item = null;
            var csvBuilder = new StringBuilder();

            foreach (var entry in source)
            {
                item = entry;
                // An IRESTable entry always contributes its RestExpression, bypassing the
                // empty-value markers and the length limit below.
                var restable = item as IRESTable;
                if (restable != null)
                {
                    csvBuilder.Append($"{restable.RestExpression}{inSeperator}");
                    continue;
                }

                // Without markupEmptyValues, a null item interpolates as an empty field and no
                // length limit applies, whatever maxValueLength is.
                if (markupEmptyValues)
                {
                    if (item == null)
                        csvBuilder.Append($"{"$!isnull"}{inSeperator}");
                    else if (string.IsNullOrEmpty(item.ToString()))
                        csvBuilder.Append($"{"$!empty"}{inSeperator}");
                    else if (maxValueLength < int.MaxValue)
                        csvBuilder.Append($"{Extensions.TrimToLength(item.ToString(), maxValueLength)}{inSeperator}");
                    else
                        csvBuilder.Append($"{item}{inSeperator}");
                }
                else
                {
                    csvBuilder.Append($"{item}{inSeperator}");
                }
            }

            // Drops the trailing separator, e.g. "a", "b" build "a,b," (length 4 > 1) and return
            // "a,b".
            if (inSeperator != null && csvBuilder.Length > inSeperator.Length)
            {
                csvBuilder.Remove(csvBuilder.Length - inSeperator.Length, inSeperator.Length);
            }

            return csvBuilder.ToString();
        }


        public static string ToCSV<T>(this IEnumerable source, Func<T, string> inPredicate, string inSeperator = ",")
        {
            var csvBuilder = new StringBuilder();
            foreach (var item in source)
            {
                // An item not of type T, or a null inPredicate, still yields an empty field plus
                // separator, so fields stay aligned with items.
                csvBuilder.Append($"{(item is T typedItem ? inPredicate?.Invoke(typedItem) : null)}{inSeperator}");
            }
            if (inSeperator != null && csvBuilder.Length > inSeperator.Length)
                csvBuilder.Remove(csvBuilder.Length - inSeperator.Length, inSeperator.Length);
            return csvBuilder.ToString();
        }
    }
}
