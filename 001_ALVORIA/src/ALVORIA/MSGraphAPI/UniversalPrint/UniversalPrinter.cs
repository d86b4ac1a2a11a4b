/*
 * Endpoint type addressed under "print/printers", plus a static routine that refreshes the Graph
 * tokens stored inside CRM printer configuration records. For each matching record whose URI
 * carries a password, the routine loads the token connection from that value and refreshes it. It
 * then writes the saved connection back into the URI and updates the record. It returns how many
 * records were updated.
 */
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Printing;
using System.Linq;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    public class UniversalPrinter : UniversalPrinterBase
    {
        public UniversalPrinter(JSONUniversalPrinter inJson, MsGraphAPI inHandler) : base(inJson, inHandler)
        {
        }

        public override string GraphName
        {

            get { return "print/printers"; }
        }

        public static int UpdateAdalTokensInPrinters(ManagedConnection mc)
        {
            PrinterConfiguration pc; 

            QueryExpression getTemplates   = new QueryExpression( PrinterConfiguration.EntityName);
            getTemplates.ColumnSet         = new ColumnSet( PrinterConfiguration.FieldNameUri);
            // Only the URI column is fetched, and only for records whose type field begins with
            // the printer type value.
            getTemplates.Criteria.AddCondition( PrinterConfiguration.FieldNameType, ConditionOperator.BeginsWith,
                PrinterConfiguration.PrinterTypeInt);
            
            int updateCount =0;
            foreach (Entity printerConfigALVORIA in mc.CrmCommunicator.RetrieveMultiple(getTemplates).Entities)
            {
                string uri = printerConfigALVORIA.GetAttributeValue<string>( PrinterConfiguration.FieldNameUri) ?? string.Empty;
                // The check is case-insensitive; a record with no URI becomes an empty string and
                // is skipped.
                if (uri.ToLower().Contains("pass="))
                {
                    pc = new PrinterConfiguration(uri);
                    // ALVORIA-privatecloud will not have a password encrypted to work-around
                    // PassWord is stored URL-encoded (also by UpdateToken), so it is decoded first.
                    string pass = System.Net.WebUtility.UrlDecode(pc.PassWord);
                    // If decryption throws, the URL-decoded value is used as it is.
                    try{pass = DataConversion.DecryptStringAES(pass);}  catch{}
                    AdalGraph adal = AdalGraph.Load(pass);
                    // An exception from the refresh or the update ends the loop; records already
                    // updated stay updated.
                    adal.RefreshToken();
                    pc.UpdateToken(adal.SaveConnection(null));
                    printerConfigALVORIA[PrinterConfiguration.FieldNameUri] = pc.ToString();
                    mc.CrmCommunicator.Update(printerConfigALVORIA);
                    updateCount++;
                }
            }

            return updateCount;
        }

    }
}
