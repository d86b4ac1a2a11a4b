/*
 * Equality comparer for keys that are either WeakHandle<T> wrappers or raw T values. Equals
 * unwraps a live handle and compares its target with the inner comparer, which is
 * EqualityComparer<T>.Default when null is passed. A live handle and an equal raw value therefore
 * match. A handle whose target is gone equals only that same handle instance. Handles hash by
 * their aty field, and raw values hash through the comparer.
 */
using System.Collections.Generic;

internal sealed class WeakKeyComparer<T> : IEqualityComparer<object> where T : class
{
    private IEqualityComparer<T> comparer;

    internal WeakKeyComparer(IEqualityComparer<T> comparer)
    {
        if (comparer == null)
        {
            comparer = EqualityComparer<T>.Default;
        }

        this.comparer = comparer;
    }

    public int GetHashCode(object obj)
    {
        if (obj is WeakHandle<T> rawDataReference)
        {
            return rawDataReference.aty;
        }
        return comparer.GetHashCode((T)obj);
    }

    public bool Equals(object x, object y)
    {
        bool xIsWeakRef;
        var xRef = GetTarget(x, out xIsWeakRef);
        bool yIsWeakRef;
        var yRef = GetTarget(y, out yIsWeakRef);
        if (xIsWeakRef)
        {
            return yIsWeakRef && x == y;
        }
        if (yIsWeakRef)
        {
            return false;
        }
        return comparer.Equals(xRef, yRef);
    }

    private static T GetTarget(object refObject, out bool isAlive)
    {
        if (refObject is WeakHandle<T> weakRef)
        {
            var result = weakRef.Target();
            // The flag is true only when the handle's target is no longer alive.
            isAlive = !weakRef.IsAlive;
            return result;
        }
        else
        {
            var result = (T)refObject;
            isAlive = false;
            return result;
        }
    }
}
