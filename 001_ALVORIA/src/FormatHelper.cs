using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using System.Linq;

internal static class FormatHelper
{
	public static string FormatWith(this string format, IFormatProvider provider, object arg0)
	{
		return format.FormatWith(provider, new object[]
		{
			arg0
		});
	}

	public static string FormatWith(this string format, IFormatProvider provider, object arg0, object arg1)
	{
		return format.FormatWith(provider, new object[]
		{
			arg0,
			arg1
		});
	}

	public static string FormatWith(this string format, IFormatProvider provider, object arg0, object arg1, object arg2)
	{
		return format.FormatWith(provider, new object[]
		{
			arg0,
			arg1,
			arg2
		});
	}

	public static string FormatWith(this string format, IFormatProvider provider, object[] args)
	{
		ArgumentGuard.ArgumentNotNull(format, ResourceLookup.ars(-1282631005));
		return string.Format(provider, format, args);
	}

	public static bool IsNullOrWhiteSpace(string value)
	{
		// Unlike string.IsNullOrWhiteSpace, null throws here and an empty string returns false.
		// Only a non-empty string made entirely of whitespace returns true.
		if (value == null)
		{
			throw new ArgumentNullException(ResourceLookup.ars(-1282618944));
		}
		if (value.Length == 0)
		{
			return false;
		}
		for (int i = 0; i < value.Length; i++)
		{
			if (!char.IsWhiteSpace(value[i]))
			{
				return false;
			}
		}
		return true;
	}

	public static string NullIfEmpty(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return null;
		}
		return value;
	}

	public static StringWriter CreateStringWriter(int capacity)
	{
		return new StringWriter(new StringBuilder(capacity), CultureInfo.InvariantCulture);
	}

	public static int? GetLengthOrNull(string value)
	{
		if (value == null)
		{
			return null;
		}
		return new int?(value.Length);
	}

	public static void WriteUnicodeEscape(char c, char[] buffer)
	{
		buffer[0] = '\\';
		buffer[1] = 'u';
		buffer[2] = HexDigits.IntToHex(c >> 12 & 15);
		buffer[3] = HexDigits.IntToHex(c >> 8 & 15);
		buffer[4] = HexDigits.IntToHex(c >> 4 & 15);
		buffer[5] = HexDigits.IntToHex(c & 15);
	}

	public static TSource FindUniqueByKey<TSource>(this IEnumerable<TSource> source, Func<TSource, string> keySelector, string key)
	{
		if (source == null)
		{
			throw new ArgumentNullException(ResourceLookup.ars(-1282618929));
		}
		if (keySelector == null)
		{
			throw new ArgumentNullException(ResourceLookup.ars(-1282618918));
		}
		IEnumerable<TSource> enumerable = Enumerable.Where<TSource>(source, (TSource item) => string.Equals(keySelector(item), key, StringComparison.OrdinalIgnoreCase));
		// A key that matches once or not at all under case-insensitive comparison is resolved
		// directly, giving the default value when absent. With several such matches the exact-case
		// match decides, so keys "Id" and "ID" looked up with "ID" give the "ID" item.
		if (Enumerable.Count<TSource>(enumerable) <= 1)
		{
			return Enumerable.SingleOrDefault<TSource>(enumerable);
		}
		return Enumerable.SingleOrDefault<TSource>(Enumerable.Where<TSource>(source, (TSource item) => string.Equals(keySelector(item), key, StringComparison.Ordinal)));
	}

	public static string ToCamelCase(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return value;
		}
		if (!char.IsUpper(value[0]))
		{
			return value;
		}
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < value.Length; i++)
		{
			bool hasNext = i + 1 < value.Length;
			// Lowercases the first char, every char followed by an uppercase one, and the last
			// char. For "URLValue", U, R and L are lowered, then V sits before the lowercase a and
			// the rest is handed off.
			if (i == 0 || !hasNext || char.IsUpper(value[i + 1]))
			{
				char lower = char.ToLower(value[i], CultureInfo.InvariantCulture);
				stringBuilder.Append(lower);
			}
			else
			{
				// The capital before a lowercase letter and the rest of the string go to
				// CamelCaseWriter.AppendRest.
				CamelCaseWriter.AppendRest(stringBuilder, value, i);
				break;
			}
		}
		return stringBuilder.ToString();
	}

	public static bool IsHighSurrogateChar(char c)
	{
		return char.IsHighSurrogate(c);
	}

	public static bool IsLowSurrogateChar(char c)
	{
		return char.IsLowSurrogate(c);
	}
}
