/// <summary>
/// Argument 0 is loaded first, so the value to convert must be the method's first argument. Types
/// for which MethodLookup.IsStructType holds get Unbox, which leaves a managed pointer into the boxed value
/// rather than a copy; all other types get Castclass.
/// </summary>
internal static class IlEmitExtensions {
    public static void EmitUnboxOrCast(this System.Reflection.Emit.ILGenerator il, System.Type type) {
        il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
        if (MethodLookup.IsStructType(type)) {
            il.Emit(System.Reflection.Emit.OpCodes.Unbox, type);
            return;
        }
        il.Emit(System.Reflection.Emit.OpCodes.Castclass, type);
    }

    /// <summary>
    /// Converts a value already on the evaluation stack back to object form; unlike EmitUnboxOrCast
    /// it loads no argument first. Struct types are boxed into a new heap object, and every other
    /// type is only checked with Castclass, which throws InvalidCastException when the object is
    /// not of that type.
    /// </summary>
    public static void EmitBoxOrCast(this System.Reflection.Emit.ILGenerator il, System.Type type) {
        if (MethodLookup.IsStructType(type)) {
            il.Emit(System.Reflection.Emit.OpCodes.Box, type);
            return;
        }
        il.Emit(System.Reflection.Emit.OpCodes.Castclass, type);
    }

    /// <summary>
    /// Also works on whatever is already on the stack. For struct types Unbox_Any yields the value
    /// itself rather than the managed pointer that Unbox leaves, so the result can be stored or
    /// passed by value directly.
    /// </summary>
    public static void EmitUnboxAnyOrCast(this System.Reflection.Emit.ILGenerator il, System.Type type) {
        if (MethodLookup.IsStructType(type)) {
            il.Emit(System.Reflection.Emit.OpCodes.Unbox_Any, type);
            return;
        }
        il.Emit(System.Reflection.Emit.OpCodes.Castclass, type);
    }

    /// <summary>
    /// Final or non-virtual methods get Call, because no override can be selected at run time. Only
    /// a virtual, non-final method gets Callvirt, which dispatches on the runtime type of the
    /// receiver.
    /// </summary>
    public static void EmitCall(this System.Reflection.Emit.ILGenerator il, System.Reflection.MethodInfo method) {
        if (method.IsFinal || !method.IsVirtual) {
            il.Emit(System.Reflection.Emit.OpCodes.Call, method);
            return;
        }
        il.Emit(System.Reflection.Emit.OpCodes.Callvirt, method);
    }

    public static void EmitReturn(this System.Reflection.Emit.ILGenerator il) {
        il.Emit(System.Reflection.Emit.OpCodes.Ret);
    }
}
internal sealed class OAuthParameterList : dp {
    /// <summary>
    /// The name and value are wrapped in a RestSharp WebParameter and appended through the
    /// inherited Add, so the list keeps insertion order and accepts repeated names.
    /// </summary>
    public override void AddWebParameter(string name, string value) {
        RestSharp.Authenticators.OAuth.WebParameter wp = new RestSharp.Authenticators.OAuth.WebParameter(name, value);
        this.Add(wp);
    }
}
internal sealed class GetMemberBinderRewriter : System.Dynamic.GetMemberBinder {
    private readonly System.Dynamic.GetMemberBinder _innerBinder;

    public GetMemberBinderRewriter(System.Dynamic.GetMemberBinder innerBinder)
      : base(innerBinder.Name, innerBinder.IgnoreCase) {
        this._innerBinder = innerBinder;
    }

    /// <summary>
    /// The wrapped binder is asked to bind the target with no arguments. Its expression tree is
    /// then passed through ExpressionRewriter, and its restrictions are reused unchanged, so cached
    /// rules still apply under the same conditions as the inner binding.
    /// </summary>
    public override System.Dynamic.DynamicMetaObject FallbackGetMember(System.Dynamic.DynamicMetaObject target, System.Dynamic.DynamicMetaObject errorSuggestion) {
        System.Dynamic.DynamicMetaObject bound = this._innerBinder.Bind(target, new System.Dynamic.DynamicMetaObject[0]);
        return new System.Dynamic.DynamicMetaObject(new ExpressionRewriter().Visit(bound.Expression), bound.Restrictions);
    }
}
internal sealed class NodeCollection : DynamicNode, System.Collections.Generic.IEnumerable<fv>, System.Collections.IEnumerable {
    private readonly System.Collections.Generic.List<fv> _properties = new System.Collections.Generic.List<fv>();

