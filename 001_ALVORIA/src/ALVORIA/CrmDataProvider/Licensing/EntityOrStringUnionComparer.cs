using System;
using System.Collections.Generic;
using Microsoft.Xrm.Sdk;

namespace ALVORIA.CrmDataProvider.Licensing
{
    /// <summary>
    /// Use this class to compare either strings or entitys, basically a union comparer
    /// </summary>
    public class EntityOrStringUnionComparer<T> : IEqualityComparer<T>
    {
        bool IEqualityComparer<T>.Equals(T a, T b)
        {
            // A string is compared only to a string; when b is not a string the as-cast gives null
            // and the result is false.
            var m = a as string;
            var n = b as string;
            if (m != null) return m.Equals(n);
            var p = a as Entity;
            // If a is an Entity, b is cast to Entity directly, so a mixed pair throws
            // InvalidCastException and a null b throws NullReferenceException.
            if (p != null) return p.Id.Equals(((Entity)(object)b).Id); // This compare requires an ID
            
            // Values that are neither string nor Entity use their own Equals; a null a throws
            // here.
            return a.Equals(b);
        }

        int IEqualityComparer<T>.GetHashCode(T a)
        {
            var m = a as string;
            if (m != null) return m.GetHashCode();
            var p = a as Entity;
            // Entities hash by Id, matching Equals, so entities with equal Ids land in the same
            // bucket.
            if (p != null) return p.Id.GetHashCode();
            return a.GetHashCode();
        }
    }
}
