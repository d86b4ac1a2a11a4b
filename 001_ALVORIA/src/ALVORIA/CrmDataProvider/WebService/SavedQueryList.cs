/*
 * Holds a saved query's name and layout XML in settable properties, starting both null with an
 * empty error list.
 */
using System.Collections;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class SavedQueryList
    {
        string _Name;
        string _LayoutXML;
        ArrayList _ErrorList;

        public SavedQueryList()
        {
            _ErrorList = new ArrayList();
        }

        public string Name { get { return _Name; } set { _Name = value; } }
        public string LayoutXML { get { return _LayoutXML; } set { _LayoutXML = value; } }
    }
}
