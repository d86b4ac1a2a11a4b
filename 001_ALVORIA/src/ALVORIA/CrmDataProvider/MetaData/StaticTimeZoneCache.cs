/*
 * Keeps a process-wide table from integer time zone codes to cached time zone entries, and each
 * entry can turn a UTC time into local time. Callers reach the single StaticTimeZoneCache through
 * TimeZoneCodes and index it by code. A code that is not in the table yields null rather than an
 * exception. Each TimeZoneInfoCacheItem looks up its system TimeZoneInfo from standardname on
 * first use and reuses it for later conversions.
 */
#region Imports

using System;
using System.Collections.Generic;

using Microsoft.Xrm.Sdk;

using Microsoft.Crm.Sdk.Messages;

#endregion Imports

namespace ALVORIA.CrmDataProvider.MetaData
{
    public class StaticTimeZoneCache
    {
        /// <summary>
        /// Volatile, so a thread that reads a non-null reference outside the lock also sees a fully
        /// constructed instance.
        /// </summary>
        private static volatile StaticTimeZoneCache _instance = null;
        private static Object _cacheLock = new Object();

        /// <summary>
        /// Static, so its entries belong to the type, not to the singleton instance.
        /// </summary>
        private static Dictionary<Int32, TimeZoneInfoCacheItem> _cache = new Dictionary<Int32, TimeZoneInfoCacheItem>();

        public static StaticTimeZoneCache TimeZoneCodes
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (_cacheLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new StaticTimeZoneCache();
                        }
                    }
                }
                return _instance;
            }
        }

        public TimeZoneInfoCacheItem this[Int32 inIndex]
        {
            get
            {
                // The ContainsKey test turns an unknown code into null instead of the
                // KeyNotFoundException a direct lookup would throw.
                if (_cache.ContainsKey(inIndex))
                {
                    return _cache[inIndex];
                }
                else
                {
                    return null;
                }
            }
        }
    }
 
    public class TimeZoneInfoCacheItem
    {
        private String _userinterfacename;
        private Guid _timezonedefinitionid;
        private Int32 _timezonecode;
        private String _standardname;
        private Int32 _retiredorder;
        private String _daylightname;

        private TimeZoneInfo _tzi;

        public String userinterfacename
        {
            get
            {
                return _userinterfacename;
            }
            set
            {
                _userinterfacename = value;
            }
        }

        public Guid timezonedefinitionid
        {
            get
            {
                return _timezonedefinitionid;
            }
            set
            {
                _timezonedefinitionid = value;
            }
        }

        public Int32 timezonecode
        {
            get
            {
                return _timezonecode;
            }
            set
            {
                _timezonecode = value;
            }
        }

        public String standardname
        {
            get
            {
                return _standardname;
            }
            set
            {
                _standardname = value;
            }
        }

        public Int32 retiredorder
        {
            get
            {
                return _retiredorder;
            }
            set
            {
                _retiredorder = value;
            }
        }

        public String daylightname
        {
            get
            {
                return _daylightname;
            }
            set
            {
                _daylightname = value;
            }
        }

        public TimeZoneInfo TimeZoneInfo
        {
            get
            {
                // Resolved once and kept in _tzi, so standardname must hold a system time zone id
                // before the first read; an unknown id makes FindSystemTimeZoneById throw
                // TimeZoneNotFoundException, and nothing is cached.
                if (_tzi == null)
                {
                    _tzi = TimeZoneInfo.FindSystemTimeZoneById(standardname);
                }
                return _tzi;
            }
        }
        /// <summary>
        /// Goes through the lazily resolved TimeZoneInfo, so the first call can throw on a bad
        /// standardname; ConvertTimeFromUtc also rejects a DateTime whose Kind is Local.
        /// </summary>
        public DateTime ConvertFromUTC(DateTime inValue)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(inValue, TimeZoneInfo);
        }
    }
}
