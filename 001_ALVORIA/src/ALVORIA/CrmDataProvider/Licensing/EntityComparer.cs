using System.Collections.Generic;
using Microsoft.Xrm.Sdk;

namespace ALVORIA.CrmDataProvider.Licensing
{
    /// <summary>
    /// This compare will compare 2 entitys on ID base. 
    /// </summary>
    public class EntityComparer : IEqualityComparer<Entity>
    {
        public static EntityComparer Default = new EntityComparer();
        public bool Equals(Entity x, Entity y)
        {
            // Two unsaved entities both have an empty Id and therefore compare equal. Null
            // arguments throw.
            return x.Id == y.Id;
        }

        public int GetHashCode(Entity obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
