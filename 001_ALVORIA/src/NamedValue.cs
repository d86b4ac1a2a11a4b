/// <summary>
/// Pairs a name with a value-type value; both are fixed in the constructor, and the class only
/// reads them back through GetName and GetValue.
/// </summary>
internal sealed class NamedValue<T> where T : struct
{
    #region Fields

    private readonly string nameToSerialize;
    private readonly T value;

    #endregion Fields

    #region Constructors

    public NamedValue(string nameToSerialize, T value)
    {
        this.nameToSerialize = nameToSerialize;
        this.value = value;
    }

    #endregion Constructors

    #region Methods

    public string GetName()
    {
        return nameToSerialize;
    }

    public T GetValue()
    {
        return value;
    }

    #endregion Methods
}
