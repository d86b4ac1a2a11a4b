// Stand-ins for the helpers that 004's StringResolver (Locker.cs) draws its stream key from: the
// assembly key and a sequence of key words. Not served on NuGet. They decode nothing: the key is
// zero and the sequence is empty, so no text is ever recovered from the (absent) string resource.

public static class CacheGuard
{
    public static long ComputeAssemblyKey()
    {
        return 0L;
    }
}

public interface IExecutable
{
    bool __n487c1e0c5b8c2eb6425703ab();
}

public interface ICacheNode<T> : IExecutable
{
    new T __n487c1e0c5b8c2eb6425703ab();

    void __n187091841c0a6c6916bfbfb5();
}

public abstract class CacheBase<T>
{
    public int Weight { get; set; }

    public abstract ICacheNode<T> __n48809252d83a818b4b6d09b9();
}

public static class CacheTypes
{
    /// <summary>An empty key sequence.</summary>
    public sealed class RemoteCache : CacheBase<int>
    {
        public RemoteCache(int size)
        {
        }

        public override ICacheNode<int> __n48809252d83a818b4b6d09b9()
        {
            return new EmptyNode();
        }

        private sealed class EmptyNode : ICacheNode<int>
        {
            bool IExecutable.__n487c1e0c5b8c2eb6425703ab()
            {
                return false;
            }

            public int __n487c1e0c5b8c2eb6425703ab()
            {
                return 0;
            }

            public void __n187091841c0a6c6916bfbfb5()
            {
            }
        }
    }
}
