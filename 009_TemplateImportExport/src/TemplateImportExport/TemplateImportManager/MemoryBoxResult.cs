using System;

namespace TemplateImportExport.TemplateImportManager
{
    /// <summary>
    /// The answer to an overwrite prompt; None means nobody answered.
    /// </summary>
    public enum MemoryBoxResult
    {
        None,
        Cancel,
        Yes,
        YesToAll,
        No,
        NoToAll,
        CreateNew,
        CreateNewToAll
    }

    /// <summary>
    /// Asks a handler how to treat a template that exists already; the handler sets Result and, for
    /// CreateNew, may set newFilename.
    /// </summary>
    public class MemoryBoxEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public Guid TemplateID { get; private set; }

        public MemoryBoxResult Result { get; set; }

        public string newFilename { get; set; }

        public MemoryBoxEventArgs(string message, Guid templateID)
        {
            Message = message;
            TemplateID = templateID;
        }
    }
}

namespace TemplateImportManager
{
    /// <summary>
    /// Tells the name under which a template was created next to an existing one.
    /// </summary>
    public class CreateNewExistingArgs : EventArgs
    {
        public string Name { get; private set; }

        public CreateNewExistingArgs(string name)
        {
            Name = name;
        }
    }
}
