/*
 * Extends BindingList so bound views can sort by a column, and also lets code sort by a custom
 * comparison. Column sorting accepts properties whose type implements IComparable, including
 * nullable value types through their underlying type. Both sort paths reorder the inner list in
 * place and then raise one Reset notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ALVORIA.CrmDataProvider.DataBinding
{
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool isSorted;

        private ListSortDirection sortDirection;

        private PropertyDescriptor sortProperty;

        /// <summary>
        /// Items are copied one by one, so the list given in is not kept or changed later.
        /// </summary>
        public SortableBindingList(IList<T> list)
        {
            foreach (T item in list)
            {
                Add(item);
            }
        }

        /// <summary>
        /// This sort does not update the sort state, so IsSortedCore and SortPropertyCore still
        /// report the last column sort.
        /// </summary>
        public void Sort(Comparison<T> comparison)
        {
            ((List<T>)Items).Sort(comparison);
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // Nullable types do not implement IComparable themselves, so for an int? the check
            // falls through to int below.
            Type comparableInterface = prop.PropertyType.GetInterface("IComparable");
            if (comparableInterface == null && prop.PropertyType.IsValueType)
            {
                Type underlyingType = Nullable.GetUnderlyingType(prop.PropertyType);
                if (underlyingType != null)
                {
                    comparableInterface = underlyingType.GetInterface("IComparable");
                }
            }
            if (comparableInterface != null)
            {
                sortProperty = prop;
                sortDirection = direction;
                IEnumerable<T> enumerable = Items;
                if (direction == ListSortDirection.Ascending)
                {
                    // OrderBy buffers the whole source on its first step, so writing back into
                    // Items during the loop cannot disturb the ordering; equal keys keep their
                    // relative order.
                    enumerable = enumerable.OrderBy((T a) => prop.GetValue(a));
                }
                else
                {
                    enumerable = enumerable.OrderByDescending((T a) => prop.GetValue(a));
                }
                int index = 0;
                foreach (T item in enumerable)
                {
                    Items[index] = item;
                    index++;
                }
                isSorted = true;
                // A Reset with index -1 tells bound controls to reread the whole list instead of
                // one row.
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
                return;
            }
            throw new NotSupportedException("Cannot sort by " + prop.Name + ". This" + prop.PropertyType.ToString() + " does not implement IComparable");
        }

        protected override PropertyDescriptor SortPropertyCore => sortProperty;

        protected override ListSortDirection SortDirectionCore => sortDirection;

        protected override bool SupportsSortingCore => true;

        protected override bool IsSortedCore => isSorted;
    }
}
