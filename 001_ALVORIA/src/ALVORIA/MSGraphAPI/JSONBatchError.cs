/*
 * Error entry whose equality uses only status, code and message, so equal entries collapse in
 * hash-based collections.
 */
using System;

namespace ALVORIA.MSGraphAPI
{
    public class JSONBatchError: IEquatable<JSONBatchError>
    {
        public int status { get; set; }
        public string code { get; set; }
        public string message { get; set; }
        public string id { get; set; }
        public JSONGenericError error { get; set; }


        /// <summary>
        /// id and error are ignored, so two entries that differ only there are equal.
        /// </summary>
        public bool Equals(JSONBatchError other)
        {
            if (other.code == code && 
                other.message == message && 
                other.status == status)
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            // Concatenates the same three fields, e.g. code x, status 404 and message m give
            // x404m, so equal objects get equal hashes.
            return (code + status + message).GetHashCode();
        }
        public override bool Equals(object obj)
        {
            JSONBatchError objAsItng = obj as JSONBatchError;
            if (objAsItng == null) return false;
            else return Equals(objAsItng);
        }
    }

}
