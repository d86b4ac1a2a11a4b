/*
 * Media size option carrying its width and height in microns and a name. The name serves as
 * DataKey, and MediaSize.ToTicket reads the two dimensions.
 */
namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class MediaSizeOption : SimpleOption
    {
		int _heightMicrons;
		int _widthMicrons;
		string _name;
		public int height_microns
        {
            get
            {
                return this._heightMicrons;
            }
            set
            {
                this._heightMicrons = value;
            }
        }
		public int width_microns
        {
            get
            {
                return this._widthMicrons;
            }
            set
            {
                this._widthMicrons = value;
            }
        }
		public string name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }
		/// <summary>
		/// Returns name unchanged, so an option without a name has a null DataKey.
		/// </summary>
		public override string DataKey
		{
			get
			{
                return name;
			}
		}
	}
}