    public NodeCollection() {
    }

    /// <summary>
    /// Properties are appended in call order and names are not checked, so adding the same name
    /// twice keeps both entries. The child's parent is set to this collection after it has been
    /// stored.
    /// </summary>
    public void AddNode(string name, DynamicNode value) {
        System.Collections.Generic.List<fv> list = this._properties;
        fv property = new fv();
        property.SetName(new ll(name, false));
        property.SetValue(value);
        list.Add(property);
        value.SetParent(this);
    }

    /// <summary>
    /// Always reports BsonType.Object, whatever the collection holds or even when it is empty.
    /// </summary>
    public override BsonType GetMetaObject() {
        return BsonType.Object;
    }

    public System.Collections.Generic.IEnumerator<fv> GetEnumerator() {
        return this._properties.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return this.GetEnumerator();
    }
}
internal struct CharSpan {
    private readonly char[] _buffer;
    private readonly int _start;
    private readonly int _length;

    public CharSpan(char[] buffer, int start, int length) {
        this._buffer = buffer;
        this._start = start;
        this._length = length;
    }

    public char[] Buffer() {
        return this._buffer;
    }

    public int Start() {
        return this._start;
    }

    public int Length() {
        return this._length;
    }

    /// <summary>
    /// Copies the characters from _start for _length positions into a new string. If that range
    /// runs past the end of the buffer, the string constructor throws ArgumentOutOfRangeException.
    /// </summary>
    public override string ToString() {
        return new string(this._buffer, this._start, this._length);
    }
}
internal sealed partial class ProxyTypeBuilder {
    private readonly System.Type _targetType;
    private readonly System.Reflection.Emit.TypeBuilder _typeBuilder;

    public ProxyTypeBuilder(System.Type targetType, System.Reflection.Emit.TypeBuilder typeBuilder) {
        this._targetType = targetType;
        this._typeBuilder = typeBuilder;
    }

