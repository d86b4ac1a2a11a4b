/*
 * Holds a tenant's link entry read from JSON and derives from its href a root address made of the
 * scheme, the host and the first three path segments.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web.Services.Description;

namespace PrintIx.JSON
{
    [DataContract]
    public class PrintIxTenant
    {
        private string _link;
        private bool _isTemplate;
        private string _tenantName;
        private System.Uri _rootUri;

        [DataMember(Name = "href")]
        public string Link { get => _link; set => _link = value; }
        [DataMember(Name = "templated")]
        public bool IsTemplate { get => _isTemplate; set => _isTemplate = value; }

        /// <summary>
        /// Not a data member; JSONPrintIxRoot fills it from the dictionary key after a cast.
        /// </summary>
        public string TenantName { get => _tenantName; set => _tenantName = value; }

        public string TemplateUri => Link;
        
        public System.Uri RootUri
        {
            get
            {
                if (_rootUri == null)
                {
                    var loLinkUri    = new System.Uri(Link);
                    var loTenantArgs = loLinkUri.AbsolutePath.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);

                    _rootUri = new System.Uri(loLinkUri.GetLeftPart(System.UriPartial.Authority) + "/" +
                                              string.Join("/", loTenantArgs.Take(3)));
                }

                return _rootUri;
            }
        }

        public string TenantPath => RootUri.AbsolutePath;
    }
}
