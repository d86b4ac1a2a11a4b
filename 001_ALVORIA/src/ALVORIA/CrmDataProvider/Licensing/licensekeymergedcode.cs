/*
 * Holds license data types and the WinForms parts of a list menu. LocalLicenseCache moves a team
 * member count and its UTC timestamp through JSON, Base64 and the string Encrypt/Decrypt
 * extensions. It counts as expired once a configured number of hours has passed.
 * ContentContainerControl tracks child controls that implement ISelectable and keeps their image
 * panels in step, unless the parent ListMenuControl turns AlignTextWithImage off. The designer
 * classes trim property grids and expose a ListMenuControl's WorkingArea for design-time drops.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;
using System.IO.Compression;
using System.Security.Cryptography;

namespace ALVORIA.CrmDataProvider.Licensing
{
	
	/// <summary>
	/// The JSON shape of the locally cached team member count. Load is the inverse of Save, so it
	/// expects the string that Save returns.
	/// </summary>
	[DataContract]
	public class LocalLicenseCache
	{
		private int _teamMemberCount;
		private DateTime _teamMemberCountCreated = DateTime.MinValue;
		
		public LocalLicenseCache()
		{
		}

		/// <summary>
		/// A single serializer shared by every instance and by both static loaders.
		/// </summary>
		private static DataContractJsonSerializer roSerializer =
			new DataContractJsonSerializer(typeof (LocalLicenseCache));
		
		/// <summary>
		/// Converts a json string to an instance of the object
		/// </summary>
		/// <param name="inJson">Json string</param>
		/// <returns>Instance of results from the json</returns>
		public static explicit operator LocalLicenseCache(string inJson)
		{
			// Reads plain JSON with no Base64 or decryption step, unlike Load. Callers must use an
			// explicit cast such as (LocalLicenseCache)json.
			return (LocalLicenseCache)roSerializer.ReadObject(
				new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
		}
		
		public static LocalLicenseCache Load(string inCipher)
		{
			// Undoes Save in reverse order: it decrypts the cipher, Base64-decodes the result into
			// UTF-8 JSON bytes, then deserializes them.
			var Json = Convert.FromBase64String(inCipher.Decrypt());
			return (LocalLicenseCache) roSerializer.ReadObject(new MemoryStream(Json));
		}
		
		/// <summary>
		/// Saves this instance into an encrypted string
		/// </summary>
		/// <returns>Encrypted string</returns>
		public string Save()
		{
			MemoryStream stream = new MemoryStream();
			// Serializes to JSON bytes, Base64-encodes them so Encrypt receives ASCII text, then
			// encrypts that text.
			roSerializer.WriteObject(stream, this);
			if (stream.CanSeek)
				stream.Seek(0, SeekOrigin.Begin);
			return Convert.ToBase64String(stream.ToArray()).Encrypt();
		}
		
		

		[DataMember]
		public int TeamMemberCount
		{
			get => this._teamMemberCount;
			set
			{
				this._teamMemberCount = value;
				// Every assignment restamps the time, so writing the same count again still
				// restarts the expiry window. By default deserialization applies members in
				// alphabetical order, so the saved TeamMemberCountCreated is set after this setter
				// and the stored timestamp wins.
				this.TeamMemberCountCreated = DateTime.UtcNow;
			}			
		}

        [DataMember]
        public DateTime TeamMemberCountCreated { get => this._teamMemberCountCreated; set => this._teamMemberCountCreated = value; }
        /// <summary>
        /// True once the stamp plus the configured hours is at or before now. For example, a count
        /// stamped at 08:00 UTC with a 4-hour timeout expires at exactly 12:00. A cache whose count
        /// was never set keeps DateTime.MinValue and so reads as expired.
        /// </summary>
        public bool Expired => this.TeamMemberCountCreated.AddHours(LicenseHelperDotNet.LocalTeamMemberCacheTimeout) <= DateTime.UtcNow;
    }

	/// <summary>
	/// A holder that pairs a division name and a group name with role names keyed by Guid. The
	/// dictionary passed in is stored as given.
	/// </summary>
	public class RoleGroup
	{
		private Dictionary<System.Guid, System.String> mData;
		private System.String mGroupName;
		private System.String mDivName;
		private System.Boolean mIncludeCountInHeader;
		public RoleGroup(System.String inDivName, System.String inGrpName,
			Dictionary<System.Guid, System.String> inData)
		{
			DivName = inDivName;
			GroupName = inGrpName;
			Data = inData;
		}
		
		public Dictionary<System.Guid, System.String> Data { get => this.mData; set => this.mData = value; }
		public System.String GroupName { get => this.mGroupName; set => this.mGroupName = value; }
		public System.String DivName { get => this.mDivName; set => this.mDivName = value; }
		public System.Boolean IncludeCountInHeader { get => this.mIncludeCountInHeader; set => this.mIncludeCountInHeader = value; }
    }

	public class ValueContainer<T>
	{
		private System.Object value;
		public ValueContainer(System.Object inValue)
		{
			this.value = inValue;
		}
		public static implicit operator int(ValueContainer<T> v)
		{
			// This is an unboxing cast, so RawValue must be a boxed int exactly. A boxed long or
			// the string "5" throws InvalidCastException instead of converting.
			return (System.Int32)v.RawValue;
		}
		public static implicit operator bool(ValueContainer<T> v)
		{
			return (System.Boolean)v.RawValue;
		}

		public static implicit operator System.String(ValueContainer<T> v)
		{
			// Strings pass through unchanged, and any other type falls back to its ToString
			// output; for example, a boxed 42 becomes "42".
			if (v.RawValue is System.String)
			{
				return (System.String)v.RawValue;
			}

			return v.RawValue.ToString();
		}

		public override System.String ToString()
		{
			// Returns null for an empty container instead of throwing.
			if (value == null)
			{
				return null;
			}
			return value.ToString();
		}

		public System.Object Value
		{
			get
			{
				// Looks up a public instance property named Value on the wrapped object's runtime
				// type and reads it, returning null when the type has none. RawValue, by contrast,
				// returns the wrapped object itself.
				var p =
					value.GetType().GetProperty("Value", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
				if (p == null)
				{
					return null;
				}

				return p.GetValue(this.value);
			}
		}

		public System.Object RawValue { get => this.value; }
    }

	/// <summary>
	/// The constructor creates empty lists, but DataContract deserialization does not run
	/// constructors, so a list absent from the JSON comes back null.
	/// </summary>
	[DataContract]
	public class VerifyRoles
	{
		private List<System.String> mByGuid;
		private List<System.String> mByName;
		public VerifyRoles()
		{
			ByGuid = new List<System.String>();
			ByName = new List<System.String>();
		}
		[DataMember]
		public List<System.String> ByGuid { get => this.mByGuid; set => this.mByGuid = value; }
		[DataMember]
		public List<System.String> ByName { get => this.mByName; set => this.mByName = value; }
    }

	[DataContract]
	public class WhitelistRoles
	{
		private List<System.String> mByGuid;
		public WhitelistRoles()
		{
			// As with VerifyRoles, this list is only guaranteed non-null for instances built
			// through the constructor.
			ByGuid = new List<System.String>();
		}
		[DataMember]
		public List<System.String> ByGuid { get => this.mByGuid; set => this.mByGuid = value; }
    }
}
namespace ALVORIA.CrmDataProvider.ListMenuControl
{	
	/// <summary>
	/// A scrolling panel that fills its parent and hosts list menu items. It keeps its own list of
	/// ISelectable children so it can subscribe to their image events.
	/// </summary>
	[Designer(typeof(Designers.ContentContainerControlDesigner))]
	[Designer(typeof(Designers.ContentContainerControlDesigner))]
	public class ContentContainerControl : Panel
	{
		
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Mirrors the ISelectable children currently added, so each one is subscribed once and
		/// unsubscribed when it is removed.
		/// </summary>
		private List<Interfaces.ISelectable> controlsList = new List<Interfaces.ISelectable>();
		public ContentContainerControl()
		{
			InitializeComponent();
			this.Dock = DockStyle.Fill;
			this.AutoScroll = true;
		}
		
		protected override void OnControlAdded(ControlEventArgs e)
		{
			Interfaces.ISelectable inter = e.Control as Interfaces.ISelectable;
			if (inter != null)
			{
				// The Contains check stops a control that is added again from receiving duplicate
				// handlers.
				if (!controlsList.Contains(inter))
				{
					controlsList.Add(inter);
					inter.OnImageAdded += new EventHandler(OnAHasImageChange);
					inter.OnImageRemoved += new EventHandler(OnAHasNotImageChange);
				}
			}
			base.OnControlAdded(e);
			// Item height follows the parent ListMenuControl's PreferredItemSize. An item hosted
			// under any other parent keeps its own height.
			ListMenuItem item = e.Control as ListMenuItem;
			if(item != null)
			{
				ListMenuControl parent = this.Parent as ListMenuControl;
				if(parent != null)
				{
					item.Height = parent.PreferredItemSize;
				}
			}
		}
		
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			Interfaces.ISelectable inter = e.Control as Interfaces.ISelectable;
			if (inter != null)
			{
				if (controlsList.Contains(inter))
				{
					controlsList.Remove(inter);
					// Removing a newly built delegate works because delegates compare equal by
					// target and method.
					inter.OnImageAdded -= new EventHandler(OnAHasImageChange);
					inter.OnImageRemoved -= new EventHandler(OnAHasNotImageChange);
					// Recomputes the image panels, since the removed control may have been the
					// only one with an image.
					RefreshHasImages(null, null);
				}
			}
			
			base.OnControlRemoved(e);
		}
		
		private void OnAHasImageChange(object sender, EventArgs e)
		{
			// A parent ListMenuControl with AlignTextWithImage off leaves the panels untouched.
			// With no parent, or a parent of another type, the update goes ahead.
			if (this.Parent != null)
				if(this.Parent is ListMenuControl )
					if(!((ListMenuControl)this.Parent).AlignTextWithImage)
						return;
			// One item gaining an image is enough to show the panel on every item, so text lines
			// up across the list.
			foreach (Interfaces.ISelectable i in controlsList)
			{
				i.ShowImagePanel = true;
			}
		}
		
		private void OnAHasNotImageChange(object sender, EventArgs e)
		{
			if (this.Parent != null)
				if (this.Parent is ListMenuControl && !((ListMenuControl)this.Parent).AlignTextWithImage)
				{
					return;
				}

			// Scans for any remaining image. With three items where one loses its image, a second
			// item that still has one keeps all panels shown. If no item has an image, every panel
			// is hidden, and an empty list changes nothing.
			bool hasImage = false;
			foreach (Interfaces.ISelectable i in controlsList)
			{
				if (i.HasImage)
				{
					hasImage = true;
					break;
				}
			}
			foreach (Interfaces.ISelectable i in controlsList)
			{
				i.ShowImagePanel = hasImage;
			}

		}

		/// <summary>
		/// An internal entry point for recomputing panel visibility. It passes through the same
		/// AlignTextWithImage guard.
		/// </summary>
		internal void RefreshHasImages(object sender, EventArgs e)
		{
			OnAHasNotImageChange(null, null);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
namespace ALVORIA.CrmDataProvider.ListMenuControl.Designers
{

	public class ContentContainerControlDesigner : ScrollableControlDesigner
	{
		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			// Hides BackgroundImage from the property grid before the base designer processes the
			// set.
			properties.Remove("BackgroundImage");
			base.PreFilterProperties(properties);
		}
	}
	
	public class ListMenuControlParentDesigner : ParentControlDesigner
	{
		public override void Initialize(System.ComponentModel.IComponent component)
		{
			base.Initialize(component);
			if(this.Control is ListMenuControl)
			{
				// Lets controls be dropped into the inner WorkingArea at design time, registered
				// under the name WorkingArea.
				base.EnableDesignMode(((ListMenuControl)this.Control).WorkingArea, "WorkingArea");
			}
		}
		
		public override bool CanParent(System.Windows.Forms.Control control)
		{
			// Accepts any non-null control as a child; the designer overload below likewise
			// requires only a non-null designer with a non-null Control.
			return control != null;
		}
		
		public override bool CanParent(ControlDesigner controlDesigner)
		{
			if(controlDesigner != null)
				if(controlDesigner.Control != null)
				return true;
			return false;
		}
	}

	public class ListMenuHeaderDesigner : System.Windows.Forms.Design.ControlDesigner
	{
		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			// Removing these names before calling base keeps them out of a header's property grid.
			// Under the IDictionary contract, a name that is not present is simply skipped.
			properties.Remove("Location");
			properties.Remove("BackgroundImage");
			properties.Remove("Font");
			properties.Remove("Cursor");
			properties.Remove("Margin");
			properties.Remove("Padding");
			properties.Remove("MaximumSize");
			properties.Remove("MinimumSize");
			properties.Remove("AutoSize");
			properties.Remove("AutoSizeMode");
			properties.Remove("ForeColor");
			properties.Remove("Anchor");
			properties.Remove("DropDownImage");
			properties.Remove("Dock");
			properties.Remove("ImeMode");
			properties.Remove("RightToLeft");
			properties.Remove("Tag");
			properties.Remove("AccessibleDescription");
			properties.Remove("AccessibleName");
			base.PreFilterProperties(properties);
        }
	}

	public class ListMenuItemDesigner : System.Windows.Forms.Design.ControlDesigner
	{
		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			// Removes the same names as the header designer, so items and headers show the same
			// trimmed property grid.
			properties.Remove("BackgroundImage");
			properties.Remove("Font");
			properties.Remove("Cursor");
			properties.Remove("Margin");
			properties.Remove("Padding");
			properties.Remove("MaximumSize");
			properties.Remove("MinimumSize");
			properties.Remove("AutoSize");
			properties.Remove("AutoSizeMode");
			properties.Remove("ForeColor");
			properties.Remove("Location");
			properties.Remove("Anchor");
			properties.Remove("DropDownImage");
			properties.Remove("Dock");
			properties.Remove("ImeMode");
			properties.Remove("RightToLeft");
			properties.Remove("Tag");
			properties.Remove("AccessibleDescription");
			properties.Remove("AccessibleName");
			base.PreFilterProperties(properties);
			
		}
	}
}
