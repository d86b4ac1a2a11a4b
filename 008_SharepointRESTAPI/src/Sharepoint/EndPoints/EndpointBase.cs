/*
 * Turns a SharePoint endpoint name into request URLs with optional OData filter and select parts.
 * A derived endpoint supplies the endpoint template and SharePoint base, fills ColumnMap with the
 * column enums it knows and their value types, and may add SelectColumns. FilteredQuery then
 * formats the template with parameters and appends a filter built from FilterItemBase items and a
 * select list built from those columns. FilterItemBase renders one column condition, quoting the
 * value when the column type is string.
 */
using SharepointRESTAPI.JSON.Sharepoint;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Xml;

namespace SharepointRESTAPI.Sharepoint.EndPoints
{
    public abstract class EndPointBase
    {
        #region JSON Result columns
        #region EString

        /// <summary>
        /// Keys are the column enums a derived endpoint recognises and values their data types.
        /// Filter items on columns not in this map add no expression, and the keys also form the
        /// default select list.
        /// </summary>
        protected Dictionary<Enum, Type> ColumnMap = new Dictionary<Enum, Type>();
        /// <summary>
        /// Built from ColumnMap keys on the first read of SelectExpression and reused afterwards.
        /// </summary>
        private string SelectExpr;
        private bool allColumns;
        private readonly string endpointName;
        #endregion EString



        protected EndPointBase(string inEndpointName, SharepointBase inParent)
        {
            this.endpointName = inEndpointName;
            _sharepointBase = inParent;
        }


