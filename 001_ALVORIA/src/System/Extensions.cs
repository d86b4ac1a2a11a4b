/*
 * Static extension helpers for strings, GUIDs, Base64, query strings, registry security, UI-thread
 * marshalling and Xrm SDK entity collections. The methods are mostly independent and share no
 * mutable state. Some are meant to be used as pairs: StringAsGuid with GuidAsString, and ToBase64
 * with FromBase64 through the "$" prefix. ToDataTable turns each attribute into text through
 * getValue.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Xrm.Sdk;
using System.Net.NetworkInformation;
using System.ComponentModel;
using ALVORIA.CrmDataProvider.MetaData;

namespace System
{
	public static class Extensions
	{
		/// <summary>
		/// Slash set that CombineAsUrl trims from the base path and from each segment.
		/// </summary>
		private static Char[] UnixPathDelimiter = { '/' };

		/// <summary>
		/// "Type.Member" of a member, as the debuggers name it.
		/// </summary>
		public static String GetFullName(this System.Reflection.MethodBase inMember)
		{
			// When DeclaringType is null, the ?. gives null and concatenation treats it as empty,
			// so the result starts with a bare ".".
			return inMember.DeclaringType?.Name + "." + inMember.Name;
		}

		/// <summary>
		/// "Namespace.Type.Member" of a member.
		/// </summary>
		public static String GetFullyQualifiedName(this System.Reflection.MethodBase inMember)
		{
			return inMember.DeclaringType?.FullName + "." + inMember.Name;
		}

		public static String UtfToAscii(this String inText)
		{
			Int32 i, c;
			StringBuilder sb = new StringBuilder();
			String _in = inText;

			for (i = 0; i < _in.Length; i++)
			{
				c = _in[i];
				// Keeps only characters 0x20 to 0x7F plus LF and CR; tabs and all non-ASCII
				// characters are dropped, so "Tëst\t" becomes "Tst".
				if ((c <= 0x7f && c >= 0x20) || c == 0x0a || c == 0x0d)
				{
					sb.Append(_in[i]);
				}
			}
			return sb.ToString();
		}

		public static T TryGetValueAs<T>(this Dictionary<String, Object> inSrc, String inKey, T defaultValue = default(T))
		{
			T rv = default(T);
			Object value = null;

			if (inSrc.TryGetValue(inKey, out value))
			{
				try
				{
					// This is an exact cast, so a boxed int read as long throws and is swallowed,
					// and defaultValue is returned. A stored null with a reference T returns null,
					// not defaultValue.
					rv = (T)value;
					return rv;
				}
				catch { }
			}

			return defaultValue;
		}

		public static NameValueCollection ParseQueryString(this Uri uri)
		{
			NameValueCollection rv = new NameValueCollection();
			if (!String.IsNullOrWhiteSpace(uri.Query))
			{
				// Remove(0, 1) strips the leading "?". For "?a=1&b" this gives a="1" and b="".
				// Only values are URL-decoded, and text after a second "=" is lost, so "x=a=b"
				// gives x="a".
				foreach (String[] pair in uri.Query.Remove(0, 1).Split('&').Select(x => x.Split('=')))
					rv.Add(pair[0], pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : String.Empty);
				return rv;
			}
			return rv;
		}

		public static Guid StringAsGuid(this String str)
		{
			String sb = String.Empty;
			// Each character becomes hex with no fixed width, so "AB" gives "4142", padded to the
			// Guid 00000000-0000-0000-0000-000000004142. Characters above 0xFF add more digits,
			// and too many digits make the Guid constructor throw.
			if (str.Length > 16) { throw new ArgumentOutOfRangeException("str length"); }
			foreach (String s in str.Select(x => String.Format("{0:X}", Convert.ToInt32(x))))
				sb += s;
			return new Guid(sb.PadLeft(32, '0'));
		}

		public static String GuidAsString(this Guid guid)
		{
			String data = guid.ToString("N"), output = String.Empty;
			// Reads the "N" form two hex digits at a time and skips "00" bytes, so StringAsGuid's
			// zero padding vanishes and "AB" round-trips. Any interior zero byte is also skipped.
			while (data.Length > 0)
			{
				String hex = data.Substring(0, 2);
				data = data.Substring(2);
				if (hex != "00")
				{
					Int32 val = Int32.Parse(hex, System.Globalization.NumberStyles.HexNumber);
					output += ((Char)val).ToString();
				}
			}
			return output;
		}

		public static Boolean IsNumber(this Object value)
		{
			return value is sbyte
					 || value is byte
					 || value is short
					 || value is ushort
					 || value is int
					 || value is uint
					 || value is long
					 || value is ulong
					 || value is float
					 || value is double
					 || value is decimal;
		}

		public static String ToBase64(this String source, Encoding inEncoding = null, Boolean inCreateScrambledBase64 = false)
		{
			if (source == null) { throw new ArgumentNullException("source"); }
			if (inEncoding == null) { inEncoding = Encoding.ASCII; }
			if (inCreateScrambledBase64)
			{
				// The "$" form keeps only the low byte of each character and ignores inEncoding;
				// FromBase64 recognises it by the prefix.
				String out64 = "$" + Convert.ToBase64String((source ?? String.Empty).Select(ltr => (Byte)ltr).ToArray());
				return out64;
			}
			// With the ASCII default, non-ASCII characters are encoded as "?".
			return Convert.ToBase64String(inEncoding.GetBytes(source));
		}

		public static Int32 IndexOf(this String s, String match, Int32 occurence, Boolean caseSensitive)
		{
			if (match == null || s == null || occurence <= 0) { return -1; }
			Int32 i = 1, res = -1;
			if (!caseSensitive)
			{
				s = s.ToLower();
				match = match.ToLower();
			}
			// Each search starts one past the previous hit, so overlapping matches count. For
			// example, "aaa".IndexOf("aa", 2, true) returns 1. The occurrence count is 1-based.
			for (; i <= occurence && (res = s.IndexOf(match, res + 1)) != -1; i++)
			{
				if (i == occurence) { return res; }
			}
			return -1;
		}

		public static String FromBase64(this String source, Encoding inEncoding = null)
		{
			if (source == null) { throw new ArgumentNullException("source"); }
			// A "$" prefix selects byte-per-character decoding, mirroring ToBase64's scrambled
			// form; otherwise the encoding must match the one used to encode.
			if ((source ?? String.Empty).StartsWith("$"))
			{
				Byte[] data = Convert.FromBase64String(source.Substring(1));
				return new String(data.Select(ltr => (Char)ltr).ToArray());
			}
			if (inEncoding == null) { inEncoding = Encoding.ASCII; }
			return inEncoding.GetString(Convert.FromBase64String(source));
		}

		public static String ToDbgDateTime(this Int64 baseValue)
		{
			// Treats the value as DateTime ticks; the month name follows the current culture,
			// giving for example "1 Jan 00:00:00.000" for 0.
			return new DateTime(baseValue).ToString("d MMM HH:mm:ss.fff");
		}

		public static String TrimToLength(this String str, Int32 maxLength)
		{
			String s = str ?? String.Empty;
			// A null input is compared as empty and returned as null.
			if (s.Length <= maxLength) { return str; }
			return str.Substring(0, maxLength);
		}

		public static String ToUpperCaseFirstLetter(this String s)
		{
			// Null and whitespace-only strings come back unchanged; only the first character is
			// upper-cased.
			if (String.IsNullOrWhiteSpace(s)) { return s; }
			Char[] chars = s.ToCharArray();
			chars[0] = Char.ToUpper(chars[0]);
			return new String(chars);
		}

		public static String ReverseString(this String s)
		{
			// Reverses UTF-16 code units one by one, so a surrogate pair comes out in swapped
			// order.
			Char[] chars = s.ToCharArray();
			Array.Reverse(chars);
			return new String(chars);
		}

		public static String Replace(this String source, String oldValue, String newValue, StringComparison comparison)
		{
			if (oldValue == null) { throw new ArgumentNullException("oldValue"); }
			if (oldValue.Length == 0) { throw new ArgumentException("String cannot be empty.", "oldValue"); }
			StringBuilder res = null; Int32 prev = 0; Int32 cur = source.IndexOf(oldValue, comparison);
			while (cur != -1)
			{
				// The builder is created lazily on the first match. Its capacity allows for up to
				// five growing replacements.
				if (res == null) { res = new StringBuilder(source.Length + (newValue != null ? Math.Max(0, 5 * (newValue.Length - oldValue.Length)) : 0)); }
				res.Append(source, prev, cur - prev);
				// A null newValue appends nothing, which removes each match.
				res.Append(newValue);
				prev = cur + oldValue.Length;
				cur = source.IndexOf(oldValue, prev, comparison);
			}
			// Every match moves prev to at least oldValue.Length, which is at least 1, so prev of
			// 0 means nothing matched and the original instance is returned.
			if (prev == 0) { return source; }
			res.Append(source, prev, source.Length - prev);
			return res.ToString();
		}

		public static String ReplaceRegExIgnoreCase(this String search, String find, String replace)
		{
			// The search text is escaped to match literally, and "$" in the replacement is doubled
			// so tokens like "$1" stay literal. A null or empty find matches every position, so
			// "ab" with replace "-" becomes "-a-b-".
			return Regex.Replace(search ?? String.Empty, Regex.Escape(find ?? String.Empty), (replace ?? String.Empty).Replace(@"$", @"$$"), RegexOptions.IgnoreCase);
		}

		public static Boolean Like(this String str, String pattern)
		{
			// "*" matches any run and "?" matches one character, anchored to the whole string and
			// case-insensitive; Singleline lets "*" span newlines. "Report.txt".Like("rep*.TXT")
			// is true. Two nulls match, and a single null never does.
			return (str == null || pattern == null) ? (str == pattern) : new Regex(@"^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + @"$", RegexOptions.IgnoreCase | RegexOptions.Singleline).IsMatch(str);
		}

        public delegate void InvokeIfRequiredDelegate<T>(T obj) where T : ISynchronizeInvoke;

        public static void InvokeIfRequired<T>(this T obj, InvokeIfRequiredDelegate<T> action) where T : ISynchronizeInvoke
        {
            // When called off the owning thread, Invoke blocks until the action has run there.
            if (obj.InvokeRequired)
            {
                obj.Invoke(action, new Object[] { obj });
            }
            else
            {
                action(obj);
            }
        }

		public static DateTime ConvertFromUTC(this DateTime source, Int32 inTimeZoneCode)
		{
			return StaticTimeZoneCache.TimeZoneCodes[inTimeZoneCode].ConvertFromUTC(source);
		}

		public static Boolean SecureRegistryKey(this RegistryKey parent, Boolean disableInheritance = false, Boolean includeEveryoneReadonly = true)
		{
			RegistrySecurity rs = new RegistrySecurity();
			WindowsIdentity wi = WindowsIdentity.GetCurrent();

			// Builds a fresh descriptor: domain users get ExecuteKey, domain admins get full
			// control, and optionally Everyone gets ExecuteKey. All rules inherit to subkeys, and
			// the domain comes from the current user's SID.
			rs.AddAccessRule(new RegistryAccessRule(new SecurityIdentifier(WellKnownSidType.AccountDomainUsersSid, wi.User.AccountDomainSid), RegistryRights.ExecuteKey, (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit), PropagationFlags.None, AccessControlType.Allow));
			rs.AddAccessRule(new RegistryAccessRule(new SecurityIdentifier(WellKnownSidType.AccountDomainAdminsSid, wi.User.AccountDomainSid), RegistryRights.FullControl, (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit), PropagationFlags.None, AccessControlType.Allow));

			if (includeEveryoneReadonly) { rs.AddAccessRule(new RegistryAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), RegistryRights.ExecuteKey, (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit), PropagationFlags.None, AccessControlType.Allow)); }
			// Blocks rules inherited from the parent key and discards them rather than copying
			// them.
			if (disableInheritance) { rs.SetAccessRuleProtection(true, false); }
			parent.SetAccessControl(rs);
			// Failures surface as exceptions, never as false.
			return true;
		}

		public static String ExpandEnvironmentVariables(this String inPath)
		{
			try
			{
				return Environment.ExpandEnvironmentVariables(inPath);
			}
			catch
			{
				// This fallback runs only when the framework call throws. It replaces the span
				// from the first to the last "%" with the variable named inside it, then returns
				// after one pass. For example, "%A%\x" gives A's value followed by "\x".
				if (inPath.Contains("%"))
				{
					Int32 index = inPath.IndexOf("%");
					while (index != -1)
					{
						String hit = inPath.Substring(inPath.IndexOf("%") + 1, inPath.LastIndexOf("%") - (inPath.IndexOf("%") + 1));
						inPath = inPath.Remove(inPath.IndexOf("%"), inPath.LastIndexOf("%") - inPath.IndexOf("%") + 1);
						String value = Environment.GetEnvironmentVariable(hit);
						inPath = inPath.Insert(index, value);
						return inPath;
					}
				}
				return inPath;
			}
		}

		public static String DecodeFromUtf8AsUnicode(this String utf8String)
		{
			String decodedString = String.Empty;
			if (String.IsNullOrEmpty(utf8String)) { return utf8String; }

			if (!utf8String.Contains(@"\")) { return utf8String; }

			foreach (String _s in utf8String.Split('\\'))
			{
				Int32 i;
				if (_s.StartsWith("u") && _s.Length >= 5 && Int32.TryParse(_s.Substring(1, 4), System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out i))
				{
					decodedString += ((Char)i).ToString();
					decodedString += _s.Substring(5);
				}
				else
				{
					decodedString += _s;
				}
			}
			return decodedString;
		}

		public static String CombineAsUrl(this String inPath, params String[] args)
		{
			String path = inPath.TrimEnd(UnixPathDelimiter);
			foreach (String s in args)
			{
				String workingValue = s.Trim(UnixPathDelimiter);
				path = path + "/" + workingValue;
			}
			return path;
		}

		public static DataTable ToDataTable(this EntityCollection BEC)
		{
			DataTable T_DT = new DataTable();
			// Columns are added as attribute names first appear, all typed as string. Rows from
			// entities lacking an attribute keep DBNull in that column.
			for (int i = 0; i < BEC.Entities.Count; i++)
			{
				DataRow T_DR = T_DT.NewRow();
				Entity T_ENT = BEC.Entities[i];
				foreach (String attributeName in T_ENT.Attributes.Keys)
				{
					String columnName = attributeName;
					String columnValue = getValue(T_ENT.Attributes[attributeName]);
					if (T_DT.Columns.IndexOf(columnName) == -1)
					{
						T_DT.Columns.Add(attributeName, System.Type.GetType("System.String"));
					}
					T_DR[columnName] = columnValue;
				}
				T_DT.Rows.Add(T_DR);
			}
			return T_DT;
		}

		private static String getValue(Object a)
		{
			// Recognises Xrm SDK values by their ToString text. References yield their Name, and
			// option sets and money yield their number as text. A null attribute value throws
			// here.
			if (a.ToString() == "Microsoft.Xrm.Sdk.EntityReference") { return ((EntityReference)a).Name; }
			if (a.ToString() == "Microsoft.Xrm.Sdk.OptionSetValue") { return ((OptionSetValue)a).Value.ToString(); }
			if (a.ToString() == "Microsoft.Xrm.Sdk.Money") { return ((Money)a).Value.ToString(); }
			if (a.ToString() == "Microsoft.Xrm.Sdk.AliasedValue") { return ((AliasedValue)a).Value.ToString(); }
			return a.ToString();
		}
	}
}
