/*
 * Provides static helpers for building and trimming SharePoint URL paths and for sanitising item
 * names against reserved characters and folder names. It also encodes schema names, parses JSON
 * into a dictionary and formats byte counts for display. The two lists are shared by
 * EnsureItemNameIsValid, which checks each path segment against them.
 */
using SharepointRESTAPI.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml;

namespace SharepointRESTAPI
{
    public class Tools
    {
        public Tools()
        {
        }

        /// <summary>
        /// Each of these characters is replaced with '_' in every path segment by
        /// EnsureItemNameIsValid.
        /// </summary>
        public static List<char> InvalidSharepointCharacters = new List<char>() {
            '"', '*', ':', '<', '>', '?', '/', '\\', '{', '}', '|', '~', '#', '%'
        };

        /// <summary>
        /// A path segment without a dot is rejected if it matches any of these names through Like.
        /// </summary>
        public static List<string> InvalidSharepointFolderNames = new List<string>() {
            "_catalogs", "app_code", "app_data", "app_globalresources", "app_localresources", "app_themes", "app_webreferences", "bin", "forms", "_overrides", "_private", "_search", "_vti_adm", "_vti_aut", "_vti_browse", "_vti_bin", "_vti_cnf", "_vti_log", "_vti_pvt", "_vti_txt", "_windows"
        };

        public static string ConcatinateUri(string inBase, params string[] inEndPointFunctions)
        {
            var uri = inBase?.TrimEnd('/') ?? "/";
            foreach (var _endpointFunction in inEndPointFunctions)
            {
                if (!string.IsNullOrEmpty(_endpointFunction))
                {
                    uri = uri + '/' + _endpointFunction.Trim('/');
                }
            }
            return uri;
        }

        /// <summary>
        /// The XML-name escapes (_xHHHH_) are decoded before URL decoding, so escapes left by
        /// EncodeSharepointSchemaName are undone first.
        /// </summary>
        public static string DecodeUriFull(string inSrc)
        {
            inSrc = XmlConvert.DecodeName(inSrc);
            inSrc = HttpUtility.UrlDecode(inSrc);
            return inSrc;
        }

        /// <summary>
        /// Decoding before encoding stops an already encoded name from being encoded a second time.
        /// </summary>
        public static string EncodeSharepointSchemaName(string inName) => XmlConvert.EncodeName(XmlConvert.DecodeName(inName)).Replace("%", "percent").Replace("#", "hash").Replace("/", "slash");

        /// <summary>
        /// A last segment counts as a file only when the last '.' comes after the last '/'.
        /// "a/b/c.txt" gives "c.txt", while "a/b.d/c" is returned unchanged.
        /// </summary>
        public static string GetFileName(string inUri, bool inCheckforFileNotation = true)
        {
            if (!inCheckforFileNotation || inUri.LastIndexOf('.') > inUri.LastIndexOf('/'))
            {
                return inUri.Substring(inUri.LastIndexOf('/') + 1).Trim('/');
            }
            else
            { 
                return inUri;
            }
        }

        /// <summary>
        /// "a/b/c.txt" gives "a/b". A name with no slash, such as "c.txt", gives an empty string
        /// because Math.Max clamps -1 to 0.
        /// </summary>
        public static string GetFolderName(string inUri, bool inCheckforFileNotation = true)
        {
            if (!inCheckforFileNotation || inUri.LastIndexOf('.') > inUri.LastIndexOf('/'))
            {
                return inUri.Substring(0, Math.Max(0, inUri.LastIndexOf('/'))).Trim('/');
            }
            else
            {
                return inUri;
            }
        }

        /// <summary>
        /// Both values are first reduced to a single leading '/', and the prefix is compared
        /// without regard to case. For example, cutting "sites/x" from "/sites/x/Docs/a" gives
        /// "/Docs/a".
        /// </summary>
        public static string CutUriStart(string inSource, string toCut)
        {
            inSource = '/' + inSource?.TrimStart('/');
            toCut = '/' + toCut?.TrimStart('/');

            if (inSource.StartsWith(toCut, StringComparison.OrdinalIgnoreCase))
            {
                return '/' + inSource.Substring(toCut.Length).TrimStart('/');
            }
            else
            {
                return inSource;
            }
        }

        /// <summary>
        /// Empty segments are dropped, so "a//b" becomes "a/b" and a trailing slash is lost.
        /// Segments that contain a dot skip the reserved-name check. A leading '/' is kept only if
        /// the input had one. For example, "/Shared:Docs/a?b.txt" becomes "/Shared_Docs/a_b.txt".
        /// </summary>
        public static string EnsureItemNameIsValid(string inFileOrFolder)
        {
            if(string.IsNullOrWhiteSpace(inFileOrFolder))
            {
                throw new ArgumentException($"Invalid FileOrFolder \"{inFileOrFolder}\"");
            }
            
            string[] elements = inFileOrFolder.Split(new []{'/'}, StringSplitOptions.RemoveEmptyEntries);
            string ret = string.Empty;
            string encoded;
            foreach (string _element in elements)
            {
                if (!_element.Contains("."))
                {
                    foreach (string _folderForbidden in InvalidSharepointFolderNames)
                    {
                        if (_element.Like(_folderForbidden))
                        {
                            throw new ArgumentException($"Folder \"{_element}\" Name is reserved.");
                        }
                    }
                }
                encoded = _element;
                foreach (char _c in InvalidSharepointCharacters)
                {
                    encoded = encoded.Replace(_c, '_');
                }
                ret += "/" + encoded;
            }

            if (!inFileOrFolder.StartsWith("/")) { return ret.TrimStart('/'); }
            return ret;
        }

        public static Dictionary<string, object> DeserializeJsonToDictionary(string inJsonData)
        {
            JavaScriptSerializer jss = new JavaScriptSerializer();
            return (Dictionary<string, object>)jss.Deserialize(inJsonData, typeof(Dictionary<string, object>));
        }

        /// <summary>
        /// The value is shifted ten bits less than the unit needs and then divided by 1024, which
        /// keeps one decimal place. For example, 1572864 passes the MB test, shifts to 1536 and
        /// divides to 1.5, giving "1.5 MB". Shifting i itself rather than the absolute value keeps
        /// the sign for negative input.
        /// </summary>
        public static string FormatBytes(long i)
        {
            long absolute_i = (i < 0 ? -i : i);
            string suffix;
            double readable;
            if (absolute_i >= 0x1000000000000000) // Exabyte
            {
                suffix = "EB";
                readable = (i >> 50);
            }
            else if (absolute_i >= 0x4000000000000) // Petabyte
            {
                suffix = "PB";
                readable = (i >> 40);
            }
            else if (absolute_i >= 0x10000000000) // Terabyte
            {
                suffix = "TB";
                readable = (i >> 30);
            }
            else if (absolute_i >= 0x40000000) // Gigabyte
            {
                suffix = "GB";
                readable = (i >> 20);
            }
            else if (absolute_i >= 0x100000) // Megabyte
            {
                suffix = "MB";
                readable = (i >> 10);
            }
            else if (absolute_i >= 0x400) // Kilobyte
            {
                suffix = "KB";
                readable = i;
            }
            else
            {
                return i.ToString("0 Bytes"); // Byte
            }
            readable = readable / 1024;

            return readable.ToString("0.# ") + suffix;
        }
    }
}
