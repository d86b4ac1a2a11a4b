/*
 * Exposes an EntityCollection as a node of the given XmlDocument, with one EntityElement child per
 * entity, appended in collection order at construction. Two named properties are read through
 * getter functions: whether more records exist and the paging cookie.
 */
using System;


internal sealed class EntityCollectionXmlNode : EntityXmlDocument<Microsoft.Xrm.Sdk.EntityCollection> {
    public EntityCollectionXmlNode(Microsoft.Xrm.Sdk.EntityCollection collection, System.Xml.XmlDocument document) : base(ResourceLookup.GetString(-1282852073), collection, document) {
        if (GetValue() != null) {
            foreach (Microsoft.Xrm.Sdk.Entity entity in GetValue().Entities) {
                this.AppendChild(new EntityElement(entity, document));
            }
        }
    }
    protected override System.Collections.Generic.Dictionary<string, System.Func<string>> GetPropertyAccessors() {
        // Built on first request and reused afterwards.
        if (propertyAccessors == null) {
            propertyAccessors = new System.Collections.Generic.Dictionary<string, System.Func<string>>(){{ ResourceLookup.GetString(-1282979325), new System.Func<string>(GetMoreRecords) }, { ResourceLookup.GetString(-1282979311), new System.Func<string>(GetPagingCookie) }};
        }
        return propertyAccessors;
    }
    private string GetMoreRecords() {
        Microsoft.Xrm.Sdk.EntityCollection collection = GetValue();
        // A null collection counts as having no more records.
        bool moreRecords = collection != null && collection.MoreRecords;
        if (!moreRecords) {
            return ResourceLookup.GetString(-1282729744);
        }
        return ResourceLookup.GetString(-1282620469);
    }
    private string GetPagingCookie() {
        Microsoft.Xrm.Sdk.EntityCollection collection = GetValue();
        string pagingCookie = collection != null ? collection.PagingCookie : null;
        // A blank or whitespace-only cookie comes back as null, the same as a missing collection.
        if (!string.IsNullOrWhiteSpace(pagingCookie)) {
            return GetValue().PagingCookie;
        }
        return null;
    }
}