    /// <summary>
    /// The generated method loads this proxy's ValueHolder._inner field, then the proxy's own
    /// arguments in order. It calls the target type's method of the same name and parameter types
    /// with Call, not Callvirt, and returns whatever that call leaves on the stack.
    /// </summary>
    public void EmitProxyMethod(System.Reflection.MethodInfo method) {
        // A constructed generic method is reduced to its open definition here, so its generic
        // arguments can be redeclared on the new method further down.
        if (method.IsGenericMethod)
            method = method.GetGenericMethodDefinition();
        System.Reflection.FieldInfo field = typeof(ValueHolder).GetField("_inner", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        System.Reflection.ParameterInfo[] pis = method.GetParameters();
        // The selector delegate is created once and cached in a static field, then reused by every
        // later call.
        System.Func<System.Reflection.ParameterInfo, System.Type> selector = ProxySelectors.paramTypeSelector;
        if (selector == null) {
            selector = new System.Func<System.Reflection.ParameterInfo, System.Type>(ProxySelectors.Instance.bfi);
            ProxySelectors.paramTypeSelector = selector;
        }
        System.Collections.Generic.IEnumerable<System.Type> types = System.Linq.Enumerable.Select<System.Reflection.ParameterInfo, System.Type>((System.Collections.Generic.IEnumerable<System.Reflection.ParameterInfo>) pis, selector);
        System.Type[] paramTypes = System.Linq.Enumerable.ToArray<System.Type>(types);
        // FamANDAssem and Family combined give the bits of MethodAttributes.Public, so the proxy
        // method is public and virtual. It keeps the source method's name and return type.
        System.Reflection.Emit.MethodBuilder mb1 = this._typeBuilder.DefineMethod(method.Name, System.Reflection.MethodAttributes.FamANDAssem | System.Reflection.MethodAttributes.Family | System.Reflection.MethodAttributes.Virtual, method.ReturnType, paramTypes);
        if (method.IsGenericMethod) {
            System.Collections.Generic.IEnumerable<string> enumerable = System.Linq.Enumerable.Select<System.Type, string>((System.Collections.Generic.IEnumerable<System.Type>) method.GetGenericArguments(), ProxySelectors.genericNameSelector ?? (ProxySelectors.genericNameSelector = new System.Func<System.Type, string>(ProxySelectors.Instance.bfi)));
            string[] typeNames = System.Linq.Enumerable.ToArray<string>(enumerable);
            mb1.DefineGenericParameters(typeNames);
        }
        System.Reflection.Emit.ILGenerator il = mb1.GetILGenerator();
        EmitLoadField(il, field);
        EmitLoadArguments((System.Collections.Generic.ICollection<System.Reflection.ParameterInfo>) pis, il);
        // The target lookup runs while IL is being emitted. If it fails, MissingMethodException
        // leaves this MethodBuilder without a body.
        this.EmitTargetCall((System.Reflection.MethodBase) method, paramTypes, il);
        EmitReturn(il);
    }

    private static void EmitReturn(System.Reflection.Emit.ILGenerator il) {
        il.Emit(System.Reflection.Emit.OpCodes.Ret);
    }

    private void EmitTargetCall(System.Reflection.MethodBase method, System.Type[] paramTypes, System.Reflection.Emit.ILGenerator il) {
        System.Reflection.MethodInfo mi = this.FindMethod(method, paramTypes);
        // The message puts an opening quote before the type name but no closing quote after it.
        if (mi == null)
            throw new System.MissingMethodException("Method \"" + method.Name + "\" not found in type \"" + this._targetType.FullName);
        il.Emit(System.Reflection.Emit.OpCodes.Call, mi);
    }

    private System.Reflection.MethodInfo FindMethod(System.Reflection.MethodBase method, System.Type[] paramTypes) {
        // Generic methods are resolved by MethodLookup.FindMethod. Non-generic ones use
        // Type.GetMethod, which returns null when no public method matches the name and exact
        // parameter types, and that null reaches the check in EmitTargetCall.
        if (method.IsGenericMethod)
            return MethodLookup.FindMethod(this._targetType, method.Name, paramTypes);
        return this._targetType.GetMethod(method.Name, paramTypes);
    }

    private static void EmitLoadArguments(System.Collections.Generic.ICollection<System.Reflection.ParameterInfo> parameters, System.Reflection.Emit.ILGenerator il) {
        // Argument 0 is the proxy instance itself, so loading starts at 1. For two parameters this
        // emits Ldarg 1 and then Ldarg 2.
        for (int index = 1; index < parameters.Count + 1; ++index)
            il.Emit(System.Reflection.Emit.OpCodes.Ldarg, index);
    }

    private static void EmitLoadField(System.Reflection.Emit.ILGenerator il, System.Reflection.FieldInfo field) {
        // Loads the proxy instance and replaces it with its _inner field value. That value becomes
        // the receiver of the target call.
        il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
        il.Emit(System.Reflection.Emit.OpCodes.Ldfld, field);
    }

    [System.Serializable]
    private sealed partial class ProxySelectors {
        public static System.Func<System.Reflection.ParameterInfo, System.Type> paramTypeSelector;
        public static System.Func<System.Type, string> genericNameSelector;
        public static readonly ProxySelectors Instance = new ProxySelectors();
    }
}
internal partial class XContainerWrapper : XObjectNode {
    private System.Xml.Linq.XContainer GetContainer() {
        return (System.Xml.Linq.XContainer)((XObjectNode)this).WrappedNode;
    }

    public override System.Collections.Generic.IList<ITreeNode> ChildNodes {
        get {
            // Builds a new list on every read, one wrapper per child node in document order.
            // Adding to or removing from the returned list does not change the XML.
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XNode> nodes = this.GetContainer().Nodes();
            System.Func<System.Xml.Linq.XNode, ITreeNode> selector = ChildSelectors.childSelector;
            if (selector == null) {
                selector = new System.Func<System.Xml.Linq.XNode, ITreeNode>(ChildSelectors.Instance.bfm);
                ChildSelectors.childSelector = selector;
            }
            System.Collections.Generic.IEnumerable<ITreeNode> s1 = System.Linq.Enumerable.Select<System.Xml.Linq.XNode, ITreeNode>(nodes, selector);
            return System.Linq.Enumerable.ToList<ITreeNode>(s1);
        }
    }

    public override ITreeNode ParentNode {
        get {
            // A container with no parent element, such as a root element or a document, reports a
            // null parent.
            if (this.GetContainer().Parent == null)
                return null;
            return WrapNode((System.Xml.Linq.XObject)this.GetContainer().Parent);
        }
    }

