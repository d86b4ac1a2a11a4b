/*
 * Exception tagged with the blob operation that failed; its Message puts that operation in front
 * of the base text, as in "Upload - timeout".
 */
using System;

namespace ALVORIA.BlobManagement
{
    public class BlobException : Exception
    {
        private string blobOperation;

        public BlobException()
        {
        }

        public BlobException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public string BlobOperation { get => blobOperation; set => blobOperation = value; }

        public override string Message
        {
            get
            {
                // With no operation set, the text starts with " - ".
                return BlobOperation + " - " + base.Message;
            }
        }

    }
}
