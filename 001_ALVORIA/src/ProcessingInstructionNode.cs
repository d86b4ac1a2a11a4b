/*
 * Presents an XProcessingInstruction as a tree node. The local name is the instruction's target,
 * and the readable and writable value is its data text. The cast in GetProcessingInstruction
 * throws if the wrapped object is any other XObject.
 */
using System.Xml.Linq;

internal sealed partial class ProcessingInstructionNode : XObjectNode
{
    #region Methods

    private XProcessingInstruction GetProcessingInstruction()
    {
        return (XProcessingInstruction)GetWrappedObject();
    }

    #endregion Methods

    #region Properties

    public override string GetLocalName()
    {
        return GetProcessingInstruction().Target;
    }

    public override string GetValue()
    {
        return GetProcessingInstruction().Data;
    }

    #endregion Properties

    #region Methods

    public override void SetValue(string value)
    {
        GetProcessingInstruction().Data = value;
    }

    #endregion Methods
}
