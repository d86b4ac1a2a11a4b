/*
 * Common base for Graph print endpoints: a subclass supplies the route prefix, and each request
 * goes to "{GraphName}/{PrinterId}/jobs/..." through the shared MsGraphAPI handler. A job flows
 * through CreatePrintJob, CreateUploadSession, UploadFile, VerifyUpload and StartPrintJob. The job
 * response from the first call is passed to the later ones, and CancelPrintJob takes that same
 * response. Document-level calls address the first document listed in the job response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    public abstract class UniversalPrinterBase
    {
        public abstract string GraphName { get; }
        
        protected MsGraphAPI _handler { get; set; }
        
        
        protected JSONUniversalPrinter _data { get; set; }

        /// <summary>
        /// Read from the Graph JSON on each access, so a null _data makes it throw.
        /// </summary>
        public string PrinterId => _data.id;

        public UniversalPrinterBase(JSONUniversalPrinter inJson, MsGraphAPI inHandler)
        {
            _data = inJson;
            _handler = inHandler;
        }

        public JSONPrintJobPrinterResponse CreatePrintJob(JSONEmptyJob inJobDetails = null)
        {
            
            
            JSONPrintJobPrinterRequest req = new JSONPrintJobPrinterRequest();
            ConfigurationPrinter configuration = new ConfigurationPrinter();
            configuration.OdataType = "microsoft.graph.printerJobConfiguration";

            configuration.pageRanges =
                new List<PrinterPageRange>() {new PrinterPageRange() {OdataType = "microsoft.graph.printerPageRange", start = 1, end = 1}};
            configuration.dpi = 600;
            configuration.copies = 1;
            configuration.pagesPerSheet = 1;
            configuration.finishings = new List<string> {(printFinishing.none.ToString())};
            req.configuration = configuration;

            string jsonData = string.Empty;
            // With no details, the request body is fixed: pages 1 to 1, 600 dpi, one copy, one
            // page per sheet and no finishing.
            if (inJobDetails == null)
            {
                jsonData = "{\r\n    \"configuration\": {\r\n        \"@odata.type\": \"microsoft.graph.printerJobConfiguration\",\r\n        \"pageRanges\": [\r\n            {\r\n                \"@odata.type\": \"microsoft.graph.printerPageRange\",\r\n                \"start\": 1,\r\n                \"end\": 1\r\n            }\r\n        ],\r\n        \"dpi\": 600,\r\n        \"copies\": 1,\r\n        \"pagesPerSheet\": 1,\r\n        \"finishings\": [\r\n            \"none\"\r\n        ]\r\n    \r\n    }\r\n}";
            }
            else
            {
                // Gaps are filled on the caller's own object: finishings become "none", and a null
                // or empty page range list becomes pages 1 to 999.
                if (inJobDetails.finishings == null)
                    inJobDetails.finishings = new List<string>() {"none"};
                if ((inJobDetails.pageRanges?.Count ?? 0) == 0 )
                    inJobDetails.pageRanges =  new List<PrinterPageRange>() {
                        new PrinterPageRange()
                        {
                            start = 1, 
                            end = 999
                        }
                    };
                // The serialized details become the value of a top-level "configuration" key.
                jsonData = "{\r\n    \"configuration\": " + inJobDetails.ToJsonStringUTF8() + "\r\n}";
                    
            }

            // Line breaks are stripped from either body before its UTF-8 bytes are posted, and the
            // response is read as the created job.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonData.Replace("\r\n","")));
            if (stream.CanSeek)
            {
                stream.Seek (0, SeekOrigin.Begin );
            }
            return _handler.Query<JSONPrintJobPrinterResponse>($"{this.GraphName}/{PrinterId}/jobs/",
                null, HttpMethod.Post,stream);
        }

        public void CancelPrintJob(JSONPrintJobPrinterResponse resp)
        {
            // Posts to the job's cancel action; the response is not returned.
            _handler.Query<JSONPrintJobPrinterResponse>($"{this.GraphName}/{PrinterId}/jobs/{resp.id}/cancel", null, HttpMethod.Post, null);
        }

        public JSONUploadSessionResponse CreateUploadSession(JSONPrintJobPrinterResponse resp, string inFileName, long inSize)
        {
            var jsonUploadSesion = new JSONPrintDocumentUploadSession();
            jsonUploadSesion.properties = new JSONPrintDocumentUploadProperties()
            {
                contentType = IX.Fox.SystemFileFox.ValidMimeTypes.ContainsKey(Path.GetExtension(inFileName))
                    ? IX.Fox.SystemFileFox.ValidMimeTypes[Path.GetExtension(inFileName)]
                    : "application/pdf",
                documentName = inFileName,
                size = inSize
            };

            JSONPrintDocumentUploadSession jsonString = jsonUploadSesion;
            
            // First throws if the job response lists no documents.
            JSONUploadSessionResponse response = _handler.Query<JSONUploadSessionResponse>($"{this.GraphName}/{PrinterId}/jobs/{resp.id}/documents/{resp.documents.First().id}/createUploadSession",
                null, HttpMethod.Post,jsonString.ToStream());
            
            return response;
        }

        public void VerifyUpload(JSONPrintJobPrinterResponse resp)
        {
            // Any exception from the validation request is caught and dropped, so callers learn
            // nothing of a failed validation.
            try
            {
                _handler.Query<JSONUploadSessionResponse>($"{this.GraphName}/{PrinterId}/jobs/{resp.id}/documents/{resp.documents.First().id}/microsoft.graph.validateUpload",
                    null, HttpMethod.Get, null);
            }
            catch
            {
            }
            
        }

        public void UploadFile(JSONUploadSessionResponse session, byte[] content, string inMediaType = "application/oxps")
        {
            // The bytes are sent by PUT straight to the session's uploadUrl through the external
            // debugger helper rather than through Query. The callback sets Content-Length to the
            // array length and replaces any Content-Type with inMediaType. Print passes
            // application/pdf instead of the application/oxps default.
            MsGraphAPI.ExternalDebugger(() => new HttpRequestMessage(HttpMethod.Put, session.uploadUrl),
                _handler.ExternalDebuggerGuid, new MemoryStream(content), false, null,
                (req) =>
            {
                req.Content.Headers.ContentLength = content.Length;
                req.Content.Headers.Remove("Content-Type");
                req.Content.Headers.Add("Content-Type", inMediaType);
                
            });
        }



        // print has started 
        public JSONPrintJobStatus StartPrintJob(JSONPrintJobPrinterResponse resp)
        {
            
             // Posts the start action and returns the status Graph sends back.
             JSONPrintJobStatus jPs = _handler.Query<JSONPrintJobStatus>($"{this.GraphName}/{PrinterId}/jobs/{resp.id}/microsoft.graph.start",
                null, HttpMethod.Post, null);

             return jPs;
             

        }


    }
}