    internal static ITreeNode WrapNode(System.Xml.Linq.XObject node) {
        // Order matters. XDocument and XElement both derive from XContainer, so they must be
        // tested before the general XContainer case or they would get the plain wrapper. Any
        // XObject that matches no test falls back to XObjectNode.
        if (node is System.Xml.Linq.XDocument)
            return new jq((System.Xml.Linq.XDocument)node);
        if (node is System.Xml.Linq.XElement)
            return new ls((System.Xml.Linq.XElement)node);
        if (node is System.Xml.Linq.XContainer)
            return new XContainerWrapper((System.Xml.Linq.XContainer)node);
        if (node is System.Xml.Linq.XProcessingInstruction)
            return new ProcessingInstructionNode((System.Xml.Linq.XProcessingInstruction)node);
        if (node is System.Xml.Linq.XText)
            return new cp((System.Xml.Linq.XText)node);
        if (node is System.Xml.Linq.XComment)
            return new eh((System.Xml.Linq.XComment)node);
        if (node is System.Xml.Linq.XAttribute)
            return new cn((System.Xml.Linq.XAttribute)node);
        return new XObjectNode(node);
    }

    public override ITreeNode AppendChild(ITreeNode newChild) {
        // In LINQ to XML, adding an XNode that already has a parent inserts a clone. In that case
        // the returned newChild still wraps the original node and not the one now in this
        // container.
        this.GetContainer().Add(newChild.WrappedNode);
        return newChild;
    }

    [System.Serializable]
    private sealed partial class ChildSelectors {
        public static System.Func<System.Xml.Linq.XNode, ITreeNode> childSelector;
        public static readonly ChildSelectors Instance = new ChildSelectors();
    }
}
internal sealed class ByteImage {
    private readonly byte[] _data;

    public ByteImage(byte[] data) {
        this._data = data;
    }

    public byte[] Data() {
        return this._data;
    }

    public ALVORIA.CrmDataProvider.Graphics.Pixel GetPixel(int pixelIndex) {
        // Each pixel takes three consecutive bytes. Pixel 2 reads bytes 6, 7 and 8, the fourth
        // Pixel value is fixed at 255, and the flag is false. An index past the data throws
        // IndexOutOfRangeException.
        int index = pixelIndex * 3;
        return new ALVORIA.CrmDataProvider.Graphics.Pixel(this.Data()[index], this.Data()[index + 1], this.Data()[index + 2], (byte)255, false);
    }
}
internal sealed class XmlDeclarationNode : ej, IDisplayItem, ITreeNode {
    private readonly System.Xml.XmlDeclaration _declaration;

    public XmlDeclarationNode(System.Xml.XmlDeclaration declaration)
      : base((System.Xml.XmlNode)declaration) {
        this._declaration = declaration;
    }

    public string Title {
        get {
            return this._declaration.Version;
        }
        set {
            this._declaration.Encoding = value;
        }
    }

    public string Subtitle {
        get {
            return this._declaration.Encoding;
        }
        set {
            this._declaration.Standalone = value;
        }
    }

    /// <summary>
    /// Returns the declaration's standalone value, which XmlDeclaration keeps as "yes", "no" or an
    /// empty string.
    /// </summary>
    public string Summary {
        get {
            return this._declaration.Standalone;
        }
    }
}
/// <summary>
/// A mutable label and index pair. The setters accept any value, including null labels and negative
/// indexes.
/// </summary>
internal sealed class LabeledIndex {
    private string _label;
    private int _index;

    public LabeledIndex(string label, int index) {
        this._label = label;
        this._index = index;
    }

    public string GetLabel() {
        return this._label;
    }

    public void SetLabel(string label) {
        this._label = label;
    }

    public int GetIndex() {
        return this._index;
    }

    public void SetIndex(int index) {
        this._index = index;
    }
}
/// <summary>
/// Each closed type T has one shared Instance, and IsAlive returns true for it unconditionally.
/// </summary>
internal sealed class SingletonAlive<T> : cs<T> where T : class {
    public static readonly SingletonAlive<T> Instance = new SingletonAlive<T>();

    public override bool IsAlive {
        get {
            return true;
        }
    }
}
/// <summary>
/// Keys come from eo.Key(). Adding a second item with the same key throws ArgumentException.
/// </summary>
internal sealed class ItemKeyedCollection : System.Collections.ObjectModel.KeyedCollection<string, eo> {
    protected override string GetKeyForItem(eo item) {
        return item.Key();
    }
}
/// <summary>
/// Keeps addresses reduced by one mask and answers membership by comparing masked values. With mask
/// 0xFFFFFF00, adding 0xC0A8014D stores 0xC0A80100, and a later query for 0xC0A801C8 masks to the
/// same value and is found.
/// </summary>
internal sealed class SubnetFilter {
    private bool _sorted;
    private System.Collections.Generic.List<uint> _entries;
    private uint _mask;

