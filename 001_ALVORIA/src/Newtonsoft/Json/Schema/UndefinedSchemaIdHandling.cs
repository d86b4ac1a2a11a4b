namespace Newtonsoft.Json.Schema
{
    /// <summary>
    /// Chooses how a schema id is inferred when none is given; zero infers none.
    /// </summary>
    public enum UndefinedSchemaIdHandling
    {
        /// <summary>
        /// Do not infer a Schema Id
        /// </summary>
        None = 0,

        /// <summary>
        /// Infer a Schema Id from the .NET type name
        /// </summary>
        UseTypeName = 1,

        /// <summary>
        /// Infer a Schema Id from the .NET type assembly qualified name
        /// </summary>
        UseAssemblyQualifiedName = 2
    }
}
