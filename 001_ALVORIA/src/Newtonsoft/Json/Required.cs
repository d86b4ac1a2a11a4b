/*
 * Sets whether a JSON member must be present and whether it may be null.
 */
namespace Newtonsoft.Json
{
    public enum Required
    {
        Default     = 0,
        AllowNull   = 1,
        Always      = 2
    }
}
