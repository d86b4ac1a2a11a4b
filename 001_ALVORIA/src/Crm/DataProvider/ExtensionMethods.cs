using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Crm.DataProvider
{
    #region Helper

    /// <summary>
    /// Keeps an ordered list of NameValueItem entries, so it can hold several entries with the same
    /// name. It offers dictionary-style lookup on top of the plain IList&lt;NameValueItem&gt;
    /// contract, and every IList member passes straight through to the inner list.
    /// </summary>
    internal class ADictionaryViewList : IList<NameValueItem>
    {
        #region Data

        /// <summary>
        /// Backing list for all members. Sort replaces it with a new List, so code must always
        /// reach it through this field and never through a saved reference.
        /// </summary>
        private IList<NameValueItem> dataList;

        #endregion

        #region Ctor

        /// <summary>
        /// Copies the sequence into a new list, so later changes to the source do not show up here.
        /// </summary>
        public ADictionaryViewList(IEnumerable<NameValueItem> a)
        {
            dataList = new List<NameValueItem>(a);
        }

        /// <summary>
        /// Runs the empty constructor first so the list exists before entries are appended. For a
        /// multi-valued key, the NameValueCollection indexer yields its values joined with commas,
        /// giving one entry per key.
        /// </summary>
        public ADictionaryViewList(System.Collections.Specialized.NameValueCollection c) : this()
        {
            AddRange_NameValueCollection(c);
        }

        /// <summary>
        /// Adds one entry per dictionary key, in the order the dictionary enumerates its keys.
        /// </summary>
        public ADictionaryViewList(System.Collections.Generic.IDictionary<string, string> c) : this()
        {
            AddRange_IDictionary(c);
        }

        public ADictionaryViewList()
        {
            dataList = new List<NameValueItem>(0);
        }

        public ADictionaryViewList(int capacity)
        {
            dataList = new List<NameValueItem>(capacity);
        }

        #endregion

        #region Dictionary Behavior

        /// <summary>
        /// Finds an entry by name with exact, case-sensitive string equality. Returns null when no
        /// entry matches. SingleOrDefault throws InvalidOperationException when two or more entries
        /// share the name, even though the Add methods allow such duplicates.
        /// </summary>
        public virtual NameValueItem this[string name]
        {
            get
            {
                return this.SingleOrDefault
                (
                    f => f.GetName() == name
                );
            }
        }

        /// <summary>
        /// Returns a lazy query over the list that is current at the moment of the call. Entries
        /// added later appear when it is enumerated, but a later Sort swaps the list and the query
        /// still reads the old one.
        /// </summary>
        public virtual IEnumerable<string> Keys()
        {
            return (from f in dataList select f.GetName());
        }

        /// <summary>
        /// Lazy in the same way as Keys, and it yields values in list order, so the nth value pairs
        /// with the nth key.
        /// </summary>
        public virtual IEnumerable<string> Values()
        {
            return (from f in dataList select f.GetValue());
        }

        public virtual void AddRange(System.Collections.Specialized.NameValueCollection nvc)
        {
            AddRange_NameValueCollection(nvc);
        }

        private void AddRange_NameValueCollection(System.Collections.Specialized.NameValueCollection c)
        {
            // Reads each key through the collection indexer, so a key listed in AllKeys produces
            // exactly one entry whatever number of values it holds.
            foreach
            (
                var item in
                from key in c.AllKeys
                select new NameValueItem(key, c[key])
            )
                dataList.Add(item);
        }

        /// <summary>
        /// Looks up dict[kvp] again for each key instead of enumerating key-value pairs. The result
        /// is the same, at the cost of one extra lookup per key.
        /// </summary>
        public void AddRange_IDictionary(System.Collections.Generic.IDictionary<string, string> dict)
        {
            foreach (var kvp in dict.Keys)
                dataList.Add
                (
                    new NameValueItem(kvp, dict[kvp])
                );
        }

        /// <summary>
        /// Appends fresh NameValueItem objects built from each source item's name and value, not
        /// the source objects themselves. Passing this same list as the source would modify the
        /// inner List while it is being enumerated.
        /// </summary>
        private void AddRange_IDictionary(IEnumerable<NameValueItem> e)
        {
            foreach (var item in e)
                dataList.Add
                (
                    new NameValueItem(item.GetName(), item.GetValue())
                );
        }

        /// <summary>
        /// Overload resolution sends this to the private IEnumerable&lt;NameValueItem&gt; overload,
        /// because ADictionaryViewList is not an IDictionary&lt;string, string&gt;.
        /// </summary>
        public virtual void AddRange(ADictionaryViewList c)
        {
            AddRange_IDictionary(c);
        }

        public virtual void AddRange(IEnumerable<NameValueItem> e)
        {
            AddRange_IDictionary(e);
        }

        /// <summary>
        /// Sorts a copy and then swaps it in, instead of sorting in place. List.Sort is not stable,
        /// so entries that compare equal can change their relative order.
        /// </summary>
        public virtual void Sort(Comparison<NameValueItem> comparison)
        {
            List<NameValueItem> sortedList = new List<NameValueItem>(dataList);
            sortedList.Sort(comparison);
            dataList = sortedList;
        }

        /// <summary>
        /// Removes each given item once, by the inner list's equality rules. Returns true only when
        /// the sequence was non-empty and every removal succeeded. Example: removing {a, b} when
        /// only a is present removes a but returns false.
        /// </summary>
        public virtual bool Remove(IEnumerable<NameValueItem> enumerable)
        {
            bool res = true;

            // Copies the input into an array first, so a lazy query over this list is fully read
            // before any removal changes the list.
            NameValueItem[] itemList = enumerable.ToArray();

            for (int i = 0; i < itemList.Length; i++)
            {
                NameValueItem item = itemList[i];
                res &= dataList.Remove(item);
            }

            return res && itemList.Length > 0;
        }

        public virtual void Add(string nsx, string value)
        {
            NameValueItem item = new NameValueItem(nsx, value);
            dataList.Add(item);
        }

        #endregion

        #region IList<NameValueItem> Members

        public virtual IEnumerator<NameValueItem> GetEnumerator()
        {
            return dataList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public virtual void Add(NameValueItem item)
        {
            dataList.Add(item);
        }

        public virtual void Clear()
        {
            dataList.Clear();
        }

        public virtual bool Contains(NameValueItem item)
        {
            return dataList.Contains(item);
        }

        public virtual void CopyTo(NameValueItem[] array, int arrayIndex)
        {
            dataList.CopyTo(array, arrayIndex);
        }

        public virtual bool Remove(NameValueItem item)
        {
            return dataList.Remove(item);
        }

        public virtual int Count
        {
            get { return dataList.Count; }
        }

        /// <summary>
        /// The backing list is always a List&lt;T&gt;, so this reports false.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get { return dataList.IsReadOnly; }
        }

        public virtual int IndexOf(NameValueItem item)
        {
            return dataList.IndexOf(item);
        }

        public virtual void Insert(int index, NameValueItem item)
        {
            dataList.Insert(index, item);
        }

        public virtual void RemoveAt(int index)
        {
            dataList.RemoveAt(index);
        }

        public virtual NameValueItem this[int index]
        {
            get
            {
                return dataList[index];
            }
            set
            {
                dataList[index] = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Rewrites expression trees by replacing the throw in the false branch of a conditional with a
    /// constant. Each such conditional then evaluates to Placeholder instead of throwing.
    /// </summary>
    internal sealed class ThrowBranchVisitor : ExpressionVisitor
    {
        /// <summary>
        /// Shared marker object that stands in for every removed throw. Callers can detect it by
        /// reference comparison.
        /// </summary>
        internal static readonly object Placeholder = new object();

        protected override Expression VisitConditional(ConditionalExpression node)
        {
            // Only the false branch is checked. A conditional that throws in its true branch goes
            // to the base visitor unchanged.
            if (node.IfFalse.NodeType == ExpressionType.Throw)
            {
                // Expression.Condition requires both branches to have the same type, and this
                // constant is typed object, so the true branch must also be of type object. The
                // test and true branch are not visited here, so conditionals nested inside them
                // are not rewritten.
                return Expression.Condition(node.Test, node.IfTrue, Expression.Constant(Placeholder));
            }

            // The base visitor visits the test and both branches, so conditionals nested inside
            // this one are still checked.
            return base.VisitConditional(node);
        }
    }

    internal static partial class DebugHelper
    {
        #region Data

        /// <summary>
        /// Shared state for string lookup. reader is opened lazily by the first cache miss and then
        /// reused. seed is set by the static constructor and consumed once when the key is derived.
        /// headerLength or headerBytes describe how each entry's header is found. publicKeyToken,
        /// key and state drive the per-entry decoding.
        /// </summary>
        static Stream reader;
        static int state;
        static short headerLength;
        static Denier cache;
        static CallerKind callerFlags;
        static int seed;
        static byte[] publicKeyToken;
        static int key;
        static byte[] headerBytes;

        #endregion

        #region ctor

        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so the stack inspection below sees
        /// the expected frames. It records through callerFlags which kind of caller triggered type
        /// initialization, and folds a value that depends on that branch into seed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static DebugHelper()
        {
            int z;
            int y = 1330154017;
            int w = -325690468 - y;

            // The cache capacity is computed from the same constants, so it never changes between
            // runs.
            DebugHelper.cache = new Denier(325709442 + y + w);

            int depth = 2;
            // Skips two frames, so frame 0 of this trace is the third frame up from here. Because
            // depth becomes 0 on the next line, each later "+ depth" or "- depth" adds nothing.
            System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(depth, false);
            depth -= 2;
            System.Diagnostics.StackFrame frame = trace.GetFrame(depth);
            int expected_depth = depth;

            // When the stack is too shallow for the skip, the code falls back to a full trace and
            // takes frame 1, the immediate caller.
            if (frame == null)
            {
                trace = new System.Diagnostics.StackTrace();
                expected_depth = 1;
                frame = trace.GetFrame(expected_depth);
            }

            z = (1 - (y ^ -1054053699 ^ w)) ^ (-3 - (994765171 + y - w));

            System.Reflection.MethodBase method = (frame != null) ?
                frame.GetMethod() :
                null;

            if (frame != null)
            {
                z ^= -3 - ((11576483 ^ y) + w);
            }

            System.Type type = (method != null) ?
                method.DeclaringType :
                null;

            // A declaring type of RuntimeMethodHandle means the frame belongs to runtime
            // reflection plumbing, so the caller is marked Reflection.
            if (type == typeof(System.RuntimeMethodHandle))
            {
                z ^= (-325690243 - y ^ w) + depth;
                DebugHelper.callerFlags |= CallerKind.Reflection;
            }
            else if (type == null)
            {
                // A frame with no declaring type is resolved by inspecting the frame above it:
                // Direct if that assembly passes SecurityFrameTest, otherwise Untrusted.
                if (SecurityFrameTest(trace, expected_depth))
                {
                    DebugHelper.callerFlags = CallerKind.Direct | DebugHelper.callerFlags;
                    z ^= -3 - (1308944755 + y - w) - depth;
                }
                else
                {
                    z ^= 1 - (-1309005839 - y + w);
                    DebugHelper.callerFlags = CallerKind.Untrusted | DebugHelper.callerFlags;
                }
            }
            else
            {
                DebugHelper.callerFlags |= CallerKind.Direct;
                z ^= -3 - (y + 325708097 ^ w) - depth;
            }

            // Adds rather than assigns, and GetString later reads seed once and resets it to zero.
            DebugHelper.seed += z;
        }

        #endregion

        #region Props

        /// <summary>
        /// Public entry point. Everything runs under the cache lock, so the shared reader, key and
        /// cache are never touched by two threads at once. A cached id returns immediately, and any
        /// other id is decoded and stored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetString(int id)
        {
            lock (DebugHelper.cache)
            {
                string res_0 = DebugHelper.cache.Get(id);

                if (res_0 != null)
                {
                    return res_0;
                }

                return GetString(id, true);
            }
        }

        #endregion

        /// <summary>
        /// Decodes one entry from the embedded resource. The first call, or the first call after
        /// the reader is closed, also opens the resource and derives the key. The loop repeats only
        /// when an entry redirects to another id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static string GetString(int id, bool store)
        {
            int s = -753380333;
            int r = s + -668099279;
            string p = null;

            while (true)
            {
                int o;

                // A null reader means initialization has not happened yet, or the reader was
                // closed after the cache filled.
                if (DebugHelper.reader == null)
                {
                    System.Reflection.Assembly executing = System.Reflection.Assembly.GetExecutingAssembly();
                    System.Reflection.Assembly calling = System.Reflection.Assembly.GetCallingAssembly();

                    DebugHelper.state |= 2017802197 ^ s ^ r;

                    System.Text.StringBuilder resourceName = new System.Text.StringBuilder();
                    // Each int yields two characters: the cast keeps the low 16 bits, and the
                    // shift by 16 gives the high half. Six pairs plus one single character build a
                    // 13-character resource name.
                    int k = s + -1583097175 + r; resourceName.Append((char) k).Append((char) (k >> 16));
                    k = (s ^ 408241499) - r; resourceName.Append((char) k).Append((char) (k >> 16));
                    k = 1583228258 - s ^ r; resourceName.Append((char) k).Append((char) (k >> 16));
                    k = -130761421 + s - r; resourceName.Append((char) k).Append((char) (k >> 16));
                    k = (-1478657326 ^ s) + r; resourceName.Append((char) k).Append((char) (k >> 16));
                    k = -1204978385 + s ^ r; resourceName.Append((char) k).Append((char) (k >> 16));
                    k = (s ^ -2019394863) + r; resourceName.Append((char) k);

                    // Looked up in the executing assembly only, whatever assembly called
                    // GetString.
                    System.IO.Stream resourceStream = executing.GetManifestResourceStream(resourceName.ToString());

                    // Repeats the caller inspection from the static constructor, but here the
                    // outcome only adjusts state.
                    int depth = 2;
                    System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(depth, false);
                    DebugHelper.state ^= 2120104981 - s ^ r | depth;
                    depth -= 2;
                    System.Diagnostics.StackFrame frame = trace.GetFrame(depth);
                    int expected_depth = depth;

                    if (frame == null)
                    {
                        trace = new System.Diagnostics.StackTrace();
                        expected_depth = 1;
                        frame = trace.GetFrame(expected_depth);
                    }

                    System.Reflection.MethodBase method = (frame != null) ?
                        frame.GetMethod() :
                        null;

                    DebugHelper.state ^= depth + ((s ^ -2019402961) + r);

                    System.Type type = (method != null) ?
                        method.DeclaringType :
                        null;

                    if (frame == null)
                    {
                        DebugHelper.state ^= s + -668051996 ^ r;
                    }

                    bool isframe = (type == typeof(System.RuntimeMethodHandle));
                    DebugHelper.state ^= (s ^ 2019403255) - r;

                    if (!isframe)
                    {
                        isframe = (type == null);

                        if (isframe)
                        {
                            if (SecurityFrameTest(trace, expected_depth))
                            {
                                isframe = false;
                            }
                            else
                            {
                                DebugHelper.state ^= s + -2119888068 + r;
                            }
                        }
                    }

                    if (isframe == (trace != null))
                    {
                        DebugHelper.state ^= 32;
                    }

                    DebugHelper.state ^= 2019408945 ^ s ^ r | depth + 1;

                    DebugHelper.reader = new DebugHelper.Stream(resourceStream);

                    // The first 16-bit value read from the stream, after a fixed XOR, selects the
                    // layout. Zero means a second value gives a per-entry header size. Any other
                    // value is the length of one shared header read once here.
                    short tableLength = (short)(DebugHelper.reader.ReadInt16() ^ (short)(1 - (2120098713 - s - r)));

                    if (tableLength == 0)
                    {
                        DebugHelper.headerLength = (short)(DebugHelper.reader.ReadInt16() ^
                            (short)(-3 - ((s ^ -2019454120) + r)));
                    }
                    else
                    {
                        DebugHelper.headerBytes = DebugHelper.reader.ReadBytes(tableLength);
                    }

                    // Replaces the calling assembly, so the public key token always comes from
                    // this assembly.
                    calling = executing;

                    System.Reflection.AssemblyName assemblyName = GetAssemblyName(calling);
                    DebugHelper.publicKeyToken = GetPublicKeyToken(assemblyName);

                    // Seed from the static constructor is mixed in once and then reset, so a later
                    // reinitialization starts from zero here.
                    o = DebugHelper.seed;
                    o ^= 709307980 + s ^ r;
                    DebugHelper.seed = 0;

                    long timeId = RuntimeSeed.GetTimeId();

                    // Only the low 32 bits of the time id take part.
                    o ^= (int)(uint)timeId;
                    o ^= (370721582 ^ s) - r;
                    o ^= -2065635646 + s + r;

                    int e = o * (2120104444 - s ^ r) % ((-2055665478 ^ s) + r);
                    int f = 779422980 - s - r ^ e;
                    int g = (s ^ -2019402974) + r;

                    // Runs the sequence to its end, folding every value into f and g, so the key
                    // depends on the whole sequence. Release runs in finally even if enumeration
                    // throws.
                    IHashEnumerator<int> hashes =
                        ((IHashSequence<int>)new HashSequences.Generator(s + -2120107353 | r) { Start = f }).GetEnumerator();

                    try
                    {
                        while (((IHashEnumerator)hashes).MoveNext())
                        {
                            int strhash = hashes.GetCurrent();
                            f ^= strhash - g;
                            g -= f + 3 >> 8;
                        }
                    }
                    finally
                    {
                        if (hashes != null)
                        {
                            hashes.Release();
                        }
                    }

                    o ^= -3 - (-28887302 - s - r);
                    o = f + o;

                    // Cached so later calls, and redirect passes of this loop, reuse it through
                    // the else branch instead of deriving it again.
                    DebugHelper.key = o;

                    DebugHelper.state = DebugHelper.state & (2007128613 ^ s ^ r) ^ 2120114139 - s - r;

                    // When callerFlags lacks the tested bit, state is forced to a fixed value.
                    // That value changes the checks below that depend on state.
                    if (((int) DebugHelper.callerFlags & (2 - ((s ^ -2019403075) + r))) == 0)
                    {
                        DebugHelper.state = 2120068881 - s ^ r;
                    }
                }
                else
                {
                    o = DebugHelper.key;
                }

                // In one particular state, decoding is skipped and a fixed three-character string
                // is returned instead, and nothing is cached.
                if (DebugHelper.state == (-2019365275 ^ s) + r)
                {
                    char[] odow = new char[3];
                    odow[0] = (char)(2120107439 - s - r);
                    odow[1] = '0';
                    odow[2] = (char)(s ^ 2019403023 ^ r);

                    return new string(odow);
                }

                // The entry's stream position is derived from the id and key, so the base stream
                // must support seeking.
                int m = id ^ -590959579 - s + r ^ o;
                m ^= (1019905403 ^ s) - r;
                DebugHelper.reader.BaseStream().Position = (long) m;

                byte[] header;

                if (DebugHelper.headerBytes != null)
                {
                    header = DebugHelper.headerBytes;
                }
                else
                {
                    short size;

                    // A headerLength of -1 means each entry stores its own header size, masked
                    // with its position m. Any other value is a fixed size for every entry.
                    if (DebugHelper.headerLength == -1)
                    {
                        size = (short)(DebugHelper.reader.ReadInt16() ^ (668104149 - s ^ r) ^ m);
                    }
                    else
                    {
                        size = DebugHelper.headerLength;
                    }

                    if (size == 0)
                    {
                        header = null;
                    }
                    else
                    {
                        header = DebugHelper.reader.ReadBytes(size);

                        for (int i = 0; i != header.Length; i++)
                        {
                            // Each header byte is XORed with one byte of the key, chosen by i & 3.
                            // Example: i = 5 gives 5 & 3 = 1, a shift of 8, and so the key's
                            // second-lowest byte.
                            header[i] ^= (byte)(DebugHelper.key >> ((3 & i) << 3));
                        }
                    }
                }

                // One 32-bit word per entry holds either a redirect marker or flag bits plus the
                // payload length.
                int q = DebugHelper.reader.ReadInt32() ^ m ^ -(260886562 + s + r) ^ o;

                // A redirect entry has no payload of its own. Four following bytes, reordered and
                // XORed with a key-derived value, give another id, which is tried in the cache and
                // otherwise decoded on the next pass.
                if (q == (668099277 - s | r))
                {
                    byte[] redirect = DebugHelper.reader.ReadBytes(4);
                    id = (s ^ -834498600) - r ^ o;
                    id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;

                    p = DebugHelper.cache.Get(id);

                    if (p != null)
                    {
                        return p;
                    }

                    continue;
                }

                bool isAscii = (q & -1479384369 - s + r) != 0;
                bool isCompressed = (q & s + 405642545 - r) != 0;
                bool skipCache = (q & (s ^ -1482532177) + r) != 0;
                // After the flags are tested, they are masked off, leaving the payload length in
                // bytes.
                q &= 2010276558 - s ^ r;

                byte[] data = DebugHelper.reader.ReadBytes(q);

                // Decoding reads header[0], header[1] and header[2], so any entry that reaches
                // this point needs a header of at least three bytes.
                byte mix = header[1];
                int dataLength = data.Length;

                // Addition binds tighter than XOR, so this is (dataLength + 11) ^ (mix + 7).
                byte prev = (byte)(dataLength + 11 ^ mix + 7);

                // Seeds a linear congruential generator from two header bytes plus the starting
                // byte.
                uint generator = (header[0] | (uint)header[2] << 8) + ((uint)prev << 3);
                ushort bits = 0;

                for (int v = 0; v < dataLength; v++)
                {
                    // Advances the generator once every two bytes. Even positions use the low byte
                    // of its upper 16 bits, and odd positions use the byte shifted down on the
                    // previous step.
                    if ((v & 1) == 0)
                    {
                        generator = generator * (uint)((2018599250 ^ s) - r) + (uint)(s + -666166412 ^ r);
                        bits = (ushort)(generator >> 16);
                    }

                    byte low = (byte)bits;
                    bits >>= 8;

                    byte cipher = data[v];
                    // Each output byte is mix ^ cipher ^ (prev + 3) ^ low, where prev is the
                    // previous ciphertext byte. That chains every byte to the one before it, so
                    // decoding has to run in order.
                    data[v] = (byte)(mix ^ cipher ^ prev + 3 ^ low);
                    prev = cipher;
                }

                byte[] n = data;

                // Applies a second XOR layer with the assembly's public key token only when the
                // token's presence and the state check agree as tested.
                if ((DebugHelper.publicKeyToken != null) != !(DebugHelper.state == 669707093 - s + r))
                {
                    for (int i = 0; i < q; i++)
                    {
                        byte tokenByte = DebugHelper.publicKeyToken[7 & i];
                        // Rotates the token byte left by 3 within eight bits. Example: 0x81 (1000
                        // 0001) becomes 0x0C (0000 1100). Token bytes repeat every 8 positions
                        // through 7 & i.
                        tokenByte = (byte) ((tokenByte << 3) | (tokenByte >> 5));
                        n[i] = (byte) (n[i] ^ tokenByte);
                    }
                }

                int t = DebugHelper.state - 12;

                int count;
                byte[] plain;

                // An uncompressed payload is used as is. A compressed one starts with a 4-byte
                // output length, byte order 2, 3, 0, 1 from low to high, followed by the
                // compressed stream.
                if (!isCompressed)
                {
                    count = q;
                    plain = n;
                }
                else
                {
                    count = n[2] | n[0] << 16 | n[3] << 8 | n[1] << 24;
                    plain = new byte[count];
                    DebugHelper.Decompress(n, 4, plain);
                }

                // The single-byte path widens each byte to a char and needs both the flag and a
                // matching state. Every other case decodes UTF-16 little-endian through
                // Encoding.Unicode.
                if (isAscii && t == -666491477 + s - r)
                {
                    char[] chars = new char[count];

                    for (int i = 0; i < count; i++)
                    {
                        chars[i] = (char) plain[i];
                    }

                    p = new string(chars);
                }
                else
                {
                    p = System.Text.Encoding.Unicode.GetString(plain, 0, plain.Length);
                }

                // Addition binds tighter than shift, so t grows by ((constant + (t & 3)) << 5).
                t += (s ^ 2019403048 ^ r) + (t & 3) << 5;

                // When t does not reach the expected value, the decoded text is thrown away and
                // replaced by a number formatted with a one-character format string.
                if (t != s + -666487349 - r)
                {
                    int number = q + id ^ (-2016408281 ^ s) + r ^ t & 2120108644 - s - r;

                    var format = new System.Text.StringBuilder();
                    int k = s ^ 2019403023 ^ r;
                    format.Append((char)(byte) k);

                    p = number.ToString(format.ToString());
                }

                // Uses a non-short-circuit AND. Only entries without the skip flag, and only when
                // store is true, are interned and cached.
                if (!skipCache & store)
                {
                    p = string.Intern(p);
                    DebugHelper.cache.Set(id, p);

                    // Once the cache holds a fixed number of entries, the resource is closed and
                    // the statics are cleared. A later cache miss then reopens the resource and
                    // derives the key again.
                    if (DebugHelper.cache.Count() == s + -2120088377 + r)
                    {
                        DebugHelper.reader.Close();
                        DebugHelper.reader = null;
                        DebugHelper.headerBytes = null;
                        DebugHelper.publicKeyToken = null;
                    }
                }

                return p;
            }
        }

        /// <summary>
        /// If GetName throws, the name is rebuilt by parsing FullName.
        /// </summary>
        static System.Reflection.AssemblyName GetAssemblyName(System.Reflection.Assembly assembly)
        {
            System.Reflection.AssemblyName res;

            try
            {
                res = assembly.GetName();
            }
            catch
            {
                res = new System.Reflection.AssemblyName(assembly.FullName);
            }

            return res;
        }

        /// <summary>
        /// An empty token becomes null, so callers only need a null check to tell an unsigned
        /// assembly.
        /// </summary>
        static byte[] GetPublicKeyToken(System.Reflection.AssemblyName a)
        {
            byte[] token = a.GetPublicKeyToken();

            if (token != null)
            {
                if (token.Length == 0)
                {
                    token = null;
                }
            }

            return token;
        }

        /// <summary>
        /// Looks at the frame one above expected_depth. It returns true only when that frame's
        /// declaring-type assembly has an 8-byte public key token with a fixed first and last byte,
        /// and false when the frame, method, type or assembly is missing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool SecurityFrameTest(System.Diagnostics.StackTrace trace, int expected_depth)
        {
            System.Diagnostics.StackFrame callerFrame = trace.GetFrame(expected_depth + 1);
            System.Reflection.Assembly assm =
                (callerFrame != null) ?
                callerFrame.GetMethod()?.DeclaringType?.Assembly : null;

            if (assm != null)
            {
                System.Reflection.AssemblyName assm_name = GetAssemblyName(assm);
                byte[] tkn = GetPublicKeyToken(assm_name);

                if (tkn != null)
                {
                    if (((tkn.Length == 8)) && (((tkn[0] == 183))) && (tkn[7] == 137))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expands a stream of literals and back-references into output, stopping once output is
        /// full. Reads start at offset, and output.Length sets how many bytes are produced.
        /// </summary>
        static void Decompress(byte[] input, int offset, byte[] output)
        {
            int i = 0;
            int j = 0;
            // k starts at 128, so the first shift reaches 256 and loads a flag byte. Each flag
            // byte then governs the next eight items, tested from bit 1 up to bit 128.
            int k = 128, len = output.Length;

            while (i < len)
            {
                if ((k = k << 1) == 256)
                {
                    k = 1;
                    j = input[offset++];
                }

                if ((j & k) != 0)
                {
                    // A back-reference takes two bytes: the top six bits of the first give a
                    // length of 3 to 66, and the low ten bits of both give a distance back of 0 to
                    // 1023. Example: 0x0C, 0x05 gives length 6 and distance 5.
                    int l = (input[offset] >> 2) + 3;
                    int m = ((input[offset] << 8) | input[offset + 1]) & 1023;
                    offset += 2;

                    int n = i - m;

                    // A distance that reaches before the start of output ends decoding early,
                    // leaving the rest of output zero.
                    if (n < 0)
                        return;

                    // Copying one byte at a time lets a run overlap the bytes it is producing, so
                    // a distance of 1 repeats the last byte.
                    while ((l = l - 1) >= 0 && i < len)
                        output[i++] = output[n++];
                }
                else
                {
                    output[i++] = input[offset++];
                }
            }
        }

        /// <summary>
        /// Open-addressing hash table from int ids to strings with linear probing. Its size is
        /// always a power of two, so hashcode &amp; (size - 1) picks the home slot, and there is no
        /// removal.
        /// </summary>
        internal sealed class Denier
        {
            private Word[] entries;
            private int count;

            public Denier()
            {
                entries = new Word[16];
            }

            /// <summary>
            /// The capacity is doubled, then the size doubles from 16 until it reaches that value.
            /// Example: 20 becomes 40, giving 16, 32 and then 64. If doubling overflows to a
            /// negative number, the size falls back to 16.
            /// </summary>
            public Denier(int capacity)
            {
                int size = 16;
                capacity <<= 1;
                while (size < capacity && size > 0)
                {
                    size <<= 1;
                }

                if (size < 0)
                {
                    size = 16;
                }

                entries = new Word[size];
            }

            public int Count()
            {
                return this.count;
            }

            /// <summary>
            /// Doubles the table and reinserts every occupied slot at its new home, counting again
            /// as it goes. If doubling would overflow, it returns without growing.
            /// </summary>
            void Resize()
            {
                int i, j, m;
                Word[] destination;
                Word[] source = entries;
                int count = 0;

                int length = source.Length;
                m = length << 1;

                if (m <= 0)
                {
                    return;
                }

                destination = new Word[m];

                for (j = 0; j < length; ++j)
                {
                    string value = source[j].Value;
                    if (value != null)
                    {
                        int hashcode = source[j].HashCode;
                        i = (hashcode) & (m - 1);

                        while (true)
                        {
                            if (destination[i].Value == null)
                            {
                                destination[i].Value = value;
                                destination[i].HashCode = hashcode;
                                count++;
                                break;
                            }

                            if (++i >= m)
                                i = 0;
                        }
                    }
                }

                entries = destination;
                this.count = count;
            }

            /// <summary>
            /// Probes from the home slot until a slot with the same id or an empty slot is found.
            /// Returns null for a missing id. An empty slot holds id 0, so looking up id 0 there
            /// also gives null.
            /// </summary>
            public string Get(int hashcode)
            {
                Word[] destination = entries;
                int size = destination.Length;
                int i;

                i = (hashcode) & (size - 1);

                string value = null;

                while (true)
                {
                    if (destination[i].HashCode == hashcode)
                    {
                        value = destination[i].Value;
                        break;
                    }

                    if (destination[i].Value == null)
                        break;

                    if (++i >= size)
                        i = 0;
                }

                return value;
            }

            /// <summary>
            /// Overwrites the value when the id is already present, and otherwise claims the first
            /// empty slot. The table grows once more than half its slots are used, so it always has
            /// an empty slot and probing always ends.
            /// </summary>
            public void Set(int hashcode, string value)
            {
                int i;
                Word[] destination = entries;
                int size = destination.Length;
                bool checker;
                int n;

                n = size >> 1;

                i = (hashcode) & (size - 1);

                while (true)
                {
                    int current = destination[i].HashCode;
                    checker = destination[i].Value == null;
                    if (current == hashcode
                        || checker)
                    {
                        destination[i].Value = value;

                        if (checker)
                        {
                            destination[i].HashCode = hashcode;

                            count++;

                            if (count > n)
                            {
                                Resize();
                            }

                            return;
                        }
                        else
                        {
                            return;
                        }
                    }

                    if (++i >= size)
                        i = 0;
                }
            }

            /// <summary>
            /// A slot is empty when Value is null, whatever HashCode holds.
            /// </summary>
            internal struct Word
            {
                public int HashCode;
                public string Value;
            }
        }

        /// <summary>
        /// Minimal reader over a stream, reading little-endian integers. It must not be used after
        /// Close, because Close drops both the stream and the scratch buffer.
        /// </summary>
        sealed class Stream
        {
            private System.IO.Stream input;
            private byte[] buffer;

            public Stream(System.IO.Stream input)
            {
                this.input = input;
                buffer = new byte[4];
            }

            public System.IO.Stream BaseStream()
            {
                return input;
            }

            /// <summary>
            /// Assembles a little-endian 16-bit value. Example: bytes 0x34, 0x12 give 0x1234.
            /// </summary>
            public short ReadInt16()
            {
                ReadBuffer(2);

                return (short)(buffer[0] | buffer[1] << 8);
            }

            public int ReadInt32()
            {
                ReadBuffer(4);

                return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
            }

            void ThrowEOF()
            {
                throw new System.IO.EndOfStreamException();
            }

            /// <summary>
            /// Fills the first count bytes of the 4-byte scratch buffer, looping over short reads.
            /// It throws EndOfStreamException if the stream ends first.
            /// </summary>
            void ReadBuffer(int count)
            {
                int offset = 0, num = 0;

                if (count == 1)
                {
                    num = input.ReadByte();

                    if (num == -1)
                        ThrowEOF();

                    buffer[0] = (byte) num;

                    return;
                }

                do
                {
                    num = input.Read(buffer, offset, count - offset);

                    if (num == 0)
                        ThrowEOF();

                    offset += num;
                } while (offset < count);
            }

            public void Close()
            {
                System.IO.Stream current = input;
                input = null;

                if (current != null)
                {
                    current.Close();
                }

                buffer = null;
            }

            /// <summary>
            /// Unlike ReadBuffer, this never throws at end of stream. It returns a shorter array
            /// holding only the bytes that were read, and only a negative count throws.
            /// </summary>
            public byte[] ReadBytes(int count)
            {
                if (count < 0)
                    throw new System.ArgumentOutOfRangeException();

                byte[] buffer = new byte[count];

                int offset = 0;

                do
                {
                    int read = input.Read(buffer, offset, count);

                    if (read == 0)
                        break;

                    offset += read;
                    count -= read;
                } while (count > 0);

                if (offset != buffer.Length)
                {
                    byte[] destinationArray = new byte[offset];
                    Buffer.BlockCopy(buffer, 0, destinationArray, 0, offset);

                    buffer = destinationArray;
                }

                return buffer;
            }
        }
    }

    #endregion
}
