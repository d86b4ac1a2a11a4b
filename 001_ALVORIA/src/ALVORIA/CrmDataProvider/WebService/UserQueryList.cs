/*
 * Holds a user query's name, layout XML, fetch XML, returned type code and id as plain settable
 * strings. All of them start null, and the error list starts empty.
 */
using System.Collections;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class UserQueryList
    {
        string _Name;
        string _LayoutXML;
        string _FetchXML;
        string _returnedtypecode;
        string _userqueryid;
        ArrayList _ErrorList;

        public UserQueryList()
        {
            _ErrorList = new ArrayList();
        }

        public string Name { get { return _Name; } set { _Name = value; } }
        public string LayoutXML { get { return _LayoutXML; } set { _LayoutXML = value; } }
        public string FetchXML { get { return _FetchXML; } set { _FetchXML = value; } }
        /// <summary>
        /// The type code and the id are stored as raw strings, so setting them does no parsing or
        /// checking.
        /// </summary>
        public string returnedtypecode { get { return _returnedtypecode; } set { _returnedtypecode = value; } }
        public string userqueryid { get { return _userqueryid; } set { _userqueryid = value; } }
    }
}
