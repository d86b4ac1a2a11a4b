using System;
using System.Runtime.Serialization.Json;
using System.Text;

namespace NORVIRA
{
    /// <summary>
    /// One column description as returned by the server. With no DataContract attribute, the
    /// serializer binds each JSON member by the exact public property name. That makes renaming any
    /// property here a silent break: the value simply stays at its default. Members missing from
    /// the JSON are left unset, not treated as errors.
    /// </summary>
    public class FieldResult
    {
        /// <summary>
        /// The fields hold no logic of their own; every rule lives in the property names and types,
        /// which must match the JSON.
        /// </summary>
        Metadata meta;
        DescriptionResource dr;
        TitleResource tr;
        bool autoidx;
        bool blDel;
        string defVal;
        string dsc;
        string drc;
        string ename;
        bool enuv;
        bool fltbl;
        bool frmbtyp;
        string group;
        bool hdn;
        string id;
        bool idx;
        string iname;
        string jslink;
        bool ronly;
        bool rqd;
        string sxml;
        string scp;
        bool sled;
        bool srtble;
        string sname;
        string ttl;
        /// <summary>
        /// Non-nullable, so a response without this member reads as 0, which cannot be told apart
        /// from a real 0.
        /// </summary>
        int ftyK;
        string tasstr;
        string typName;
        string typShortd;
        object vfmla;
        object vmssg;
        bool? alhyp;
        bool? apdonly;
        int? nol;
        bool? restm;
        bool? rtxt;
        bool? wikil;
        int? maxlgth;
        int? dtcalt;
        int? dispfmt;
        int? frnddfmt;
        bool? allmval;
        bool? isrelat;
        string lkpfld;
        string lkplst;
        string lkpwid;
        string primfldid;
        int? rltdltb;
        bool? albdisply;
        bool? presce;
        int? slcgrpid;
        int? slmode;
        bool? enablelkp;
        bool? fillinchce;
        object mappgs;
        Choices ch;
        int? edtfmt;
        Nullable<double> maxVal;
        Nullable<double> minVal;

        /// <summary>
        /// Named with the leading underscores so it binds to the JSON member of the same name; a
        /// conventional C# name would never be filled.
        /// </summary>
        public Metadata __metadata
        {
            get
            {
                return this.meta;
            }

            set
            {
                this.meta = value;
            }
        }

        public DescriptionResource DescriptionResource
        {
            get
            {
                return this.dr;
            }

            set
            {
                this.dr = value;
            }
        }

        public TitleResource TitleResource
        {
            get
            {
                return this.tr;
            }

            set
            {
                this.tr = value;
            }
        }

        /// <summary>
        /// The non-nullable bool properties become false when the member is absent. Only the
        /// Nullable&lt;bool&gt; ones below can tell absent from false.
        /// </summary>
        public bool AutoIndexed
        {
            get
            {
                return this.autoidx;
            }

            set
            {
                this.autoidx = value;
            }
        }

        public bool CanBeDeleted
        {
            get
            {
                return this.blDel;
            }

            set
            {
                this.blDel = value;
            }
        }

        public string DefaultValue
        {
            get
            {
                return this.defVal;
            }

            set
            {
                this.defVal = value;
            }
        }

        public string Description
        {
            get
            {
                return this.dsc;
            }

            set
            {
                this.dsc = value;
            }
        }

        public string Direction
        {
            get
            {
                return this.drc;
            }

            set
            {
                this.drc = value;
            }
        }

        public bool EnforceUniqueValues
        {
            get
            {
                return this.enuv;
            }

            set
            {
                this.enuv = value;
            }
        }

        public string EntityPropertyName
        {
            get
            {
                return this.ename;
            }

            set
            {
                this.ename = value;
            }
        }

        public bool Filterable
        {
            get
            {
                return this.fltbl;
            }

            set
            {
                this.fltbl = value;
            }
        }

        public bool FromBaseType
        {
            get
            {
                return this.frmbtyp;
            }

            set
            {
                this.frmbtyp = value;
            }
        }

        public string Group
        {
            get
            {
                return this.group;
            }

            set
            {
                this.group = value;
            }
        }

        public bool Hidden
        {
            get
            {
                return this.hdn;
            }

            set
            {
                this.hdn = value;
            }
        }

        public string Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        public bool Indexed
        {
            get
            {
                return this.idx;
            }

            set
            {
                this.idx = value;
            }
        }

        public string InternalName
        {
            get
            {
                return this.iname;
            }

            set
            {
                this.iname = value;
            }
        }

        public string JSLink
        {
            get
            {
                return this.jslink;
            }

            set
            {
                this.jslink = value;
            }
        }

