namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Scrambles stored passwords with the project's own encoding (jw): with the own key, or
    /// with one made from the given key.
    /// </summary>
    public class Scrambling
    {
        private readonly string key;

        public Scrambling(string inKey)
        {
            key = inKey;
        }

        public string Encrypt(string inPlain)
        {
            return key == null ? inPlain.Encrypt() : inPlain.bjz(key);
        }

        public string Decrypt(string inEncoded)
        {
            return key == null ? inEncoded.Decrypt() : inEncoded.bjx(key);
        }
    }
}
