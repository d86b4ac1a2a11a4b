/*
 * Provides a SharePoint web client that adds nothing to requests or responses: both hooks are
 * empty, so requests go out exactly as SPWebClientBase builds them. The shorter constructors
 * default the content type to Application and the accept type to All.
 */
using SharepointRESTAPI.Debugging;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;

namespace SharepointRESTAPI.WebClient
{
    public class SPAnonymousWebClient : SPWebClientBase
    {
        /// <summary>
        /// Chains through the two-flavour constructor, so all setup happens in the base class.
        /// </summary>
        public SPAnonymousWebClient(StringBuilder tracer = null, Stream inRequestContent = null) : this(eDataFlavour.Application, eDataFlavour.All, tracer, inRequestContent)
        {
        }

        public SPAnonymousWebClient(eDataFlavour inDataFlavour, StringBuilder tracer = null, Stream inRequestContent = null) : this(inDataFlavour, eDataFlavour.All, tracer, inRequestContent)
        {
           
        }

        public SPAnonymousWebClient(eDataFlavour inDataFlavourContentType, eDataFlavour inDataFlavourAccepts, StringBuilder tracer = null, Stream inRequestContent = null) : base(inDataFlavourContentType, inDataFlavourAccepts, tracer, inRequestContent)
        {
        }

        /// <summary>
        /// This hook is left empty, so no credentials or headers are added before execution.
        /// </summary>
        protected override void OnExecuteWebRequest(WebRequest reqest)
        {
            
        }

        protected override void OnRetrieveWebRequest(WebResponse reqest)
        {
           
        }
    }
}
