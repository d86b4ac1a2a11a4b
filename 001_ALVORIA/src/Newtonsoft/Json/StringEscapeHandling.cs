/*
 * Chooses whether string output escapes only the default characters, also non-ASCII characters, or
 * HTML characters.
 */
namespace Newtonsoft.Json
{
    public enum StringEscapeHandling
    {
        Default         = 0,
        EscapeNonAscii  = 1,
        EscapeHtml      = 2
    }
}
