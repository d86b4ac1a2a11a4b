/*
 * One entry of the printers list in the printer JSON, with each public property named after the
 * JSON key it receives. Json.NET fills the values through the setters, and the private fields only
 * back them. GoogleCloudPrinter reads just capabilities and displayName from the first entry; the
 * other values are only stored here.
 */
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class Printer
    {
		/// <summary>
		/// Backing fields; their names differ from the JSON keys, and Json.NET does not bind
		/// private fields by default, so only the properties below are filled.
		/// </summary>
		List<string> _tags;
		string _status;
		string _ownerId;
		string _gcpVersion;
		string _capsHash;
		bool _isTosAccepted;
		string _type;
		string _id;
		string _description;
		string _proxy;
		string _name;
		string _defaultDisplayName;
		LocalSettings _localSettings;
		Capabilities _capabilities;
		string _displayName;
		/// <summary>
		/// A missing tags key leaves this null rather than an empty list.
		/// </summary>
		public List<string> tags
		{
            get
            {
                return this._tags;
            }
            set
            {
                this._tags = value;
            }
        }
		public string status
		{
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }
        }
		public string ownerId
		{
            get
            {
                return this._ownerId;
            }
            set
            {
                this._ownerId = value;
            }
        }
		public string gcpVersion
		{
			get
			{
                return this._gcpVersion;
            }
            set
            {
                this._gcpVersion = value;
            }
        }
		public string capsHash
		{
            get
            {
                return this._capsHash;
            }
            set
            {
                this._capsHash = value;
            }
        }
		/// <summary>
		/// A bool, so it reads false when the JSON omits the key.
		/// </summary>
		public bool isTosAccepted
		{
			get
			{
                return this._isTosAccepted;
            }
            set
            {
                this._isTosAccepted = value;
            }
        }
		public string type
		{
			get
			{
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }
		/// <summary>
		/// The printer's identifier as a string; GoogleCloudPrinter takes its Id from its
		/// constructor argument, not from this value.
		/// </summary>
		public string id
		{
			get
			{
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }
		public string description
		{
			get
			{
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }
		public string proxy
		{
			get
			{
                return this._proxy;
            }
            set
            {
                this._proxy = value;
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
		/// Kept apart from name and displayName; GoogleCloudPrinter takes its DisplayName from
		/// displayName, not from this value.
		/// </summary>
		public string defaultDisplayName
		{
			get
            {
                return this._defaultDisplayName;
            }
            set
            {
                this._defaultDisplayName = value;
            }
        }
		/// <summary>
		/// The underscored name matches the JSON key local_settings, whose current object
		/// LocalSettings holds.
		/// </summary>
		public LocalSettings local_settings
		{
			get
			{
                return this._localSettings;
            }
            set
            {
                this._localSettings = value;
            }
        }
		/// <summary>
		/// GoogleCloudPrinter copies capabilities.PrinterCapabilities from this object into its own
		/// Capabilities.
		/// </summary>
		public Capabilities capabilities
		{
			get
			{
                return this._capabilities;
            }
            set
            {
                this._capabilities = value;
            }
        }
		public string displayName
		{
			get
			{
                return this._displayName;
            }
            set
            {
                this._displayName = value;
            }
        }
	}
}