        #region Properties
        protected SharepointBase _sharepointBase { get => sharepointBaseValue; set => sharepointBaseValue = value; }
        /// <summary>
        /// AllColumns gives an empty selection, so no select part is added. Otherwise, ColumnMap
        /// keys Id and Title with SelectColumns holding Email give "Id,Title,Email," trimmed to
        /// "Id,Title,Email".
        /// </summary>
        protected string SelectExpression
        {
            get
            {
                if (AllColumns)
                {
                    return string.Empty;
                }

                string sSelect = string.Empty;

                // Filled only while null, so keys added to ColumnMap after the first read are not
                // picked up; with an empty map it stays null and the loop runs again next time.
                if (SelectExpr == null)
                {
                    foreach (Enum item in ColumnMap.Keys)
                    {
                        SelectExpr += $"{item.ToString()},";
                    }
                }
                sSelect += SelectExpr;

                if (SelectColumns != null)
                {
                    foreach (string item in SelectColumns)
                    {
                        sSelect += $"{item},";
                    }
                }
                return sSelect.TrimEnd(',');
            }
        }
        public bool AllColumns
        {
            get => allColumns;
            set => allColumns = value;
        }
        private string GetEendpointUri()
        {
            return endpointName;
        }
        /// <summary>
        /// With parameters, the endpoint name serves as a format template: a name containing {0}
        /// with parameter 5 puts 5 there. The result is combined with the site's web base address
        /// through Tools.ConcatinateUri.
        /// </summary>
        private string GetEendpointUri(object[] i)
        {
            if (i != null)
            {
                return Tools.ConcatinateUri(_sharepointBase.AdressWebbase, string.Format(GetEendpointUri(), i));
            }
            return Tools.ConcatinateUri(_sharepointBase.AdressWebbase, GetEendpointUri());
        }
        protected abstract List<string> SelectColumns { get; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Single-condition overload: the filter item is created by reflection from
        /// inFilterItemType, which needs a constructor taking the column enum and the value; a null
        /// column means no filter.
        /// </summary>
        protected string FilteredQuery(object[] inEndpointParameters, Type inFilterItemType, Enum inFilterColumn, object inValue, bool supportsSelect = true, bool supportFilter = true,
            FilterItemBase.eFilterConcatinator eFilterOperator = FilterItemBase.eFilterConcatinator.or)
        {
            return FilteredQuery(inEndpointParameters,
                                 inFilterColumn == null ? null :
                                 new List<FilterItemBase>() { (FilterItemBase)Activator.CreateInstance(inFilterItemType, inFilterColumn, inValue) }
                                 , supportsSelect, supportFilter, eFilterOperator);
        }

        protected string FilteredQuery(object[] inEndpointParameters, IEnumerable<FilterItemBase> inFilters, bool supportsSelect = true, bool supportsFilter = true,
            FilterItemBase.eFilterConcatinator eFilterOperator = FilterItemBase.eFilterConcatinator.or)
        {
            // Either part is skipped when its support flag is false.
            var filterExpr = supportsFilter ? this.CreateFilter(inFilters, eFilterOperator) : null;
            var selectExpr = supportsSelect ? this.GetSelect() : null;

            // With neither a filter nor a select part, the bare endpoint URL is returned.
            if (!string.IsNullOrWhiteSpace(filterExpr) || !string.IsNullOrWhiteSpace(selectExpr))
            {
                string url = GetEendpointUri(inEndpointParameters);
                // When the formatted endpoint already carries a query string, the parts are
                // appended without a second question mark.
                if (url.Contains("?"))
                {
                    return url + filterExpr + selectExpr;
                }
                else
                {
                    return url + "?" + filterExpr + selectExpr;
                }
            }

            return GetEendpointUri(inEndpointParameters);
        }

        /// <summary>
        /// Prefixes a non-empty column list with the select constant; an empty list gives an empty
        /// string.
        /// </summary>
        private string GetSelect()
        {
            string ret = this.SelectExpression;
            if (!string.IsNullOrEmpty(ret))
            {
                return Constants.SELECT_EXPRESSION + ret;
            }
            else
            {
                return string.Empty;
            }
        }
        protected string CreateFilter(IEnumerable<FilterItemBase> inFilters, FilterItemBase.eFilterConcatinator eFilterConcat = FilterItemBase.eFilterConcatinator.or)
        {
            // A null sequence, an empty one, or one whose first element is null yields no filter.
            if (inFilters?.FirstOrDefault() == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(Constants.QUERYSTRING_FILTER);
            // first is set after the first item, so the concatenator goes before each later item:
            // conditions Id eq 1 and Id eq 2 joined with or give the filter constant followed by
            // "Id eq 1 or Id eq 2".
            var first = false;
            foreach (var item in inFilters)
            {
                if (first)
                {
                    sb.Append($" {eFilterConcat.ToString()} ");
                }

                // The value type stored in ColumnMap decides whether ToFilterExpression quotes the
                // value.
                if (ColumnMap.ContainsKey(item.EnumValue))
                {
                    sb.Append(item.ToFilterExpression(ColumnMap[item.EnumValue]));
                }

                first = true;
            }
            return sb.ToString();
        }
        #endregion Methods
        #endregion JSON Result columns


        #region HelperMethods

        /// <summary>
        /// Pairs a column enum with a value.
        /// </summary>
        public static System.Collections.Generic.KeyValuePair<Enum, object> KVPOf(Enum inKey, object inValue)
        {
            return new KeyValuePair<System.Enum, object>(inKey, inValue);
        }

        private SharepointBase sharepointBaseValue;
        #endregion
    }

    #region Filtering Classes

    /// <summary>
    /// Base for one filter condition on an enum column; FilteredQuery's single-condition overload
    /// creates a derived type by reflection, passing the column and the value.
    /// </summary>
    public abstract class FilterItemBase
    {
        /// <summary>
        /// Placeholder 3 is the delimiter written on both sides of the value: Title with abc and
        /// type string gives Title eq 'abc'; Id with 5 and type int gives Id eq 5.
        /// </summary>
        protected const string filterItemTemplate = "{0} {1} {3}{2}{3}";        //Column Operator Value ValueDeliminter(')

        public enum eFilterOperator
        {
            Equal
        }

        public enum eFilterConcatinator
        {
            and,
            or
        }

        private eFilterOperator eOperator;
        private Object oValue;
        private Enum eColumn;

        protected FilterItemBase(Enum inFilterColumn, object inFilterValue)
        {
            EnumValue = inFilterColumn;
            Value = inFilterValue;
        }

        public eFilterOperator Operator { get => eOperator; set => eOperator = value; }
        public Object Value { get => oValue; set => oValue = value; }
        public Enum EnumValue { get => eColumn; set => eColumn = value; }
        /// <summary>
        /// The column name in the filter is the enum member's name.
        /// </summary>
        public string FieldName { get => EnumValue.ToString(); }

        /// <summary>
        /// The value is written as it is; null becomes an empty value.
        /// </summary>
        public string ToFilterExpression(Type inValueType)
        {
            // Operator defaults to Equal, its only member, which is written as eq.
            return string.Format(filterItemTemplate,
                FieldName,
                Operator == eFilterOperator.Equal ? "eq" : Operator.ToString(),
                this.Value?.ToString() ?? string.Empty,
                inValueType == typeof(string) ? "'" : string.Empty);
        }
    }
    #endregion Filtering Classes
}
