/*
 * Requests a security token over SOAP WS-Trust and returns the binary token text found in the
 * response. The environment string picks the token service endpoint, and the user name, password,
 * partner address and policy URI are filled into a fixed request envelope. The envelope is posted
 * synchronously, the reply is parsed as XML, and the first BinarySecurityToken is returned. The
 * shorter overload uses a 10-second timeout.
 */
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Xml;
using ALVORIA.CrmDataProvider.PerfectCoding;


namespace ALVORIA.CrmDataProvider.WebService
{
    public class CrmLiveTicket
    {

        public string GetWlidTicket(string userName, string password, string partner, string policy, string environment, int requestTimeoutSeconds)
        {
         
            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("WS URL Value:" + "https://login.windows-ppe.net/w.g/wstrust/cs.svc");


            string urlWSTProduction;
            // Matching is case-sensitive. "PPE" and "MSIT" select the same endpoint, while null,
            // "" and "Public" select the other, so a value like "public" throws ArgumentException
            // before any request is made.
            switch (environment)
            {
                case "PPE":
                    urlWSTProduction = "https://login.windows-ppe.net/w.g/wstrust/cs.svc";//MSIT
                    break;
                case "MSIT":
                    urlWSTProduction = "https://login.windows-ppe.net/w.g/wstrust/cs.svc";//MSIT
                    break;
                case "":
                    urlWSTProduction = "https://login.live.com/wstrust/cs.svc";//Public
                    break;
                case "Public":
                    urlWSTProduction = "https://login.live.com/wstrust/cs.svc";//Public
                    break;
                case null:
                    urlWSTProduction = "https://login.live.com/wstrust/cs.svc";//Public
                    break;
                default:
                    throw new ArgumentException("Environment is not supported.", "environment");
            }



            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("WS URL Value:" + urlWSTProduction);

            //通过HttpWebRequest发起请求
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(urlWSTProduction);
            // The request is a SOAP 1.1 POST, so the XML body must match the UTF-8 charset
            // declared in the content type.
            webrequest.Method = "POST";
            webrequest.ContentType = "text/xml; charset=utf-8";
            //超时时间
            webrequest.Timeout = requestTimeoutSeconds * 1000;
            //构建WST Live Token请求
            string requestTokenTemplateWST = @"<?xml version='1.0' encoding='UTF-8' standalone='no'?>
            <s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/' xmlns:wsse='http://schemas.xmlsoap.org/ws/2003/06/secext' xmlns:saml='urn:oasis:names:tc:SAML:1.0:assertion' xmlns:wsp='http://schemas.xmlsoap.org/ws/2002/12/policy' xmlns:wsu='http://schemas.xmlsoap.org/ws/2002/07/utility' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/03/addressing' xmlns:wssc='http://schemas.xmlsoap.org/ws/2004/04/sc' xmlns:wst='http://schemas.xmlsoap.org/ws/2004/04/trust' xmlns:ic='http://schemas.xmlsoap.org/ws/2005/05/identity' xmlns:xenc='http://www.w3.org/2001/04/xmlenc#'>
            <s:Header>
            <wsa:Action s:mustUnderstand='1'>http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</wsa:Action>
            <wsa:To s:mustUnderstand='1'>{4}</wsa:To>
            <wsa:MessageID>0</wsa:MessageID><wsse:Security>
    <wsse:UsernameToken wsu:Id='user'>
      <wsse:Username>{0}</wsse:Username>
      <wsse:Password>{1}</wsse:Password>
    </wsse:UsernameToken>
    <wsu:Timestamp Id='Timestamp'>
      <wsu:Created>1900-01-01T00:00:00Z</wsu:Created>
      <wsu:Expires>2999-12-31T23:59:59Z</wsu:Expires>
    </wsu:Timestamp>
  </wsse:Security></s:Header><s:Body><wst:RequestSecurityToken xmlns:wst='http://schemas.xmlsoap.org/ws/2005/02/trust'>
            <wsp:AppliesTo>
            <wsa:EndpointReference>
            <wsa:Address>{2}</wsa:Address>
            </wsa:EndpointReference>
            </wsp:AppliesTo>
            <wsp:PolicyReference URI='{3}'></wsp:PolicyReference>    
            <wst:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</wst:RequestType>
            </wst:RequestSecurityToken></s:Body></s:Envelope>";

            // Only the user name and password are XML-escaped, so a password like a<b becomes
            // a&lt;b. Partner and policy go in as given and must already be valid inside XML text
            // and an attribute.
            string requestTokenWST = string.Format(requestTokenTemplateWST, SecurityElement.Escape(userName), SecurityElement.Escape(password), partner, policy, urlWSTProduction);

            // These bytes are sent as the whole request body.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(requestTokenWST);

            //填充请求体
            using (Stream requestStream = webrequest.GetRequestStream())
            {
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();
            }
            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Send RSTR...");
            //发送请求并获取响应
            using (WebResponse webResponse = webrequest.GetResponse())
            {
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("RSTR response...");
                string wltToken;
                using (StreamReader sReader = new StreamReader(webResponse.GetResponseStream()))
                {
                    wltToken = sReader.ReadToEnd();
                }
                webResponse.Close();

                //解析XML
                XmlDocument xmlDoc = new XmlDocument();
                // LoadXml throws XmlException if the body is not well-formed XML.
                xmlDoc.LoadXml(wltToken);
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Loading RSTR XML  response...");



                // XPath prefixes resolve only through this manager, and each one must map to the
                // namespace URI the response actually uses. The trust namespace here is the
                // 2005/02 one used inside the request body.
                XmlNamespaceManager mgr = new XmlNamespaceManager(xmlDoc.NameTable);

                //选择节点
                mgr.AddNamespace("ps", "urn:passport:compact");
                mgr.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                mgr.AddNamespace("wst", "http://schemas.xmlsoap.org/ws/2005/02/trust");
                mgr.AddNamespace("wsse", "http://schemas.xmlsoap.org/ws/2003/06/secext");
                var nodes = xmlDoc.SelectNodes("/s:Envelope/s:Body/wst:RequestSecurityTokenResponse/wst:RequestedSecurityToken/wsse:BinarySecurityToken", mgr);

                // When several tokens match, only the first is used.
                if (nodes != null && nodes.Count > 0 && nodes[0] != null)
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Compact Ticket...");
                    // InnerText is the encoded token exactly as the service returned it.
                    return nodes[0].InnerText;
                }


                // A well-formed reply that does not contain the expected element path ends here
                // with a plain Exception.
                throw new Exception("The CrmLiveTicket is null.");
            }
        }
        /// <summary>
        /// Delegates with a 10-second timeout.
        /// </summary>
        public string GetWlidTicket(string userName, string password, string partner, string policy, string environment)
        {
            return this.GetWlidTicket(userName, password, partner, policy, environment, 10);
        }
    }
}
