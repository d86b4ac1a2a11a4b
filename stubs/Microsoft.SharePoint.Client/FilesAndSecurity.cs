// Stand-in for the SharePoint client object model (Microsoft.SharePoint.Client, not served on NuGet):
// files, folders, fields and role definitions as 001's NORVIRA names them. Nothing here reaches a
// server; ExecuteQuery refuses, so the REST path through SharepointBase does the work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.SharePoint.Client
{
    /// <summary>Column types, numbered as the REST FieldTypeKind values.</summary>
    public enum FieldType
    {
        Invalid = 0, Integer = 1, Text = 2, Note = 3, DateTime = 4, Counter = 5, Choice = 6, Lookup = 7,
        Boolean = 8, Number = 9, Currency = 10, URL = 11, Computed = 12, Threading = 13, Guid = 14,
        MultiChoice = 15, GridChoice = 16, Calculated = 17, File = 18, Attachments = 19, User = 20,
        Recurrence = 21, CrossProjectLink = 22, ModStat = 23, Error = 24, ContentTypeId = 25, OutcomeChoice = 32
    }

    public enum PermissionKind
    {
        EmptyMask = 0, ViewListItems = 1, AddListItems = 2, EditListItems = 3, DeleteListItems = 4,
        ApproveItems = 5, OpenItems = 6, ViewVersions = 7, DeleteVersions = 8, CancelCheckout = 9,
        ManagePersonalViews = 10, ManageLists = 12, ViewFormPages = 13, Open = 17, ViewPages = 18,
        BrowseDirectories = 26, UseClientIntegration = 37
    }

    public class SecurableObject : ClientObject
    {
        protected SecurableObject(ClientRuntimeContext inContext) : base(inContext)
        {
            RoleAssignments = new RoleAssignmentCollection(inContext);
        }

        public RoleAssignmentCollection RoleAssignments { get; }

        public void BreakRoleInheritance(bool copyRoleAssignments, bool clearSubscopes) { }
    }

    public enum RoleType
    {
        None = 0, Guest = 1, Reader = 2, Contributor = 3, WebDesigner = 4, Administrator = 5, Editor = 6
    }

    public class Principal : ClientObject
    {
        internal Principal(ClientRuntimeContext inContext) : base(inContext) { }

        public string LoginName { get; internal set; }
        public string Title { get; internal set; }
        public string Email { get; internal set; }
    }

    public class BasePermissions
    {
        private readonly HashSet<PermissionKind> kinds = new HashSet<PermissionKind>();

        public void Set(PermissionKind inPermissionKind) => kinds.Add(inPermissionKind);
        public bool Has(PermissionKind inPermissionKind) => kinds.Contains(inPermissionKind);
    }

    public class RoleDefinitionCreationInformation
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public BasePermissions BasePermissions { get; set; }
    }

    public class RoleDefinitionCollection : ClientObject, IEnumerable<RoleDefinition>
    {
        private readonly List<RoleDefinition> roles = new List<RoleDefinition>();

        internal RoleDefinitionCollection(ClientRuntimeContext inContext) : base(inContext) { }

        public RoleDefinition GetByName(string inName) => roles.Find(r => r.Name == inName) ?? new RoleDefinition(Context) { Name = inName };
        public RoleDefinition GetByType(RoleType inRoleType) => new RoleDefinition(Context) { Name = inRoleType.ToString() };

        public RoleDefinition Add(RoleDefinitionCreationInformation inInformation)
        {
            var role = new RoleDefinition(Context) { Name = inInformation.Name };
            roles.Add(role);
            return role;
        }

        public IEnumerator<RoleDefinition> GetEnumerator() => roles.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => roles.GetEnumerator();
    }

    public class RoleDefinitionBindingCollection : ClientObject
    {
        private readonly List<RoleDefinition> bindings = new List<RoleDefinition>();

        public RoleDefinitionBindingCollection(ClientRuntimeContext inContext) : base(inContext) { }

        public void Add(RoleDefinition inRoleDefinition) => bindings.Add(inRoleDefinition);
    }

    public class RoleAssignmentCollection : ClientObject
    {
        internal RoleAssignmentCollection(ClientRuntimeContext inContext) : base(inContext) { }

        public void Add(Principal inPrincipal, RoleDefinitionBindingCollection inRoleBindings) { }
    }

    public class RoleDefinition : ClientObject
    {
        internal RoleDefinition(ClientRuntimeContext inContext) : base(inContext) { }

        public string Name { get; set; }
    }

    public class Field : ClientObject
    {
        internal Field(ClientRuntimeContext inContext) : base(inContext) { }

        public string Title { get; set; }
        public string InternalName { get; set; }
        public FieldType FieldTypeKind { get; set; }
        public string SchemaXml { get; set; }
    }

    public enum AddFieldOptions
    {
        DefaultValue = 0, AddToDefaultContentType = 1, AddToNoContentType = 2, AddToAllContentTypes = 4
    }

    public class FieldCollection : ClientObject, IEnumerable<Field>
    {
        private readonly List<Field> fields = new List<Field>();

        internal FieldCollection(ClientRuntimeContext inContext) : base(inContext) { }

        public Field GetByInternalNameOrTitle(string inName) => fields.Find(f => f.InternalName == inName || f.Title == inName) ?? new Field(Context) { InternalName = inName };

        public Field AddFieldAsXml(string inSchemaXml, bool inAddToDefaultView, AddFieldOptions inOptions)
        {
            var field = new Field(Context) { SchemaXml = inSchemaXml };
            fields.Add(field);
            return field;
        }

        public IEnumerator<Field> GetEnumerator() => fields.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => fields.GetEnumerator();
    }

    public class File : ClientObject
    {
        internal File(ClientRuntimeContext inContext) : base(inContext) { }

        public string Name { get; internal set; }
        public string ServerRelativeUrl { get; internal set; }
        public bool Exists { get; internal set; }

        public ListItem ListItemAllFields => listItem ?? (listItem = new ListItem(Context));
        private ListItem listItem;
        public User LockedByUser => new User(Context) { ServerObjectIsNull = true };

        public ClientResult<Stream> OpenBinaryStream() => new ClientResult<Stream>();

        /// <summary>
        /// Refuses like ExecuteQuery: this stand-in has no client object server.
        /// </summary>
        public static void SaveBinaryDirect(ClientContext inContext, string inServerRelativeUrl, Stream inStream, bool inOverwriteIfExists)
        {
            throw new NotSupportedException("The client object model is not available; use the REST connection.");
        }

        public void CheckIn(string comment, CheckinType checkinType) { }
        public void DeleteObject() { }
    }

    public class FileCollection : ClientObject, IEnumerable<File>
    {
        private readonly List<File> files = new List<File>();

        internal FileCollection(ClientRuntimeContext inContext) : base(inContext) { }

        public File Add(FileCreationInformation inInformation)
        {
            var file = new File(Context) { Name = Path.GetFileName(inInformation.Url), ServerRelativeUrl = inInformation.Url };
            files.Add(file);
            return file;
        }

        public IEnumerator<File> GetEnumerator() => files.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => files.GetEnumerator();
    }

    public class Folder : SecurableObject
    {
        internal Folder(ClientRuntimeContext inContext) : base(inContext)
        {
            Files = new FileCollection(inContext);
            Folders = new FolderCollection(inContext);
        }

        public string Name { get; internal set; }
        public string ServerRelativeUrl { get; internal set; }
        public FileCollection Files { get; }
        public FolderCollection Folders { get; }

        public ListItem ListItemAllFields => listItem ?? (listItem = new ListItem(Context));
        private ListItem listItem;

        public void Update() { }
    }

    public class FolderCollection : ClientObject, IEnumerable<Folder>
    {
        private readonly List<Folder> folders = new List<Folder>();

        internal FolderCollection(ClientRuntimeContext inContext) : base(inContext) { }

        public Folder Add(string inUrl)
        {
            var folder = new Folder(Context) { Name = inUrl, ServerRelativeUrl = inUrl };
            folders.Add(folder);
            return folder;
        }

        public IEnumerator<Folder> GetEnumerator() => folders.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => folders.GetEnumerator();
    }

    public class FileCreationInformation
    {
        public byte[] Content { get; set; }
        public Stream ContentStream { get; set; }
        public bool Overwrite { get; set; }
        public string Url { get; set; }
    }

    public class CamlQuery
    {
        public string ViewXml { get; set; }
        public string FolderServerRelativeUrl { get; set; }
    }
}
