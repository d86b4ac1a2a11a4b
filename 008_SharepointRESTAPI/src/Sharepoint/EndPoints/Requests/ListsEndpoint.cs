using System;
using System.Collections.Generic;

namespace SharepointRESTAPI.Sharepoint.EndPoints.Requests
{
    /// <summary>
    /// The lists of the web, filtered by ListFilterItem entries on the columns of eColumn.
    /// </summary>
    public class ListsEndpoint : EndPointBase
    {
        public enum eColumn
        {
            Id,
            Title,
            EntityTypeName,
            BaseTemplate,
            Hidden,
            ParentWebUrl
        }

        public ListsEndpoint(SharepointBase inParent) : base(Constants.ENDPOINT_LISTS, inParent)
        {
            ColumnMap.Add(eColumn.Id, typeof(string));
            ColumnMap.Add(eColumn.Title, typeof(string));
            ColumnMap.Add(eColumn.EntityTypeName, typeof(string));
            ColumnMap.Add(eColumn.BaseTemplate, typeof(int));
            ColumnMap.Add(eColumn.Hidden, typeof(bool));
            ColumnMap.Add(eColumn.ParentWebUrl, typeof(string));
        }

        protected override List<string> SelectColumns => null;

        public string Query(IEnumerable<FilterItemBase> inFilters, FilterItemBase.eFilterConcatinator inConcat)
        {
            return FilteredQuery(null, inFilters, true, true, inConcat);
        }
    }

    public class ListFilterItem : FilterItemBase
    {
        public ListFilterItem(Enum inFilterColumn, object inFilterValue) : base(inFilterColumn, inFilterValue)
        {
        }
    }
}
