/*
 * Holds the outcome of a download request, keyed by each source URI of the request, with each
 * value starting as a null byte array. The constructor replaces the generated correlation ID with
 * the request's; a null SourceFiles or duplicate URIs make ToDictionary throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Download Result
    /// </summary>
    public class FetchExternalResult
    {
        
        private Guid _correlationID = Guid.NewGuid();
        public FetchExternalResult(FetchExternalRequest inSourceReq)
        {
            setCorrelationID(inSourceReq.CorrelationID);
            Result = inSourceReq.SourceFiles.ToDictionary(k => k, v => (byte[])null);
        }

        public Guid CorrelationID { get => this._correlationID; }
        private void setCorrelationID(Guid value) => this._correlationID = value;


        private Dictionary<Uri, byte[]> _Result;
        public Dictionary<Uri, byte[]> Result { get => this._Result; set => _Result = value; }
    }
}