        public bool ReadOnlyField
        {
            get
            {
                return this.ronly;
            }

            set
            {
                this.ronly = value;
            }
        }

        public bool Required
        {
            get
            {
                return this.rqd;
            }

            set
            {
                this.rqd = value;
            }
        }

        public string SchemaXml
        {
            get
            {
                return this.sxml;
            }

            set
            {
                this.sxml = value;
            }
        }

        public string Scope
        {
            get
            {
                return this.scp;
            }

            set
            {
                this.scp = value;
            }
        }

        public bool Sealed
        {
            get
            {
                return this.sled;
            }

            set
            {
                this.sled = value;
            }
        }

        public bool Sortable
        {
            get
            {
                return this.srtble;
            }

            set
            {
                this.srtble = value;
            }
        }

        public string StaticName
        {
            get
            {
                return this.sname;
            }

            set
            {
                this.sname = value;
            }
        }

        public string Title
        {
            get
            {
                return this.ttl;
            }

            set
            {
                this.ttl = value;
            }
        }

        public int FieldTypeKind
        {
            get
            {
                return this.ftyK;
            }

            set
            {
                this.ftyK = value;
            }
        }

        public string TypeAsString
        {
            get
            {
                return this.tasstr;
            }

            set
            {
                this.tasstr = value;
            }
        }

        public string TypeDisplayName
        {
            get
            {
                return this.typName;
            }

            set
            {
                this.typName = value;
            }
        }

        public string TypeShortDescription
        {
            get
            {
                return this.typShortd;
            }

            set
            {
                this.typShortd = value;
            }
        }

        /// <summary>
        /// Kept as object because the JSON value may be null or a string. A typed member would
        /// reject values that do not fit its type.
        /// </summary>
        public object ValidationFormula
        {
            get
            {
                return this.vfmla;
            }

            set
            {
                this.vfmla = value;
            }
        }

        public object ValidationMessage
        {
            get
            {
                return this.vmssg;
            }

            set
            {
                this.vmssg = value;
            }
        }

        /// <summary>
        /// The nullable members from here on apply only to some column types. They stay null when
        /// the server omits them, so callers must check HasValue before reading Value.
        /// </summary>
        public Nullable<bool> AllowHyperlink
        {
            get
            {
                return this.alhyp;
            }

            set
            {
                this.alhyp = value;
            }
        }

        public Nullable<bool> AppendOnly
        {
            get
            {
                return this.apdonly;
            }

            set
            {
                this.apdonly = value;
            }
        }

        public Nullable<int> NumberOfLines
        {
            get
            {
                return this.nol;
            }

            set
            {
                this.nol = value;
            }
        }

        public Nullable<bool> RestrictedMode
        {
            get
            {
                return this.restm;
            }

            set
            {
                this.restm = value;
            }
        }

        public Nullable<bool> RichText
        {
            get
            {
                return this.rtxt;
            }

            set
            {
                this.rtxt = value;
            }
        }

        public Nullable<bool> WikiLinking
        {
            get
            {
                return this.wikil;
            }

            set
            {
                this.wikil = value;
            }
        }

        public Nullable<int> MaxLength
        {
            get
            {
                return this.maxlgth;
            }

            set
            {
                this.maxlgth = value;
            }
        }

        public Nullable<int> DateTimeCalendarType
        {
            get
            {
                return this.dtcalt;
            }

            set
            {
                this.dtcalt = value;
            }
        }

        public Nullable<int> DisplayFormat
        {
            get
            {
                return this.dispfmt;
            }

            set
            {
                this.dispfmt = value;
            }
        }

        public Nullable<int> FriendlyDisplayFormat
        {
            get
            {
                return this.frnddfmt;
            }

            set
            {
                this.frnddfmt = value;
            }
        }

        public Nullable<bool> AllowMultipleValues
        {
            get
            {
                return this.allmval;
            }

            set
            {
                this.allmval = value;
            }
        }

        public Nullable<bool> IsRelationship
        {
            get
            {
                return this.isrelat;
            }

            set
            {
                this.isrelat = value;
            }
        }

        public string LookupField
        {
            get
            {
                return this.lkpfld;
            }

            set
            {
                this.lkpfld = value;
            }
        }

        public string LookupList
        {
            get
            {
                return this.lkplst;
            }

            set
            {
                this.lkplst = value;
            }
        }

        public string LookupWebId
        {
            get
            {
                return this.lkpwid;
            }

            set
            {
                this.lkpwid = value;
            }
        }

        public string PrimaryFieldId
        {
            get
            {
                return this.primfldid;
            }

            set
            {
                this.primfldid = value;
            }
        }

        public Nullable<int> RelationshipDeleteBehavior
        {
            get
            {
                return this.rltdltb;
            }

            set
            {
                this.rltdltb = value;
            }
        }