    public SubnetFilter(uint mask) {
        this._entries = new System.Collections.Generic.List<uint>();
        this._mask = mask;
    }

    public void AddMasked(uint address) {
        // Any addition may break the sort order, so the next lookup has to sort again. Duplicates
        // are stored as they are.
        this._sorted = false;
        this._entries.Add(address & this._mask);
    }

    public bool ContainsMasked(uint address) {
        bool found = false;
        // An empty filter returns false without sorting or masking.
        if (this._entries.Count > 0) {
            // Sorting is deferred until a lookup and done at most once per run of additions, so
            // many adds followed by many queries cost one sort. BinarySearch needs this order to
            // give correct results.
            if (!this._sorted) {
                this._entries.Sort();
                this._sorted = true;
            }
            address &= this._mask;
            if (this._entries.BinarySearch(address) >= 0)
                found = true;
        }
        return found;
    }

    public void Clear() {
        this._entries.Clear();
        this._sorted = false;
    }

    public override string ToString() {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        // Entries are written in current list order, which is sorted only if a lookup has run
        // since the last addition. An empty filter yields an empty string.
        foreach (uint address in this._entries) {
            if (stringBuilder.Length > 0)
                stringBuilder.Append(ResourceLookup.ars(-1282670101));
            // Each stored value is printed as four decimal octets, most significant byte first.
            // For example, 0xC0A80100 becomes 192.168.1.0.
            stringBuilder.Append((address & 0xFF000000u) >> 24).Append('.');
            stringBuilder.Append((address & 0x00FF0000u) >> 16).Append('.');
            stringBuilder.Append((address & 0x0000FF00u) >> 8).Append('.');
            stringBuilder.Append(address & 0x000000FFu);
        }
        return stringBuilder.ToString();
    }

    public uint Mask() {
        return this._mask;
    }
}
internal abstract partial class SerializerErrorHandler {
    private Newtonsoft.Json.Serialization.ErrorContext _currentErrorContext;
    private ReferenceTable<string, object> _mappings;
    private bool _isSerializing;
    internal readonly Newtonsoft.Json.JsonSerializer serializer;
    internal readonly Newtonsoft.Json.Serialization.ITraceWriter traceWriter;

    protected SerializerErrorHandler(Newtonsoft.Json.JsonSerializer serializer) {
        ArgumentGuard.ArgumentNotNull(serializer, "serializer");
        this.serializer = serializer;
        this.traceWriter = serializer.TraceWriter;
        // True only when the runtime type is exactly jz; any other subclass leaves it false. It
        // decides which message prefix HandleError traces.
        this._isSerializing = this.GetType() == typeof(jz);
    }

    internal ReferenceTable<string, object> GetMappings() {
        // Created on first use and reused after that. Strings are compared with the default
        // comparer and objects with io.
        if (this._mappings == null)
            this._mappings = new ReferenceTable<string, object>((System.Collections.Generic.IEqualityComparer<string>)System.Collections.Generic.EqualityComparer<string>.Default, (System.Collections.Generic.IEqualityComparer<object>)new io(), ResourceLookup.ars(-1282633318), ResourceLookup.ars(-1282633656));
        return this._mappings;
    }

    private Newtonsoft.Json.Serialization.ErrorContext GetErrorContext(object currentObject, object member, string path, System.Exception error) {
        // Only one error context exists at a time. It is created for the first error and returned
        // again for the same exception object.
        if (this._currentErrorContext == null)
            this._currentErrorContext = new Newtonsoft.Json.Serialization.ErrorContext(currentObject, member, path, error);
        // A different exception arriving before ClearErrorContext throws. Each handled error must
        // be cleared before the next one is reported.
        if (!object.ReferenceEquals(this._currentErrorContext.Error, error))
            throw new System.InvalidOperationException("Current error context error is different to requested error.");
        return this._currentErrorContext;
    }

    protected void ClearErrorContext() {
        // Clearing twice in a row throws. Callers must pair each clear with a context created by
        // HandleError.
        if (this._currentErrorContext == null)
            throw new System.InvalidOperationException("Could not clear error context. Error context is already null.");
        this._currentErrorContext = null;
    }

