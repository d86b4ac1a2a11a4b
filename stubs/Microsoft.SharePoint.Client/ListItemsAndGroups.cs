// Stand-in for the SharePoint client object model (Microsoft.SharePoint.Client, not served on NuGet):
// list items, field values, users and groups, content types and the client exceptions that 001 names.
// Like the rest of this stand-in it holds values only; ExecuteQuery refuses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Client
{
    public class ClientResult<T>
    {
        public T Value { get; internal set; }
    }

    public class ListItem : SecurableObject
    {
        internal ListItem(ClientRuntimeContext inContext) : base(inContext) { }

        public Dictionary<string, object> FieldValues { get; } = new Dictionary<string, object>();
        public List ParentList => parentList ?? (parentList = new List(Context));
        private List parentList;

        public object this[string inFieldName]
        {
            get { object value; return FieldValues.TryGetValue(inFieldName, out value) ? value : null; }
            set { FieldValues[inFieldName] = value; }
        }

        public void Update() { }
    }

    public class ListItemCollection : ClientObject, IEnumerable<ListItem>
    {
        private readonly List<ListItem> items = new List<ListItem>();

        internal ListItemCollection(ClientRuntimeContext inContext) : base(inContext) { }

        public IEnumerator<ListItem> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class ListCreationInformation
    {
        public string Title { get; set; }
        public int TemplateType { get; set; }
    }

    public class FieldLookupValue
    {
        public int LookupId { get; set; }
        public string LookupValue { get; internal set; }
    }

    public class FieldUserValue : FieldLookupValue
    {
        public string Email { get; internal set; }
    }

    public class ContentTypeId
    {
        public string StringValue { get; internal set; }
    }

    public class ContentType : ClientObject
    {
        internal ContentType(ClientRuntimeContext inContext) : base(inContext) { }

        public string Name { get; internal set; }
        public ContentTypeId Id { get; internal set; }
    }

    public class ContentTypeCollection : ClientObject, IEnumerable<ContentType>
    {
        private readonly List<ContentType> contentTypes = new List<ContentType>();

        internal ContentTypeCollection(ClientRuntimeContext inContext) : base(inContext) { }

        public IEnumerator<ContentType> GetEnumerator() => contentTypes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => contentTypes.GetEnumerator();
    }

    public class User : Principal
    {
        internal User(ClientRuntimeContext inContext) : base(inContext) { }
    }

    public class UserCollection : ClientObject, IEnumerable<User>
    {
        private readonly List<User> users = new List<User>();

        internal UserCollection(ClientRuntimeContext inContext) : base(inContext) { }

        public User AddUser(User inUser)
        {
            users.Add(inUser);
            return inUser;
        }

        public IEnumerator<User> GetEnumerator() => users.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => users.GetEnumerator();
    }

    public class GroupCreationInformation
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class Group : Principal
    {
        internal Group(ClientRuntimeContext inContext) : base(inContext)
        {
            Users = new UserCollection(inContext);
        }

        public int Id { get; internal set; }
        public new string Title { get; set; }
        public string Description { get; set; }
        public UserCollection Users { get; }
    }

    public class GroupCollection : ClientObject, IEnumerable<Group>
    {
        private readonly List<Group> groups = new List<Group>();

        internal GroupCollection(ClientRuntimeContext inContext) : base(inContext) { }

        public Group Add(GroupCreationInformation inInformation)
        {
            var group = new Group(Context) { Id = groups.Count + 1, Title = inInformation.Title, Description = inInformation.Description };
            groups.Add(group);
            return group;
        }

        public Group GetById(int inId) => groups.Find(g => g.Id == inId);
        public IEnumerator<Group> GetEnumerator() => groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => groups.GetEnumerator();
    }

    public class ServerException : Exception
    {
        public ServerException(string inMessage, int inServerErrorCode, string inServerErrorTypeName) : base(inMessage)
        {
            ServerErrorCode = inServerErrorCode;
            ServerErrorTypeName = inServerErrorTypeName;
        }

        public int ServerErrorCode { get; }
        public string ServerErrorTypeName { get; }
    }

    public class PropertyOrFieldNotInitializedException : InvalidOperationException
    {
        public PropertyOrFieldNotInitializedException(string inMessage) : base(inMessage) { }
    }
}
