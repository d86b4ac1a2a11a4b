/*
 * A lazily created singleton that reaches a resource and a type through reflection, using names
 * kept as encoded strings. Res calls a one-string public instance method found on the runtime type
 * of the executing assembly. It tries three resource paths in turn, keeps the first non-null
 * result and swallows the exceptions of each attempt. CrtImg creates one instance of a type whose
 * name is built from stored parts around a fixed segment, passes Res to that type's constructor,
 * and falls back to a second name. crtRes reads a private property chosen by a stored name and
 * builds a string from selected bytes of its decoded value.
 */
using System;
using System.Reflection;
using System.Resources;

namespace Core.Licensing
{
    [Serializable]
    sealed class Ressources
    {
        private string resStr1 = Strings.HTMLDecode("W1BUTS5Db3JlLkxpY2Vuc2luZy5SZXNzb3VyY2VzLm5mbiw=");
        private string resStr1b = Strings.HTMLDecode("W1BUTS5Db3JlLkxpbmNlbnNpbmcuUmVzc291cmNlcy5uZm4w");
        private string resStr1c = Strings.HTMLDecode("LlJlc3NvdXJjZXMubmZuXEltYWdlczsxfQ=");

        private string resStrMb = Strings.HTMLDecode("U1JDUi5WQU5BQ1JCUS5BLkNvcmUuTGljZW5zaW5nLlJlc3NvdXJjZXMubmZuMw==");
        private string resStrIbm = Strings.HTMLDecode("WlhGU0VBYzozMw==");
        private string resStrIbmSrc = Strings.HTMLDecode("PVohM14pUygnYFFTJx8+MDAq");

        private string resStrIMb = Strings.HTMLDecode("U0tWWkZILkNSVi5QcmNlLnptYy53emY0");

        private string resStrPdr = Strings.HTMLDecode("U1dJRVRPWkxNRy51dXV1WURDJV5hbWFfWVQkWi5XWlMmVVJTSTk");

        private string resStrIbm2 = Strings.HTMLDecode("U1lWR3pNJXpFUyteTldxSzpWU01tS3E=");
        private string resStrIbmSrc2 = Strings.HTMLDecode("VltpYVckb1Nmc0BJKF9fUVFTZWxQSWdfVDsuXyw1KCknVy5eLCk9aWdfVVU=");

        private Assembly self = Assembly.GetExecutingAssembly();
        private Type selfT = typeof(Ressources);
        private static Ressources _instance = null;
        private static object _syncIns = new object();

        private Ressources() { }

        public static Ressources Instance()
        {
            // The lock makes concurrent first calls share a single instance.
            lock (_syncIns)
            {
                if (_instance == null)
                {
                    _instance = new Ressources();
                }
            }
            return _instance;
        }

        private object crtImg = null;

        private object Res
        {
            get
            {
                Func<string, object> g = path =>
                {
                    object o = null;
                    try
                    {
                        // Any exception, including one caused by SelfRef being null, yields null
                        // for this path, so the next path is tried.
                        o = SelfRef.Invoke(self, new object[] { path });
                    }
                    catch { }
                    return o;
                };
                return g(resStr1) ?? g(resStr1b) ?? g(self.GetName().Name + resStr1c);
            }
        }

        private object CrtImg
        {
            get
            {
                if (crtImg == null)
                {
                    try
                    {
                        // An unresolved name makes Type.GetType return null and CreateInstance
                        // throw, which sends control to the fallback. An exception from the
                        // fallback propagates and leaves crtImg null, so the next access tries
                        // again.
                        crtImg = Activator.CreateInstance(Type.GetType(resStrIbm2 + "7B4DDEB4" + resStrIbmSrc2), new object[] { Res });
                    }
                    catch
                    {
                        crtImg = Activator.CreateInstance(Type.GetType(resStrIbm + "7B4DDEB4" + resStrIbmSrc), new object[] { Res });
                    }
                }
                return crtImg;
            }
        }

        /// <summary>
        /// Only forwards to Strings.Encrypt.
        /// </summary>
        public static string swapStr(string s)
        {
            return Strings.Encrypt(s);
        }

        public string getImgPath()
        {
            return resStrPdr;
        }

        public string crtRes()
        {
            return _crtRes;
        }

        private string _crtRes
        {
            get
            {
                byte[] f = Strings.HTMLDecode(SelfRefP.GetValue(this, null));
                string s = string.Empty;
                // i runs 4, 8, … 248 while k counts 62 steps. Every fourth byte is kept, so f
                // needs at least 249 bytes or indexing throws.
                for (int i = 4, k = 0; k < 0x3e; k++, i += 4)
                {
                    s += ((char)f[i]).ToString();
                }
                return s;
            }
        }

        private MethodInfo SelfRef
        {
            get
            {
                // self.GetType() is the runtime type of the Assembly object, not Ressources. The
                // lookup returns null when no public instance method with that name takes a single
                // string.
                return self.GetType().GetMethod(resStrMb, BindingFlags.Public | BindingFlags.Instance, null, new Type[] { typeof(string) }, null);
            }
        }

        private PropertyInfo SelfRefP
        {
            get
            {
                // The search covers only non-public instance properties of Ressources itself.
                return selfT.GetProperty(resStrIMb, BindingFlags.NonPublic | BindingFlags.Instance);
            }
        }
    }
}
