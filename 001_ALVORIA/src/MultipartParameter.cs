/*
 * Describes one file part of a multipart HTTP POST, built either from an in-memory string or from
 * a stream. Both factories pass the given name to the WebParameter base with an empty value and
 * mark the part as File. They then keep the file name, the content and the content type in private
 * fields. After creation only the stream can be replaced, through SetStream.
 */
using System.IO;
using RestSharp.Authenticators.OAuth;

internal sealed partial class MultipartParameter : WebParameter
{
    #region Fields

    private HttpPostParameterType httpPostParameterType;
    private string fileName;
    private string value;
    private Stream fileStream;
    private string contentType;

    #endregion Fields

    #region Properties

    public HttpPostParameterType GetParameterType()
    {
        return httpPostParameterType;
    }

    private void SetParameterType(HttpPostParameterType parameterType)
    {
        httpPostParameterType = parameterType;
    }

    /// <summary>
    /// Returns the file name, not the name handed to the base constructor.
    /// </summary>
    public string GetName()
    {
        return fileName;
    }

    private void SetName(string name)
    {
        fileName = name;
    }

    public string GetValue()
    {
        return value;
    }

    private void SetValue(string value)
    {
        this.value = value;
    }

    public Stream GetStream()
    {
        return fileStream;
    }

    public void SetStream(Stream stream)
    {
        fileStream = stream;
    }

    public string GetContentType()
    {
        return contentType;
    }

    private void SetContentType(string contentType)
    {
        this.contentType = contentType;
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Content is held as text in value, and the stream stays null.
    /// </summary>
    public static MultipartParameter CreateFromString(string name, string fileName, string value, string contentType)
    {
        var fap = new MultipartParameter(name, string.Empty);
        fap.SetParameterType(HttpPostParameterType.File);
        fap.SetName(fileName);
        fap.SetValue(value);
        fap.SetContentType(contentType);

        return fap;
    }

    /// <summary>
    /// The stream is only stored here; it is neither read nor disposed, and value stays null.
    /// </summary>
    public static MultipartParameter CreateFromStream(string name, string fileName, Stream fileStream, string contentType)
    {
        var fap = new MultipartParameter(name, string.Empty);
        fap.SetParameterType(HttpPostParameterType.File);
        fap.SetName(fileName);
        fap.SetStream(fileStream);
        fap.SetContentType(contentType);

        return fap;
    }

    #endregion Methods
}
