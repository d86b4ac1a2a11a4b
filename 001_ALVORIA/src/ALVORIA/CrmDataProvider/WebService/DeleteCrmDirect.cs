/*
 * Holds an entity name and id for a direct delete; each setter lower-cases its value, so setting
 * null throws.
 */
using System;

namespace ALVORIA.CrmDataProvider.WebService {
    public class DeleteCrmDirect {
        private string _entityName, _entityId;

        public string EntityName { get { return _entityName; } set { _entityName = value.ToLower(); } }
        public string EntityID {
            get { return _entityId; }
            set { _entityId = value.ToLower(); }
        }
    }
}
