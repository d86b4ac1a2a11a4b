using Microsoft.Xrm.Sdk;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace System
{
    public static class ExtensionsRest
    {
        /// <summary>
        /// beliebig viele Aufsteigende Pfade an einen vorhandenen Pfad anhängen.<br />
        /// Die path-Value darf KEINE Delim-Chars enthalten, die werden abgeschnitten! es mus jeder einzelne Path-Abschnitt übergen werden.<br />
        /// example:<br />
        /// from: "path/2/file" => to: "sourcePath" + "path" + "2" + "file" = <br />
        /// call :  Url = _folders.Id.ConcatPath(RESTapi.PATHDELIM, "_api", PathSettings.Path, PathSettings.EntityName);
        /// </summary>
        /// <param name="source"></param>
        /// <param name="pathDelimiter"></param>
        /// <param name="path">from: "path/2/file" => to: sourcePath + "path" + "2" + "file"</param>
        /// <returns>Path String</returns>
        public static string ConcatPath(this string source, char pathDelimiter, params string[] path)
        {
            // A null source becomes an empty string, and delimiters at both ends are removed, so
            // the result never starts with one, e.g. "/api/" becomes "api".
            string sourcePath = (source ?? string.Empty).Trim(pathDelimiter);
            foreach (var item in path)
            {
                // Each segment loses delimiters at both ends and exactly one delimiter is put in
                // front of it. A null entry in path throws. With an empty source, the result
                // starts with the delimiter, e.g. "" + "a" gives "/a".
                sourcePath = $"{sourcePath.TrimEnd(pathDelimiter)}{pathDelimiter}{item.Trim(pathDelimiter)}";
            }

            return sourcePath;
        }
    }
}
