/*
 * Newtonsoft.Json settings enums that control when type names are written, whether object and
 * array references are preserved, and how reference loops are handled.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json
{
    [Flags]
    public enum TypeNameHandling
    {
        None            = 0,
        Objects         = 1,
        Arrays          = 2,
        /// <summary>
        /// All is 1|2 = 3. Auto, at 4, is a separate bit that All does not include.
        /// </summary>
        All             = Objects | Arrays,
        Auto            = 4
    }

    [Flags]
    public enum PreserveReferencesHandling
    {
        None    = 0,
        Objects = 1,
        Arrays  = 2,
        /// <summary>
        /// All is 1|2 = 3, covering both objects and arrays.
        /// </summary>
        All     = Objects | Arrays
    }

    public enum ReferenceLoopHandling
    {
        Error       = 0,
        Ignore      = 1,
        Serialize   = 2
    }
}
