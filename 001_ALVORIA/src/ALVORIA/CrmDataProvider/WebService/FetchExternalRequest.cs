/*
 * Describes a download request: the kind of external source, a list of file URIs, and a
 * correlation ID fixed as a new Guid when the instance is created. SourceFiles stays null until it
 * is set.
 */
using System;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Download Request
    /// </summary>
    public class FetchExternalRequest
    {
        public enum eExternalSources
        {
            Sharepoint,
            AzureBlobStorage,
            Unknown
        }


        private eExternalSources _source;
        private List<Uri> _SourceFiles;
        private readonly Guid _correlationID = Guid.NewGuid();

        public FetchExternalRequest() { }

        public eExternalSources Source { get => this._source; set => _source = value; }

        public List<Uri> SourceFiles { get => this._SourceFiles; set => _SourceFiles = value; }

        public Guid CorrelationID => this._correlationID;
    }
}
