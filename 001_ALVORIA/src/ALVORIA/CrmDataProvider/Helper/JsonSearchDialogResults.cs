/*
 * Wraps a list of JsonSearchDialogItem objects and builds it from a JSON string with
 * JavaScriptSerializer, which fills the items property by name. FromJson logs through the shared
 * debugger when debugging is active. Any exception during parsing is logged and returned as null
 * instead of being thrown, so callers must check for null.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using static ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class JsonSearchDialogResults
    {
        List<JsonSearchDialogItem> _items;
        public JsonSearchDialogResults()
        {
            // A new instance starts with an empty list, so a result built here is never null
            // before anything sets it.
            items = new List<JsonSearchDialogItem>();
        }
        public List<JsonSearchDialogItem> items
        {
            get { return _items; }
            set { _items = value; }
        }
        public static JsonSearchDialogResults FromJson(string inJson)
        {
            PerfectCoding.IDebugger debugger = null;
            if (DebuggingIsActive)
            {
                debugger = UserDebugger.StartMemberDebugging((string)null);
            }
            try
            {
                var serializer = new JavaScriptSerializer();
                if (DebuggingIsActive && debugger != null)
                {
                    debugger.Information(Util.GetMethodDetails());
                }
                // The serializer creates the result through the parameterless constructor and then
                // sets the properties found in the JSON.
                var value = serializer.Deserialize<JsonSearchDialogResults>(inJson);
                if (DebuggingIsActive && debugger != null)
                {
                    debugger.Information(Util.GetMethodDetails());
                }
                return value;
            }
            catch(Exception e)
            {
                // Unlike the handler methods in this folder, this catch ignores ThrowOnException
                // and never rethrows.
                if (DebuggingIsActive && debugger != null)
                {
                    debugger.Error(e);
                }
            }
            finally
            {
                if (DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
            // Reached only after a caught exception. The null tells the caller that parsing
            // failed.
            return null;
        }
    }
}
