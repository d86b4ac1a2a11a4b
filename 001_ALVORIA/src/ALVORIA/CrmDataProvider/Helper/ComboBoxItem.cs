/*
 * A list-control entry that pairs a display name with a string value, plus an optional image and a
 * free-form tag. ToString returns the name, so controls show it, and sorting orders entries by
 * name.
 */
using System;
using System.Drawing;

namespace ALVORIA.CrmDataProvider.Helper
{
	public class ComboBoxItem: IComparable
	{
		private object tag;
		private Image image;
		private string displayName = string.Empty;
		private string dataValue = string.Empty;

		public ComboBoxItem(string inName, string inValue)
		{
			displayName = inName;
			dataValue = inValue;
		}

		public Image Image
		{
			get { return image; }
			set { image = value; }
		}

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		public string DataValue
		{
			get { return dataValue; }
			set { dataValue = value; }
		}

		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		public override string ToString()
		{
			return displayName;
		}

		#region IComparable Members
		/// <summary>
		/// Compares display names using the current culture, so "Beta" against "Alpha" gives a
		/// positive result. An argument that is not a ComboBoxItem throws InvalidCastException.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			return this.DisplayName.CompareTo(((ComboBoxItem)(obj)).DisplayName);
		}
		#endregion
	}
}
