using System;
using System.Windows.Forms;
using System.Collections;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Compares ListView rows by the text of one column, ignoring case; both objects must be
    /// ListViewItem or the cast throws.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        private int ColumnToSort;
        private SortOrder OrderOfSort;
        private CaseInsensitiveComparer ObjectCompare;

        // Summary:
        //     Initializes a new instance of the ListViewColumnSorter class.
        public ListViewColumnSorter()
        {
            ColumnToSort = 0;
            OrderOfSort = SortOrder.None;
            ObjectCompare = new CaseInsensitiveComparer();
        }

        public int Compare(object x, object y)
        {
            ListViewItem listviewX;
            ListViewItem listviewY;
            int compareResult;
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;
            // Throws when a row has fewer sub-items than SortColumn + 1. Numbers compare as text,
            // so "10" sorts before "9".
            compareResult = ObjectCompare.Compare(listviewX.SubItems[ColumnToSort].Text, listviewY.SubItems[ColumnToSort].Text);

            // Calculate correct return value based on object comparison
            if (OrderOfSort == SortOrder.Ascending)
            {
                return compareResult;
            }
            else if (OrderOfSort == SortOrder.Descending)
            {
                return (-compareResult);
            }
            else
            {
                // With SortOrder.None every pair is equal, so the order is left to the list's
                // sort.
                return 0;
            }
        }

        // Summary:
        //     Gets or sets the number of the column to which to apply the sorting operation
        //     (Defaults to '0').
        public int SortColumn { get { return ColumnToSort; } set { ColumnToSort = value; } }

        // Summary:
        //     Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
        public SortOrder Order { get { return OrderOfSort; } set { OrderOfSort = value; } }

    }

    public class LogEventArgs : EventArgs
    {
        private readonly string logMsg;

        public LogEventArgs(string message)
        {
            this.logMsg = message;
        }

        public string Message
        {
            get { return logMsg; }
        }
    }
}
