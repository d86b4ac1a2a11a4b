/// <summary>
/// Serialized bytes tagged as BSON binary, paired with a Serializer.
/// </summary>
internal sealed class BinaryContent : SerializedContent
{
    #region Properties

    private Serializer each;

    #endregion Properties

    #region Constructors

    public BinaryContent(byte[] bytes, Serializer each) : base(bytes, BsonType.Binary)
    {
        SetSerializer(each);
    }

    #endregion Constructors

    #region Methods

    public Serializer GetSerializer()
    {
        return each;
    }

    public void SetSerializer(Serializer each)
    {
        this.each = each;
    }

    #endregion Methods
}
