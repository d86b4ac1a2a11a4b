/*
 * Base for contracts that turn themselves into JSON. Each subclass supplies a serializer through
 * _jss. ToStream writes the instance into a new MemoryStream and rewinds it, and ToJson decodes
 * that buffer as UTF-8.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    [DataContract()]
    public abstract class JSONSerializable
    {
        protected abstract DataContractJsonSerializer _jss
        {
            get;
        }

        public string ToJson()
        {
            // ToArray copies the whole buffer whatever the stream position, so this result does
            // not depend on the rewind.
            return Encoding.UTF8.GetString(ToStream().ToArray());
        }

        public MemoryStream ToStream()
        {
            MemoryStream memoryStream = new MemoryStream();
            _jss.WriteObject(memoryStream, this);
            if (memoryStream.CanSeek)
            {
                memoryStream.Seek(0L, SeekOrigin.Begin);
            }
            return memoryStream;
        }
    }
}