        public Nullable<bool> AllowDisplay
        {
            get
            {
                return this.albdisply;
            }

            set
            {
                this.albdisply = value;
            }
        }

        public Nullable<bool> Presence
        {
            get
            {
                return this.presce;
            }

            set
            {
                this.presce = value;
            }
        }

        public Nullable<int> SelectionGroup
        {
            get
            {
                return this.slcgrpid;
            }

            set
            {
                this.slcgrpid = value;
            }
        }

        public Nullable<int> SelectionMode
        {
            get
            {
                return this.slmode;
            }

            set
            {
                this.slmode = value;
            }
        }

        public Nullable<bool> EnableLookup
        {
            get
            {
                return this.enablelkp;
            }

            set
            {
                this.enablelkp = value;
            }
        }

        public Nullable<bool> FillInChoice
        {
            get
            {
                return this.fillinchce;
            }

            set
            {
                this.fillinchce = value;
            }
        }

        public Nullable<int> EditFormat
        {
            get
            {
                return this.edtfmt;
            }

            set
            {
                this.edtfmt = value;
            }
        }

        /// <summary>
        /// Read as double, so both integer and fractional JSON numbers fit. A null bound means no
        /// limit was sent, not a limit of zero.
        /// </summary>
        public Nullable<double> MaximumValue
        {
            get
            {
                return this.maxVal;
            }

            set
            {
                this.maxVal = value;
            }
        }

        public Nullable<double> MinimumValue
        {
            get
            {
                return this.minVal;
            }

            set
            {
                this.minVal = value;
            }
        }

        /// <summary>
        /// Left as object so any JSON shape, including null, is accepted without a dedicated type.
        /// </summary>
        public object Mappings
        {
            get
            {
                return this.mappgs;
            }

            set
            {
                this.mappgs = value;
            }
        }

        /// <summary>
        /// Null unless the response includes this member, so callers should check for null before
        /// reading the choice list.
        /// </summary>
        public Choices Choices
        {
            get
            {
                return this.ch;
            }

            set
            {
                this.ch = value;
            }
        }

    }

    /// <summary>
    /// Wraps only the deferred link object the server sends instead of inline values. The property
    /// must keep the __deferred name for the member to bind.
    /// </summary>
    public class FieldValuesAsHtml
    {
        Deferred5 dfd;

        public Deferred5 __deferred
        {
            get
            {
                return this.dfd;
            }

            set
            {
                this.dfd = value;
            }
        }
    }

    public class FieldValuesAsText
    {
        Deferred6 dfd;

        public Deferred6 __deferred
        {
            get
            {
                return this.dfd;
            }

            set
            {
                this.dfd = value;
            }
        }
    }

    public class FieldValuesForEdit
    {
        Deferred7 dfd;

        public Deferred7 __deferred
        {
            get
            {
                return this.dfd;
            }

            set
            {
                this.dfd = value;
            }
        }
    }

    /// <summary>
    /// Root of a column-list response. The serializer maps JSON member names to the public property
    /// names, so the single property must stay named d to match the wrapper object the server puts
    /// around its payload.
    /// </summary>
    public class FieldsObject
    {
        DFields ds;
        /// <summary>
        /// One serializer instance is built once per process and shared by every conversion, since
        /// building a DataContractJsonSerializer reflects over the whole type graph. That graph
        /// includes DFields and everything beneath it. Any type reachable from FieldsObject must
        /// stay serializable by it, or the type initializer fails and every later use of
        /// FieldsObject throws TypeInitializationException.
        /// </summary>
        static DataContractJsonSerializer s = new DataContractJsonSerializer(typeof(FieldsObject));
        
        public DFields d
        {
            get
            {
                return this.ds;
            }

            set
            {
                this.ds = value;
            }
        }

        /// <summary>
        /// Explicit rather than implicit, so a string is never turned into this type, and never
        /// made to throw, without a visible cast at the call site.
        /// </summary>
        public static explicit operator FieldsObject(string inJson)
        {
            // Explicit conversion from a raw JSON string, used as (FieldsObject)json. The text is
            // encoded as UTF-8 before parsing, so the input must be the decoded response body, not
            // bytes read in another encoding. A null string throws from Encoding.GetBytes, and
            // malformed or empty JSON throws a SerializationException from ReadObject. The cast
            // back to FieldsObject is sound only because the shared serializer was built for
            // exactly this type.
            return (FieldsObject)s.ReadObject(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }
    }

    public class File
    {
        Deferred8 dfd;

        public Deferred8 __deferred
        {
            get
            {
                return this.dfd;
            }

            set
            {
                this.dfd = value;
            }
        }
    }
}
