using System;

namespace ALVORIA.CrmDataProvider.Attributes
{
    /// <summary>
    /// Marks a property that a saved connection does not keep.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IgnoreFromSerializationAttribute : Attribute
    {
    }
}
