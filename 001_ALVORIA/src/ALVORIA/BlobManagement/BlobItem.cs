using System;
using System.Linq;
using System.Xml.Linq;

namespace ALVORIA.BlobManagement
{
    /// <summary>
    /// Base Class for Blob based management
    /// </summary>
    public class BlobItem
    {
        string id;
        string name;
        XElement source = null;

        public enum BlobItemType
        {
            Undefined,
            File,
            Folder
        }

        private BlobItemType _BlobItemType;

        public BlobItem(XElement source, BlobItemType inType)
        {
            this._source = source;
            ItemType = inType;
        }

        public BlobItem() : this(null, BlobItemType.Undefined)
        {
        }
        /// <summary>
        /// Get the Item Identifier, the Files relative name between the container and the file
        /// </summary>
        public string ItemId
        {
            get
            {
                if (id == null)
                {
                    // Takes the first Name anywhere under the source and stays null when there is
                    // none, so the lookup is repeated on each call.
                    id = this._source?.Descendants("Name")?.FirstOrDefault()?.Value;
                }
                return id;
            }
        }
        /// <summary>
        /// Name, suported as "last name".  Lightweight virtual filesystem support for locating independent component
        /// </summary>
        public string Name
        {
            get
            {
                if (name == null)
                {
                    // A trailing "/" is removed first so that folders keep their last segment,
                    // e.g. "a/b/c/" gives "c".
                    var tmp = (ItemId??string.Empty).TrimEnd('/');
                    if ( tmp.Contains("/")  )
                    {
                        name = tmp.Substring(tmp.LastIndexOf("/")+1).Trim('/');
                    } else
                    {
                        name = tmp;
                    }
                }

                if ( !string.IsNullOrWhiteSpace(name))
                {
                    return name;
                }

                // Falls back to the full ItemId when the last segment is empty or white space, and
                // this can be null.
                return this.id ; 
            }
            set { name = value; }
        }

        public BlobItemType ItemType { get => _BlobItemType; private set => _BlobItemType = value; }

        /// <summary>
        /// The system will always keep the original source client side, this would be a good entry
        /// point for debug tracing more information.
        /// </summary>
        protected XElement _source { get => source; set => source = value; }
    }
}
