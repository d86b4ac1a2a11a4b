using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Helper
{
    public static class ArrayHelper
    {
        /// <summary>The first item, or the default value of T when there is none.</summary>
        public static T FirstItem<T>(IList<T> inItems)
        {
            return inItems == null || inItems.Count == 0 ? default(T) : inItems[0];
        }
    }
}
