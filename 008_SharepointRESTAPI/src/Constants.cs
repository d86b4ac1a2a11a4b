namespace SharepointRESTAPI
{
    /// <summary>
    /// Header names, methods, content types and endpoint templates of the REST interface.
    /// </summary>
    public static class Constants
    {
        public const string USER_AGENT = "SharepointRESTAPI";
        public const string JSON_CONTENT_TYPE = "application/json;odata=minimalmetadata";
        public const string ATOM_CONTENT_TYPE = "application/atom+xml";

        public const string REQUEST_HEADER_USER_AGENT = "User-Agent";
        public const string REQUEST_HEADER_CONTENT_TYPE = "Content-Type";
        public const string RESPONSE_HEADER_LOCATION = "Location";

        public const string BASE_WEB_METHOD_POST = "POST";
        public const string BASE_WEB_METHOD_PUT = "PUT";
        public const string BASE_WEB_METHOD_MERGE = "MERGE";
        public const string WEB_METHOD_DELETE = "DELETE";

        public const string SP_HEADER_METHOD_OVERRIDE = "X-HTTP-Method";
        public const string SP_HEADER_IFMATCH = "IF-MATCH";
        public const string SP_HEADER_IFMATCH_ALLMATCH = "*";
        public const string WEB_HEADER_REQUEST_FORMDIGEST = "X-RequestDigest";
        public const string WEB_HEADER_REQUEST_FORMBASE = "X-FORMS_BASED_AUTH_ACCEPTED";
        public const string WEB_HEADER_REQUEST_FORMBASE_VALUE = "f";

        public const string QUERYSTRING_FILTER = "$filter=";
        public const string SELECT_EXPRESSION = "&$select=";

        /// <summary>
        /// {0} is the path below the web's API root.
        /// </summary>
        public const string ENDPOINT_APIDIRECTCALL = "_api/web/{0}";
        public const string ENDPOINT_APIDIRECTCALL_SUB = "";
        /// <summary>
        /// {0} server relative folder, {1} file name, {2} overwrite flag.
        /// </summary>
        public const string ENDPOINT_APIDIRECTCALL_SUB_PARAMS_UPLOADFILE = "GetFolderByServerRelativeUrl('{0}')/Files/add(url='{1}',overwrite={2})";
        public const string ENDPOINT_CONTEXTINFO = "_api/contextinfo";
        public const string ENDPOINT_LISTS = "_api/web/lists";
    }
}
