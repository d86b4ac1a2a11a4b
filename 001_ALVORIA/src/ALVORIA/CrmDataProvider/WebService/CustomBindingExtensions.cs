using System.Linq;
using System.ServiceModel.Channels;
using System.Xml;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Raises the message size limits and reads the reader quotas of a custom binding copied from
    /// an organization service endpoint.
    /// </summary>
    public static class CustomBindingExtensions
    {
        /// <summary>Largest message the transports of the binding accept.</summary>
        public static void SetMaxBufferSizeRecursive(this CustomBinding inBinding, long inSize)
        {
            foreach (TransportBindingElement transport in inBinding.Elements.OfType<TransportBindingElement>())
            {
                transport.MaxReceivedMessageSize = inSize;
                transport.MaxBufferPoolSize = inSize;
            }
        }

        /// <summary>Largest buffer the HTTP transports of the binding use.</summary>
        public static void SetMaxBufferSizeRecursive(this CustomBinding inBinding, int inSize)
        {
            foreach (HttpTransportBindingElement transport in inBinding.Elements.OfType<HttpTransportBindingElement>())
            {
                transport.MaxBufferSize = inSize;
            }
        }

        /// <summary>The reader quotas of the message encoding of the binding.</summary>
        public static XmlDictionaryReaderQuotas GetReaderQuotas(this CustomBinding inBinding)
        {
            var text = inBinding.Elements.Find<TextMessageEncodingBindingElement>();
            if (text != null)
                return text.ReaderQuotas;
            var binary = inBinding.Elements.Find<BinaryMessageEncodingBindingElement>();
            if (binary != null)
                return binary.ReaderQuotas;
            var mtom = inBinding.Elements.Find<MtomMessageEncodingBindingElement>();
            if (mtom != null)
                return mtom.ReaderQuotas;
            return new XmlDictionaryReaderQuotas();
        }
    }
}