    protected bool HandleError(object currentObject, Newtonsoft.Json.Serialization.JsonContract contract, object keyValue, Newtonsoft.Json.IJsonLineInfo lineInfo, string path, System.Exception ex) {
        Newtonsoft.Json.Serialization.ErrorContext errorContext = this.GetErrorContext(currentObject, keyValue, path, ex);
        if (this.traceWriter != null) {
            // The Traced flag makes each error context trace at most once, even if HandleError is
            // reached again for the same exception.
            if (this.traceWriter.LevelFilter >= System.Diagnostics.TraceLevel.Error && !errorContext.Traced) {
                errorContext.Traced = true;
                string message = this._isSerializing ? ResourceLookup.ars(-1282631831) : "Dorvalix.Core.BusinessLogicLayer.AzureCommand | Dorvalix.Core.BusinessLogicLayer, Version=10.4.0.0, Culture=neutral, PublicKeyToken=null";
                // When a contract is known, its underlying type name is appended after a " | "
                // separator.
                if (contract != null)
                    message = message + " | " + contract.UnderlyingType;
                message = message + "Exception had been occurred during loading source file for transaction script.  Source file: AzureCommand  " + ex.Message;
                // Only messages of non-JsonException errors are passed through
                // JsonPathSegment.FormatErrorMessage with the line info and path.
                if (!(ex is Newtonsoft.Json.JsonException))
                    message = JsonPathSegment.FormatErrorMessage(lineInfo, path, message);
                this.traceWriter.Trace(System.Diagnostics.TraceLevel.Error, message, ex);
            }
        }
        // The contract's own error callbacks run first and may set Handled. The serializer's
        // OnError event is raised only if none of them did.
        if (contract != null)
            contract.InvokeOnError(currentObject, this.serializer.Context, errorContext);
        if (!errorContext.Handled)
            this.serializer.OnError(new Newtonsoft.Json.Serialization.ErrorEventArgs(currentObject, errorContext));
        return errorContext.Handled;
    }
}
internal sealed class SharepointMenuItem : System.Windows.Forms.ToolStripMenuItem, ISharePointContext {
    /// <summary>
    /// Both images are read once, when the type is first used, and shared by every menu item.
    /// </summary>
    private static System.Drawing.Image _emptyFolderImage = ALVORIA.CrmDataProvider.UserControls.ucSharepointNew.ImageList.Images["emptyFolder_Grid_16.png"];
    private static System.Drawing.Image _serverImage = ALVORIA.CrmDataProvider.UserControls.ucSharepointNew.ImageList.Images["sharepointServer_Grid_16.png"];
    private ALVORIA.CrmDataProvider.UserControls.CtrlSharepointAbstractor _abstractor;
    private ALVORIA.CrmDataProvider.UserControls.ucSharepointNew _sharepointControl;
    private SiteBrowserMenu _helper;

    public SharepointMenuItem(string text, ALVORIA.CrmDataProvider.UserControls.CtrlSharepointAbstractor abstractor)
      : base(text) {
        System.Drawing.Image image;
        if ((abstractor.ClientContextUrl.Trim('/') ).LastIndexOf("/") > 8) {
            image = SharepointMenuItem._serverImage;
        } else {
            image = SharepointMenuItem._emptyFolderImage;
        }
        ((System.Windows.Forms.ToolStripItem)this).Image = image;
        this.SetAbstractor(abstractor);
    }

    public ALVORIA.CrmDataProvider.UserControls.CtrlSharepointAbstractor GetCustomizer() {
        return this._abstractor;
    }

    public void SetAbstractor(ALVORIA.CrmDataProvider.UserControls.CtrlSharepointAbstractor abstractor) {
        this._abstractor = abstractor;
    }

    public ALVORIA.CrmDataProvider.UserControls.ucSharepointNew GetPanel() {
        return this._sharepointControl;
    }

    public void SetSharepointControl(ALVORIA.CrmDataProvider.UserControls.ucSharepointNew sharepointControl) {
        this._sharepointControl = sharepointControl;
    }

    public SiteBrowserMenu GetHelper() {
        // The helper is created on first request with this item and a null second argument, then
        // reused for later calls.
        if (this._helper == null)
            this._helper = new SiteBrowserMenu(this, null);
        return this._helper;
    }

    public Microsoft.SharePoint.Client.Web GetWeb() {
        // Reads Web from whichever abstractor was last given to SetAbstractor or the constructor.
        return this.GetCustomizer().Web;
    }
}
