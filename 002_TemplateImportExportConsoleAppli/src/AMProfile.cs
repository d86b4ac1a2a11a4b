/*
 * Maps one row of the dbo.AMProfiles table to an object for LINQ to SQL, with one property per
 * column. Every setter follows the same sequence: skip if the value is unchanged, call the partial
 * Changing hook with the new value, raise PropertyChanging, store the field, raise PropertyChanged
 * with the property name, then call the partial Changed hook. A tracker listening to these events
 * sees the old value before it is overwritten. ProfileId is assigned by the database.
 */
#pragma warning disable 1591

namespace TemplateImportExportConsoleApplication
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System;
	using System.ComponentModel;


	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.AMProfiles")]
	public partial class AMProfile : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is sent for every PropertyChanging
		/// event, so handlers cannot tell from the arguments which property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ProfileId;
		
		private string _RegistryHive;
		
		private string _RegistryPath;
		
		private string _Base64;
		
		private int _UserId;
		
		private string _AccessibleCrmServerName;
		
		private string _OrganisationFriendlyName;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// Each Changing hook receives the incoming value before it is stored, and each Changed hook
    /// runs after both events. Calls to a hook do nothing unless another part of the class
    /// implements it.
    /// </summary>
    partial void OnCreated();
    partial void OnProfileIdChanging(int value);
    partial void OnProfileIdChanged();
    partial void OnRegistryHiveChanging(string value);
    partial void OnRegistryHiveChanged();
    partial void OnRegistryPathChanging(string value);
    partial void OnRegistryPathChanged();
    partial void OnBase64Changing(string value);
    partial void OnBase64Changed();
    partial void OnUserIdChanging(int value);
    partial void OnUserIdChanged();
    partial void OnAccessibleCrmServerNameChanging(string value);
    partial void OnAccessibleCrmServerNameChanged();
    partial void OnOrganisationFriendlyNameChanging(string value);
    partial void OnOrganisationFriendlyNameChanged();
    #endregion
		
		public AMProfile()
		{
			// Runs on every construction, including when rows are materialized from a query.
			OnCreated();
		}
		
		/// <summary>
		/// This is the IDENTITY primary key. AutoSync.OnInsert reads the database-assigned value
		/// back after an insert, so setting it beforehand does not choose the key.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProfileId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ProfileId
		{
			get
			{
				return this._ProfileId;
			}
			set
			{
				// Assigning the value it already holds raises no events and calls no hooks.
				if ((this._ProfileId != value))
				{
					this.OnProfileIdChanging(value);
					// Must come before the assignment so a listener can capture the original
					// value.
					this.SendPropertyChanging();
					this._ProfileId = value;
					this.SendPropertyChanged("ProfileId");
					this.OnProfileIdChanged();
				}
			}
		}
		
		/// <summary>
		/// The column is NOT NULL and limited to 50 characters, so a null or longer value left here
		/// is rejected when the row is written.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RegistryHive", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string RegistryHive
		{
			get
			{
				return this._RegistryHive;
			}
			set
			{
				// For strings, != compares contents, so an equal but distinct string counts as
				// unchanged.
				if ((this._RegistryHive != value))
				{
					this.OnRegistryHiveChanging(value);
					this.SendPropertyChanging();
					this._RegistryHive = value;
					this.SendPropertyChanged("RegistryHive");
					this.OnRegistryHiveChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RegistryPath", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string RegistryPath
		{
			get
			{
				return this._RegistryPath;
			}
			set
			{
				if ((this._RegistryPath != value))
				{
					this.OnRegistryPathChanging(value);
					this.SendPropertyChanging();
					this._RegistryPath = value;
					this.SendPropertyChanged("RegistryPath");
					this.OnRegistryPathChanged();
				}
			}
		}
		
		/// <summary>
		/// NVarChar(MAX) has no declared length limit, unlike the other text columns.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Base64", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string Base64
		{
			get
			{
				return this._Base64;
			}
			set
			{
				if ((this._Base64 != value))
				{
					this.OnBase64Changing(value);
					this.SendPropertyChanging();
					this._Base64 = value;
					this.SendPropertyChanged("Base64");
					this.OnBase64Changed();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserId", DbType="Int NOT NULL")]
		public int UserId
		{
			get
			{
				return this._UserId;
			}
			set
			{
				if ((this._UserId != value))
				{
					this.OnUserIdChanging(value);
					this.SendPropertyChanging();
					this._UserId = value;
					this.SendPropertyChanged("UserId");
					this.OnUserIdChanged();
				}
			}
		}
		
		/// <summary>
		/// This column and OrganisationFriendlyName accept null and up to 250 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AccessibleCrmServerName", DbType="NVarChar(250)")]
		public string AccessibleCrmServerName
		{
			get
			{
				return this._AccessibleCrmServerName;
			}
			set
			{
				if ((this._AccessibleCrmServerName != value))
				{
					this.OnAccessibleCrmServerNameChanging(value);
					this.SendPropertyChanging();
					this._AccessibleCrmServerName = value;
					this.SendPropertyChanged("AccessibleCrmServerName");
					this.OnAccessibleCrmServerNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrganisationFriendlyName", DbType="NVarChar(250)")]
		public string OrganisationFriendlyName
		{
			get
			{
				return this._OrganisationFriendlyName;
			}
			set
			{
				if ((this._OrganisationFriendlyName != value))
				{
					this.OnOrganisationFriendlyNameChanging(value);
					this.SendPropertyChanging();
					this._OrganisationFriendlyName = value;
					this.SendPropertyChanged("OrganisationFriendlyName");
					this.OnOrganisationFriendlyNameChanged();
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Does nothing when there are no subscribers.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				// A new argument object is created on each call to carry the property name.
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
#pragma warning restore 1591
