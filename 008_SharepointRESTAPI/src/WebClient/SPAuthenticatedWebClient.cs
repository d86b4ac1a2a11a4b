/*
 * Provides a SharePoint web client that copies the authentication headers it is given onto itself
 * when it is constructed. Both request and response hooks are empty, so those headers are all it
 * adds to what SPWebClientBase builds. The shorter constructors chain to the full one, defaulting
 * the content type to Application and the accept type to All.
 */
using SharepointRESTAPI.Authentication;
using SharepointRESTAPI.Debugging;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;

namespace SharepointRESTAPI.WebClient
{
    public class SPAuthenticatedWebClient : SPWebClientBase
    {
        public SPAuthenticatedWebClient(StringBuilder tracer = null, Stream inRequestContent = null, Dictionary<string, string> inAuthHeaders = null) : this(eDataFlavour.Application, eDataFlavour.All, tracer, inRequestContent, inAuthHeaders)
        {
           
        }

        public SPAuthenticatedWebClient(eDataFlavour inDataFlavour, StringBuilder tracer = null, Stream inRequestContent = null, Dictionary<string, string> inAuthHeaders = null) : this(inDataFlavour, eDataFlavour.All, tracer, inRequestContent, inAuthHeaders)
        {
           
        }

        /// <summary>
        /// The headers are applied after the base constructor has run, so SetHeader works on a
        /// fully initialised client. A null dictionary adds no headers.
        /// </summary>
        public SPAuthenticatedWebClient(eDataFlavour inDataFlavourContentType, eDataFlavour inDataFlavourAccepts, StringBuilder tracer = null, Stream inRequestContent = null, Dictionary<string, string> inAuthHeaders = null) : base(inDataFlavourContentType, inDataFlavourAccepts, tracer, inRequestContent)
        {
            if (inAuthHeaders != null)
            {
                foreach (var _header in inAuthHeaders)
                {
                    this.SetHeader(_header.Key, _header.Value);
                }
            }
        }

        /// <summary>
        /// This hook is left empty, so authentication depends only on the headers set in the
        /// constructor.
        /// </summary>
        protected override void OnExecuteWebRequest(WebRequest reqest)
        {
            
        }

        protected override void OnRetrieveWebRequest(WebResponse reqest)
        {
           
        }
    }
}
