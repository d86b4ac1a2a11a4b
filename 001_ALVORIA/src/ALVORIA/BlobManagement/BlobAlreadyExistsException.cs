/*
 * Exception for a blob that already exists, carrying a file name and a sorted property list next
 * to the usual message and inner exception. Both start out empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace ALVORIA.BlobManagement
{
    public class BlobAlreadyExistsException : Exception
    {
        private string fileName = "";
        private SortedList<String, String> properties = new SortedList<string, string>();

        public BlobAlreadyExistsException() : base()
        {
        }

        public BlobAlreadyExistsException(String message)
            : base(message)
        {
        }

        public BlobAlreadyExistsException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        public string FileName { get => fileName; set => fileName = value; }
        /// <summary>
        /// Only code in the same assembly can replace the list, but any caller can add entries to
        /// the instance it gets.
        /// </summary>
        public SortedList<string, string> Properties { get => properties; internal set => properties = value; }
    }
}
