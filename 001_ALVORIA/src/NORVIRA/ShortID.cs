/*
 * Builds short base-62 keys: a GUID's bytes are folded into one product, offset by the local clock
 * ticks, and reduced below ten billion. The result is then encoded with digits, upper-case, then
 * lower-case letters, so the same GUID yields different keys over time.
 */
using System;

namespace NORVIRA
{
    public static class ShortID
    {
        public static string New()
        {
            return New(System.Guid.NewGuid());

        }

        public static string New(Guid inGuid)
        {
            long i = 1;
            foreach (byte b in inGuid.ToByteArray())
            {
                // Adding one keeps a zero byte from zeroing the product; overflow wraps silently
                // in the default unchecked context.
                i *= ((int)b + 1);
            }
            string generatedkey = EncodeLong(Math.Abs(((long)i - DateTime.Now.Ticks) % 10000000000));
            return (generatedkey.Length <= 6 ? generatedkey : generatedkey.Substring(generatedkey.Length - 6));
        }

        private static string EncodeLong(long a)
        {
            char c;
            long r;
            long q = Math.DivRem(a, 62, out r);
            if (q > 0)
            {
                return EncodeLong(q) + (c = EncodeLongChar(r)).ToString();
            }
            return (c = EncodeLongChar(r)).ToString();
        }

        private static char EncodeLongChar(long a)
        {
            // 0-9, A-Z, a-z
            if (a > 9)
            {
                int i = 65 + (int)(a - 10);
                if (i > 90)
                {
                    // Skips the six codes after 'Z': digit 36 gives 91, then 97, which is 'a'.
                    i += 6;
                }
                return (char)i;
            }
            else
            {
                return a.ToString()[0];
            }
        }
    }
}
