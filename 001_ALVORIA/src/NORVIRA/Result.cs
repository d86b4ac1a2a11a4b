/*
 * Settable properties for a single item or file record, with no parsing, defaults or checks of its
 * own. Nested objects such as File, Folder and Versions are separate types, and scalar fields keep
 * the raw form they are given. Names such as __metadata and the OData__ prefixes are used as they
 * stand, because a serializer that matches by member name would expect exactly these keys.
 */
using System.IO;

namespace NORVIRA
{
public class Result 
{
	public Metadata __metadata { get; set; }
	
	public FirstUniqueAncestorSecurableObject FirstUniqueAncestorSecurableObject { get; set; }
	
	public RoleAssignments RoleAssignments { get; set; }
	
	public AttachmentFiles AttachmentFiles { get; set; }
	
	public ContentType ContentType { get; set; }
	
	public FieldValuesAsHtml FieldValuesAsHtml { get; set; }
	
	public FieldValuesAsText FieldValuesAsText { get; set; }
	
	public FieldValuesForEdit FieldValuesForEdit { get; set; }
	
	public File File { get; set; }
	
	public Folder Folder { get; set; }
	
	public ParentList ParentList { get; set; }
	
	public int FileSystemObjectType { get; set; }
	
	/// <summary>
	/// Id (string) and ID (int) are two separate properties that differ only in case, so they
	/// cannot be merged or renamed to match each other.
	/// </summary>
	public string Id { get; set; }
	
	public int ID { get; set; }
	
	public string ContentTypeId { get; set; }
	
	/// <summary>
	/// Created and Modified are raw strings, and nothing here parses them, so callers must convert
	/// them to dates themselves.
	/// </summary>
	public string Created { get; set; }
	
	public int AuthorId { get; set; }
	
	public string Modified { get; set; }
	
	public int EditorId { get; set; }
	
	/// <summary>
	/// Typed as object, so it holds whatever value is assigned without conversion.
	/// </summary>
	public object OData__CopySource { get; set; }
	
	public object CheckoutUserId { get; set; }
	
	public string OData__UIVersionString { get; set; }
	
	public string GUID { get; set; }
	
	public string Title { get; set; }
	
	public CheckedOutByUser CheckedOutByUser { get; set; }
	
	public ListItemAllFields ListItemAllFields { get; set; }
	
	public LockedByUser LockedByUser { get; set; }
	
	public ModifiedBy ModifiedBy { get; set; }
	
	public Versions Versions { get; set; }
	
	public string CheckInComment { get; set; }
	
	public int CheckOutType { get; set; }
	
	public string ContentTag { get; set; }
	
	public int CustomizedPageStatus { get; set; }
	
	public string ETag { get; set; }
	
	/// <summary>
	/// Defaults to false when never set, so it reads the same as a real false value.
	/// </summary>
	public bool Exists { get; set; }
	
	/// <summary>
	/// Length is a string rather than a number, so callers must parse it before doing arithmetic
	/// with it.
	/// </summary>
	public string Length { get; set; }
	
	public int Level { get; set; }
	
	public int MajorVersion { get; set; }
	
	public int MinorVersion { get; set; }
	
	public string Name { get; set; }
	
	public string ServerRelativeUrl { get; set; }
	
	public string TimeCreated { get; set; }
	
	public string TimeLastModified { get; set; }
	
	public int UIVersion { get; set; }
	
	public string UIVersionLabel { get; set; }

}
}
