// Stand-ins for the decoders of the hidden strings (dx.ars, ResourceLookup.ars/GetString, vy.yoz,
// cLexicon.l.br, ResourceStrings.fa), not served on NuGet. The real decoders are not part of the suite;
// these decode nothing and return a placeholder made from the id alone.
using System.Globalization;

namespace HiddenStrings
{
    /// <summary>
    /// The one placeholder form: a GUID-shaped text that ends in the id, so callers that parse
    /// the text as a Guid, an XML name or a header token still run.
    /// For example -1282774369 gives "aaaaaaaa-0000-0000-0001-001282774369".
    /// </summary>
    public static class Placeholder
    {
        public static string For(int inId)
        {
            long magnitude = inId < 0 ? -(long)inId : inId;
            return "aaaaaaaa-0000-0000-" + (inId < 0 ? "0001" : "0000") + "-" + magnitude.ToString("D12", CultureInfo.InvariantCulture);
        }
    }
}

/// <summary>Stand-in for the hidden string decoder dx.</summary>
public static class dx
{
    public static string ars(int inId) { return HiddenStrings.Placeholder.For(inId); }
}

/// <summary>Stand-in for the hidden string decoder ResourceLookup of the data provider.</summary>
public static class ResourceLookup
{
    public static string ars(int inId) { return HiddenStrings.Placeholder.For(inId); }
    public static string GetString(int inId) { return HiddenStrings.Placeholder.For(inId); }
}

/// <summary>Stand-in for the hidden string decoder vy of the login form.</summary>
public static class vy
{
    public static string yoz(int inId) { return HiddenStrings.Placeholder.For(inId); }
}

/// <summary>Stand-in for the hidden string decoder ResourceStrings of the controller.</summary>
public static class ResourceStrings
{
    public static string fa(int inId) { return HiddenStrings.Placeholder.For(inId); }
}

namespace ALVORIA.cLexicon
{
    /// <summary>Stand-in for the hidden string decoder cLexicon.l.</summary>
    public static class l
    {
        public static string br(int inId) { return HiddenStrings.Placeholder.For(inId); }
    }
}

/// <summary>Stand-in for the hidden string decoder Dx of the port form.</summary>
public static class Dx
{
    public static string rs(int inId) { return HiddenStrings.Placeholder.For(inId); }
}

namespace ALVORIA.CrmDataProvider.PerfectCoding
{
    /// <summary>Stand-in for the hidden string decoder PerfectCoding.dx of the install manager.</summary>
    public static class dx
    {
        public static string ars(int inId) { return HiddenStrings.Placeholder.For(inId); }
    }
}

namespace Languages
{
    /// <summary>Stand-in for the hidden string decoder Languages.l of the 007 plug-ins.</summary>
    public static class l
    {
        public static string br(int inId) { return HiddenStrings.Placeholder.For(inId); }
    }
}

/// <summary>Stand-in for the hidden string decoder EncryptDecrypt of the SharePoint connection.</summary>
public static class EncryptDecrypt
{
    public static T QzC<T>(int inId) { return (T)(object)HiddenStrings.Placeholder.For(inId); }
}
