/*
 * An attribute for classes, methods and properties that stores which printer capability a member
 * stands for, with an optional collection name, selection type and data type; it holds these
 * strings and does nothing else.
 */
using System;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    [AttributeUsage(AttributeTargets.Class|AttributeTargets.Method|AttributeTargets.Property)]
    public class PrinterCapabilities : Attribute
    {
        /// <summary>
        /// Only the capability name is required; the other three arguments default to null when
        /// omitted.
        /// </summary>
        public PrinterCapabilities(string inCapabilityName, string inCollectionName = null, string inSelectionType = null, string inDataType = null)
        {
            CollectionName = inCollectionName;
            CapabilityName = inCapabilityName;
            SelectionType = inSelectionType;
            DataType = inDataType;
        }
        public string CollectionName { get; set; }
        public string CapabilityName { get; set; }
        public string SelectionType { get; set; }
        public string DataType { get; set; }
    }
}
