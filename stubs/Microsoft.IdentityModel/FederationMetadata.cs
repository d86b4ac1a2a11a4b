// Stand-in for the federation metadata types of Windows Identity Foundation 3.5 (Microsoft.IdentityModel,
// not served on NuGet): an entity with its application-service role, and the serializer that writes it
// as a WS-Federation metadata document. The document is written unsigned (no enveloped signature).
using System;
using System.Collections.ObjectModel;
using System.IdentityModel.Tokens;
using System.ServiceModel;
using System.Xml;
using Microsoft.IdentityModel.Protocols.WSIdentity;

namespace Microsoft.IdentityModel.Protocols.WSFederation.Metadata
{
    public abstract class MetadataBase
    {
    }

    public class EntityId
    {
        public EntityId(string id) { Id = id; }

        public string Id { get; private set; }
    }

    public class EntityDescriptor : MetadataBase
    {
        public EntityId EntityId { get; set; }
        public SigningCredentials SigningCredentials { get; set; }
        public Collection<RoleDescriptor> RoleDescriptors { get; } = new Collection<RoleDescriptor>();
    }

    public enum KeyType { Unspecified, Signing, Encryption }

    public class KeyDescriptor
    {
        public KeyDescriptor(SecurityKeyIdentifier ski) { KeyInfo = ski; }

        public SecurityKeyIdentifier KeyInfo { get; private set; }
        public KeyType Use { get; set; }
    }

    public abstract class RoleDescriptor
    {
        public Collection<Uri> ProtocolsSupported { get; } = new Collection<Uri>();
        public Collection<KeyDescriptor> Keys { get; } = new Collection<KeyDescriptor>();
    }

    public class ApplicationServiceDescriptor : RoleDescriptor
    {
        public Collection<DisplayClaim> ClaimTypesRequested { get; } = new Collection<DisplayClaim>();
        public Collection<EndpointAddress> TargetScopes { get; } = new Collection<EndpointAddress>();
        public Collection<EndpointAddress> PassiveRequestorEndpoints { get; } = new Collection<EndpointAddress>();
    }

    public class MetadataSerializer
    {
        private const string Md = "urn:oasis:names:tc:SAML:2.0:metadata";
        private const string Fed = "http://docs.oasis-open.org/wsfed/federation/200706";
        private const string Auth = "http://docs.oasis-open.org/wsfed/authorization/200706";
        private const string Ds = "http://www.w3.org/2000/09/xmldsig#";
        private const string Wsa = "http://www.w3.org/2005/08/addressing";
        private const string Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public void WriteMetadata(XmlWriter writer, MetadataBase metadata)
        {
            var entity = (EntityDescriptor)metadata;
            writer.WriteStartElement("EntityDescriptor", Md);
            writer.WriteAttributeString("ID", "_" + Guid.NewGuid());
            writer.WriteAttributeString("entityID", entity.EntityId.Id);
            foreach (ApplicationServiceDescriptor role in entity.RoleDescriptors)
            {
                writer.WriteStartElement("RoleDescriptor", Md);
                writer.WriteAttributeString("xsi", "type", Xsi, "fed:ApplicationServiceType");
                writer.WriteAttributeString("xmlns", "fed", null, Fed);
                writer.WriteAttributeString("protocolSupportEnumeration", string.Join(" ", role.ProtocolsSupported));
                foreach (KeyDescriptor key in role.Keys)
                {
                    writer.WriteStartElement("KeyDescriptor", Md);
                    if (key.Use != KeyType.Unspecified)
                        writer.WriteAttributeString("use", key.Use.ToString().ToLowerInvariant());
                    writer.WriteStartElement("KeyInfo", Ds);
                    foreach (SecurityKeyIdentifierClause clause in key.KeyInfo)
                    {
                        writer.WriteStartElement("X509Data", Ds);
                        writer.WriteElementString("X509Certificate", Ds, Convert.ToBase64String(((X509RawDataKeyIdentifierClause)clause).GetX509RawData()));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteStartElement("fed", "ClaimTypesRequested", Fed);
                foreach (DisplayClaim claim in role.ClaimTypesRequested)
                {
                    writer.WriteStartElement("auth", "ClaimType", Auth);
                    writer.WriteAttributeString("Uri", claim.ClaimType);
                    writer.WriteAttributeString("Optional", claim.Optional ? "true" : "false");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                WriteEndpoints(writer, "TargetScopes", role.TargetScopes);
                foreach (EndpointAddress endpoint in role.PassiveRequestorEndpoints)
                    WriteEndpoints(writer, "PassiveRequestorEndpoint", new[] { endpoint });
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Flush();
        }

        private static void WriteEndpoints(XmlWriter writer, string name, System.Collections.Generic.IEnumerable<EndpointAddress> endpoints)
        {
            writer.WriteStartElement("fed", name, Fed);
            foreach (EndpointAddress endpoint in endpoints)
            {
                writer.WriteStartElement("EndpointReference", Wsa);
                writer.WriteElementString("Address", Wsa, endpoint.Uri.AbsoluteUri);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}

namespace Microsoft.IdentityModel.Protocols.WSIdentity
{
    public class DisplayClaim
    {
        public DisplayClaim(string claimType)
        {
            ClaimType = claimType;
            Optional = true;
        }

        public string ClaimType { get; private set; }
        public bool Optional { get; set; }
    }
}
