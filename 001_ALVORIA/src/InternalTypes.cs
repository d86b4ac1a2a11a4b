/// <summary>
/// Declares internal contracts with no implementation here: a resettable reader that reports
/// readiness and yields the current object, and a source that hands one out; tree nodes addressed
/// by string paths, with builders that navigate by one to three path segments and cursors that
/// apply nodes or paths; display, annotation, byte, type and toolbar providers; a SharePoint
/// context exposing a Web and two panel controls; generic factory and invoker delegates; and enums
/// for BSON element types, filter kinds and JSON token kinds.
/// </summary>
interface IItemProviderSource
{
    IItemReader GetItemReader();
}
interface IItemReader
{
    bool IsReady();
    object GetCurrent();
    void Reset();
}
delegate T Factory<T>();
interface IAttributeDictionary : System.Collections.IDictionary, System.Collections.ICollection, System.Collections.IEnumerable
{
    object FindEntry();
}
interface IRefreshable
{
    void Refresh();
}
/// <summary>
/// Because the class is sealed, no subclass can exist, so protected internal on Tag amounts to
/// access from anywhere in the same assembly.
/// </summary>
sealed class ValueHolder
{
    protected internal object Tag;
}
delegate TResult Invoker<TTarget, TResult>(TTarget target, params object[] args);
/// <summary>
/// The sbyte base type allows MinKey at -1 and MaxKey at sbyte.MaxValue 127, so they sit below and
/// above every other code.
/// </summary>
enum BsonType : sbyte
{
    Number = 1,
    String = 2,
    Object = 3,
    Array = 4,
    Binary = 5,
    Undefined = 6,
    Oid = 7,
    Boolean = 8,
    Date = 9,
    Null = 10,
    Regex = 11,
    Reference = 12,
    Code = 13,
    Symbol = 14,
    CodeWScope = 15,
    Integer = 16,
    TimeStamp = 17,
    Long = 18,
    MinKey = -1,
    MaxKey = 127
}
interface IBinaryProvider
{
    byte[] GetBytes();
}
interface IAnnotated
{
    string Caption();
    /// <summary>
    /// Caption and Annotation are each exposed as a getter and setter pair of method overloads
    /// rather than as properties.
    /// </summary>
    void Caption(string caption);
    object Annotation();
    void Annotation(object annotation);
}
interface IDisplayItem : ITreeNode
{
    string Title();
    string Subtitle();
    void Title(string title);
    string Summary();
    void Subtitle(string subtitle);
}
interface ITreeNode
{
    void Add(string path);
    ITreeNode Add(ITreeNode node);
    string GetPath();
}
interface INodeBuilder : ITreeNode
{
    ITreeNode Navigate(string path);
    ITreeNode Resolve(string path);
    ITreeNode Lookup(string path);
    ITreeNode CreateNode(string path);
    ITreeNode Select(string first, string second, string third);
    ITreeNode Navigate(string first, string second);
    ITreeNode Navigate(string first, string second, string third);
    INodeCursor Select();
}
interface INodeCursor : ITreeNode
{
    void Apply(ITreeNode node);
    string Apply(string path);
}
enum FilterType : int
{
    None = 0,
    Sub = 1,
    Up = 2,
    Average = 3,
    Paeth = 4
}
enum JsonTokenKind : int
{
    None = 0,
    Object = 1,
    Array = 2,
    Constructor = 3
}
interface ITypeProvider
{
    System.Type ResolveType();
}
interface ISharePointContext
{
    ALVORIA.CrmDataProvider.UserControls.CtrlSharepointAbstractor GetCustomizer();
    Microsoft.SharePoint.Client.Web GetWeb();
    ALVORIA.CrmDataProvider.UserControls.ucSharepointNew GetPanel();
}
interface IToolStripHost
{
    System.Windows.Forms.ToolStripItem GetItem();
    void AddItem(System.Windows.Forms.ToolStripItem item);
    System.Windows.Forms.ToolStripItem FindItem(string name);
}
interface IObjectList : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
{
    object GetSelected();
}
