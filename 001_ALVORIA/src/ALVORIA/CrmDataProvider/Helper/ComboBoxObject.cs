/*
 * A generic list-control entry that holds a display name, a typed value and a free-form tag.
 * ToString yields the name, so bound controls show it, and unlike the string-valued entry it
 * defines no ordering.
 */
namespace ALVORIA.CrmDataProvider.Helper
{
	public class ComboBoxObject<T> {
		private T _dataValue;
		private object _tag;
		private string _displayName = string.Empty;

		public ComboBoxObject(string inName, T inValue) {
			this._displayName = inName;
			this._dataValue = inValue;
		}

		public object Tag {
			get { return this._tag; }
			set { this._tag = value; }
		}

		public T DataValue {
			get { return this._dataValue; }
			set { this._dataValue = value; }
		}

		public string DisplayName {
			get { return this._displayName; }
			set { this._displayName = value; }
		}

		public override string ToString() {
			return this._displayName;
		}
	}
}
