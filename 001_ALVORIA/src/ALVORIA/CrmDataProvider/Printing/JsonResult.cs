/*
 * Holds a success flag, a token string and a list of GoogleCloudPrinter objects, each behind a
 * lowercase get/set property that reads or writes its private field with no checks or conversion.
 */
using System.Collections.Generic;
using ALVORIA.CrmDataProvider.Printing.GoogleCloud;
using ALVORIA.CrmDataProvider.Printing.PDFPrint;

namespace ALVORIA.CrmDataProvider.Printing
{
    public class JsonResult
    {
        private bool _success;
        private string _token;
        private List<GoogleCloudPrinter> _printers;

        public bool success
        {
           get
           {
             return this._success;
           }
           set
           {
             this._success = value;
           }
        }

        public string xsrf_token
        {
           get
           {
             return this._token;
           }
           set
           {
             this._token = value;
           }
        }

        /// <summary>
        /// Hands out the stored list itself rather than a copy, so callers share and can change it;
        /// it is null until assigned.
        /// </summary>
        public List<GoogleCloudPrinter> printers
        {
           get
           {
             return this._printers;
           }
           set
           {
             this._printers = value;
           }
        }
   }
}
