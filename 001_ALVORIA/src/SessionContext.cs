/*
 * Mutable holder for a session, a title, a url and several string dictionaries and lists. Getters
 * return the live collections, not copies, so changes a caller makes show up in the context.
 * Setters replace the stored reference, and all of them except SetSession are internal. Several
 * accessors use names that differ from their fields: GetMetadata reads classes, GetOptions ids,
 * GetTags divs, GetItems inlineStyles, GetKeys listItems, GetName title and GetPath url.
 */
using System.Collections.Generic;

internal sealed class SessionContext
{
    #region Fields

    private SessionInfo context;
    /// <summary>
    /// Each collection starts empty rather than null; passing null to its setter makes the getter
    /// return null.
    /// </summary>
    private Dictionary<string, string> attibutes = new Dictionary<string, string>();
    private Dictionary<string, string> classes = new Dictionary<string, string>();
    private Dictionary<string, string> ids = new Dictionary<string, string>();
    private List<string> inlineStyles = new List<string>();
    private List<string> divs = new List<string>();
    private List<string> listItems = new List<string>();
    private string title;
    private string url;

    #endregion Fields

    #region Constructers

    public SessionContext()
    {
    }

    #endregion Constructers

    #region Properties

    public Dictionary<string, string> GetAttributes()
    {
        return attibutes;
    }

    public Dictionary<string, string> GetMetadata()
    {
        return classes;
    }

    public SessionInfo GetSession()
    {
        return context;
    }

    public List<string> GetTags()
    {
        return divs;
    }

    public Dictionary<string, string> GetOptions()
    {
        return ids;
    }

    public List<string> GetItems()
    {
        return inlineStyles;
    }

    public List<string> GetKeys()
    {
        return listItems;
    }

    internal void SetAttributes(Dictionary<string, string> attributes)
    {
        this.attibutes = attributes;
    }

    internal void SetMetadata(Dictionary<string, string> classes)
    {
        this.classes = classes;
    }

    public void SetSession(SessionInfo context)
    {
        this.context = context;
    }

    internal void SetTags(List<string> divList)
    {
        this.divs = divList;
    }

    internal void SetOptions(Dictionary<string, string> ids)
    {
        this.ids = ids;
    }

    internal void SetItems(List<string> inlineList)
    {
        this.inlineStyles = inlineList;
    }

    internal void SetKeys(List<string> listItems)
    {
        this.listItems = listItems;
    }

    internal void SetName(string title)
    {
        this.title = title;
    }

    internal void SetPath(string url)
    {
        this.url = url;
    }

    public string GetName()
    {
        return title;
    }

    public string GetPath()
    {
        return url;
    }

    #endregion Properties
}
