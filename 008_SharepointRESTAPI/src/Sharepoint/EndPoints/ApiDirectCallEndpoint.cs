/*
 * Builds URLs for direct API calls. FilteredQuery derives a sub-path from the action and passes it
 * as the single endpoint parameter to the base class, with filter and select turned off.
 */
using SharepointRESTAPI.JSON.Sharepoint;
using SharepointRESTAPI.Sharepoint.EndPoints;
using System.Collections.Generic;

namespace SharepointRESTAPI.Sharepoint.EndPoints
{
    public class ApiDirectCallEndpoint : EndPointBase
    {
        public ApiDirectCallEndpoint(SharepointBase inSPBase) : base(Constants.ENDPOINT_APIDIRECTCALL, inSPBase)
        {
        }

        protected override List<string> SelectColumns => null;

        public string FilteredQuery(eActions eAction, string[] inOptions = null)
        {
            string url = Constants.ENDPOINT_APIDIRECTCALL_SUB + eAction.ToString();
            // None gives an empty sub-path; any other action starts as the sub-path constant
            // followed by the action name.
            if (eAction == eActions.None)
            {
                url = string.Empty;
            }
            else if (eAction == eActions.UploadFile)
            {
                // UploadFile uses a template filled from inOptions instead, so inOptions must
                // supply every placeholder the template uses.
                string sTemplate = Constants.ENDPOINT_APIDIRECTCALL_SUB_PARAMS_UPLOADFILE;
                object[] oArg = inOptions;
                url = string.Format(sTemplate, oArg);
            }

            return FilteredQuery(new[] { url }, null as IEnumerable<FilterItemBase>, false, false);
        }

        public enum eActions
        {
            None,
            UploadFile,
        }
    }
}
