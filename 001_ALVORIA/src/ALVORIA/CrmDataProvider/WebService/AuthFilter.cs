/*
 * Parses a semicolon-separated list of entries into filters and picks the first filter whose
 * pattern matches a resource string, reporting whether that resource should be authenticated. Each
 * entry is a pattern, optionally prefixed with '!' to mark it as not authenticating. ToString on
 * both types rebuilds this text form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class ExternalAuthenticationFilter
    {
        bool _authenticate;
        string _pattern = string.Empty;

        /// <summary>
        /// Reads the '!' flag from the first character before trimming, so a null or empty preset
        /// throws; Parse never passes empty entries. Example: "!abc" gives Authenticate false and
        /// the pattern "abc", with the dx.ars(-1282698300) suffix added unless it is already
        /// present.
        /// </summary>
        public ExternalAuthenticationFilter(string inPreset)
        {
            Initialize(inPreset[0] != '!');
            Initialize(inPreset.TrimStart(new char[] { '!' }));
            if (!Pattern.Contains(dx.ars(-1282698300))) Initialize(Pattern + dx.ars(-1282698300));
        }
        
        public string Pattern => _pattern;

        private void Initialize(string a) => _pattern = a;

        public bool Authenticate => _authenticate;

        private void Initialize(bool a) => _authenticate = a;

        public bool IsMatch(string inSource)
        {
            if (inSource == null) return false;

            return inSource.Like(Pattern);
        }

        public override string ToString()
            => (Authenticate ? string.Empty : '!'.ToString()) + Pattern;

    }

    public class ExternalAuthenticationFilters
    {
        
        IEnumerable<ExternalAuthenticationFilter> _items = null;

        public IEnumerable<ExternalAuthenticationFilter> Items 
            => (_items ?? new List<ExternalAuthenticationFilter>());

        public static ExternalAuthenticationFilters Parse(string inFilterCollectionCsv)
        {
            var res = new ExternalAuthenticationFilters(); 
            try
            {
                res._items = (inFilterCollectionCsv ?? string.Empty)
                            .Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(i => new ExternalAuthenticationFilter(i));
                return res;
            }
            catch { }
            return null;
        }

        public override string ToString() 
            => Items.Count() > 0 ? string.Join(';'.ToString(), Items.Select(i => i.ToString())) : string.Empty;

        /// <summary>
        /// The first filter in list order that matches decides the result. With no match the method
        /// returns false and sets outDoAuthenticate to false.
        /// </summary>
        public bool IsMatch(string inResource, out bool outDoAuthenticate)
        {
            var filter = Items.Where(f => f.IsMatch(inResource)).FirstOrDefault();
            outDoAuthenticate = filter?.Authenticate ?? false;
            return filter != null;
        }

        public bool IsEnabled => Items.Count() > 0;
    }
}
