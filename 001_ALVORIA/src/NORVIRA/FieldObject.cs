using System;
using System.Runtime.Serialization.Json;
using System.Text;

namespace NORVIRA
{
    /// <summary>
    /// Holds one field's description as plain data: each public get/set property wraps one private
    /// backing field, and nothing here validates or computes anything. When
    /// DataContractJsonSerializer reads an instance as part of a larger graph, it matches each
    /// public property name against a JSON key with the same spelling. Renaming a property
    /// therefore changes which key fills it, and the old key is then silently skipped.
    /// </summary>
    public class FieldResult
    {
        /// <summary>
        /// Backing fields are private, so the serializer does not match them to JSON keys; only the
        /// public properties below take part. That is why a backing field may be named differently
        /// from its property without changing the input format.
        /// </summary>
        Metadata metadata;
        DescriptionResource descriptionResource;
        TitleResource titleResource;
        /// <summary>
        /// Non-nullable bool, int and string fields keep their type default (false, 0 or null) when
        /// the matching key is missing from the input. A false read from one of them cannot tell an
        /// absent key from an explicit false.
        /// </summary>
        bool autoIndexed;
        bool canBeDeleted;
        string defaultValue;
        string description;
        string direction;
        string entityPropertyName;
        bool enforceUniqueValues;
        bool filterable;
        bool fromBaseType;
        string group;
        bool hidden;
        string id;
        bool indexed;
        string internalName;
        string jsLink;
        bool readOnlyField;
        bool required;
        string schemaXml;
        string scope;
        bool isSealed;
        bool sortable;
        string staticName;
        string title;
        int fieldTypeKind;
        string typeAsString;
        string typeDisplayName;
        string typeShortDescription;
        /// <summary>
        /// Typed as object, so whatever value the input carries under this key is stored without a
        /// fixed shape. A caller must test the runtime type before using it, and it is null when
        /// the key is absent.
        /// </summary>
        object validationFormula;
        object validationMessage;
        /// <summary>
        /// From here on the value-type fields are nullable. An absent key leaves them null rather
        /// than false or 0, so a caller can tell "not supplied" from a real value. For example,
        /// input with no MaxLength key gives MaxLength.HasValue == false, while "MaxLength": 0
        /// gives HasValue == true and Value == 0.
        /// </summary>
        bool? allowHyperlink;
        bool? appendOnly;
        int? numberOfLines;
        bool? restrictedMode;
        bool? richText;
        bool? wikiLinking;
        int? maxLength;
        int? dateTimeCalendarType;
        int? displayFormat;
        int? friendlyDisplayFormat;
        bool? allowMultipleValues;
        bool? isRelationship;
        string lookupField;
        string lookupList;
        string lookupWebId;
        string primaryFieldId;
        int? relationshipDeleteBehavior;
        bool? allowDisplay;
        bool? presence;
        int? selectionGroup;
        int? selectionMode;
        bool? enableLookup;
        bool? fillInChoice;
        object mappings;
        Choices choices;
        int? editFormat;
        /// <summary>
        /// Nullable&lt;double&gt; is the same type as double?; only the spelling differs from the
        /// int? and bool? fields above.
        /// </summary>
        Nullable<double> maximumValue;
        Nullable<double> minimumValue;

        /// <summary>
        /// The two leading underscores are part of the JSON key that the serializer matches.
        /// Renaming this property to a conventional name would leave the metadata field unset after
        /// reading.
        /// </summary>
        public Metadata __metadata
        {
            get
            {
                return this.metadata;
            }

            set
            {
                this.metadata = value;
            }
        }

        /// <summary>
        /// A nested object that is filled only when the input holds an object under this key, and
        /// null otherwise. Check for null before reading its members; TitleResource below follows
        /// the same rule.
        /// </summary>
        public DescriptionResource DescriptionResource
        {
            get
            {
                return this.descriptionResource;
            }

            set
            {
                this.descriptionResource = value;
            }
        }

        public TitleResource TitleResource
        {
            get
            {
                return this.titleResource;
            }

            set
            {
                this.titleResource = value;
            }
        }

        public bool AutoIndexed
        {
            get
            {
                return this.autoIndexed;
            }

            set
            {
                this.autoIndexed = value;
            }
        }

        public bool CanBeDeleted
        {
            get
            {
                return this.canBeDeleted;
            }

            set
            {
                this.canBeDeleted = value;
            }
        }

        public string DefaultValue
        {
            get
            {
                return this.defaultValue;
            }

            set
            {
                this.defaultValue = value;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
            }
        }

        public string Direction
        {
            get
            {
                return this.direction;
            }

            set
            {
                this.direction = value;
            }
        }

        public bool EnforceUniqueValues
        {
            get
            {
                return this.enforceUniqueValues;
            }

            set
            {
                this.enforceUniqueValues = value;
            }
        }

        public string EntityPropertyName
        {
            get
            {
                return this.entityPropertyName;
            }

            set
            {
                this.entityPropertyName = value;
            }
        }

        public bool Filterable
        {
            get
            {
                return this.filterable;
            }

            set
            {
                this.filterable = value;
            }
        }

        public bool FromBaseType
        {
            get
            {
                return this.fromBaseType;
            }

            set
            {
                this.fromBaseType = value;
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
                return this.hidden;
            }

            set
            {
                this.hidden = value;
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
                return this.indexed;
            }

            set
            {
                this.indexed = value;
            }
        }

        public string InternalName
        {
            get
            {
                return this.internalName;
            }

            set
            {
                this.internalName = value;
            }
        }

        /// <summary>
        /// The serializer compares key names by exact spelling, so input must use "JSLink" as
        /// written here. The camel-case spelling of the backing field plays no part.
        /// </summary>
        public string JSLink
        {
            get
            {
                return this.jsLink;
            }

            set
            {
                this.jsLink = value;
            }
        }

        public bool ReadOnlyField
        {
            get
            {
                return this.readOnlyField;
            }

            set
            {
                this.readOnlyField = value;
            }
        }

        public bool Required
        {
            get
            {
                return this.required;
            }

            set
            {
                this.required = value;
            }
        }

        public string SchemaXml
        {
            get
            {
                return this.schemaXml;
            }

            set
            {
                this.schemaXml = value;
            }
        }

        public string Scope
        {
            get
            {
                return this.scope;
            }

            set
            {
                this.scope = value;
            }
        }

        /// <summary>
        /// The backing field is called isSealed because sealed is a reserved word in C#. The
        /// property, and so the JSON key, is Sealed.
        /// </summary>
        public bool Sealed
        {
            get
            {
                return this.isSealed;
            }

            set
            {
                this.isSealed = value;
            }
        }

        public bool Sortable
        {
            get
            {
                return this.sortable;
            }

            set
            {
                this.sortable = value;
            }
        }

        public string StaticName
        {
            get
            {
                return this.staticName;
            }

            set
            {
                this.staticName = value;
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
            }
        }

        /// <summary>
        /// Kept as a raw int with no enumeration or range check, so any integer in the input is
        /// accepted unchanged. Code that switches on it must handle values it does not expect.
        /// </summary>
        public int FieldTypeKind
        {
            get
            {
                return this.fieldTypeKind;
            }

            set
            {
                this.fieldTypeKind = value;
            }
        }

        public string TypeAsString
        {
            get
            {
                return this.typeAsString;
            }

            set
            {
                this.typeAsString = value;
            }
        }

        public string TypeDisplayName
        {
            get
            {
                return this.typeDisplayName;
            }

            set
            {
                this.typeDisplayName = value;
            }
        }

        public string TypeShortDescription
        {
            get
            {
                return this.typeShortDescription;
            }

            set
            {
                this.typeShortDescription = value;
            }
        }

        /// <summary>
        /// ValidationFormula and ValidationMessage are object rather than string, so a JSON null or
        /// a non-string value can be held without failing the read. Cast with a type test.
        /// </summary>
        public object ValidationFormula
        {
            get
            {
                return this.validationFormula;
            }

            set
            {
                this.validationFormula = value;
            }
        }

        public object ValidationMessage
        {
            get
            {
                return this.validationMessage;
            }

            set
            {
                this.validationMessage = value;
            }
        }

        /// <summary>
        /// AllowHyperlink and the nullable flags after it are independent of one another. Nothing
        /// here requires that a related flag be present when one is set.
        /// </summary>
        public Nullable<bool> AllowHyperlink
        {
            get
            {
                return this.allowHyperlink;
            }

            set
            {
                this.allowHyperlink = value;
            }
        }

        public Nullable<bool> AppendOnly
        {
            get
            {
                return this.appendOnly;
            }

            set
            {
                this.appendOnly = value;
            }
        }

        public Nullable<int> NumberOfLines
        {
            get
            {
                return this.numberOfLines;
            }

            set
            {
                this.numberOfLines = value;
            }
        }

        public Nullable<bool> RestrictedMode
        {
            get
            {
                return this.restrictedMode;
            }

            set
            {
                this.restrictedMode = value;
            }
        }

        public Nullable<bool> RichText
        {
            get
            {
                return this.richText;
            }

            set
            {
                this.richText = value;
            }
        }

        public Nullable<bool> WikiLinking
        {
            get
            {
                return this.wikiLinking;
            }

            set
            {
                this.wikiLinking = value;
            }
        }

        /// <summary>
        /// No check ties MaxLength to DefaultValue or to any other property. A stored default
        /// longer than MaxLength is accepted as is.
        /// </summary>
        public Nullable<int> MaxLength
        {
            get
            {
                return this.maxLength;
            }

            set
            {
                this.maxLength = value;
            }
        }

        public Nullable<int> DateTimeCalendarType
        {
            get
            {
                return this.dateTimeCalendarType;
            }

            set
            {
                this.dateTimeCalendarType = value;
            }
        }

        public Nullable<int> DisplayFormat
        {
            get
            {
                return this.displayFormat;
            }

            set
            {
                this.displayFormat = value;
            }
        }

        public Nullable<int> FriendlyDisplayFormat
        {
            get
            {
                return this.friendlyDisplayFormat;
            }

            set
            {
                this.friendlyDisplayFormat = value;
            }
        }

        public Nullable<bool> AllowMultipleValues
        {
            get
            {
                return this.allowMultipleValues;
            }

            set
            {
                this.allowMultipleValues = value;
            }
        }

        public Nullable<bool> IsRelationship
        {
            get
            {
                return this.isRelationship;
            }

            set
            {
                this.isRelationship = value;
            }
        }

        /// <summary>
        /// The lookup strings are kept exactly as received, and no parsing into Guid or another
        /// type happens here. Any format check on LookupList, LookupWebId or PrimaryFieldId falls
        /// to the code that reads them.
        /// </summary>
        public string LookupField
        {
            get
            {
                return this.lookupField;
            }

            set
            {
                this.lookupField = value;
            }
        }

        public string LookupList
        {
            get
            {
                return this.lookupList;
            }

            set
            {
                this.lookupList = value;
            }
        }

        public string LookupWebId
        {
            get
            {
                return this.lookupWebId;
            }

            set
            {
                this.lookupWebId = value;
            }
        }

        public string PrimaryFieldId
        {
            get
            {
                return this.primaryFieldId;
            }

            set
            {
                this.primaryFieldId = value;
            }
        }

        /// <summary>
        /// Stored as a plain nullable int, so null means the key was absent. Any integer that is
        /// present is taken without validation.
        /// </summary>
        public Nullable<int> RelationshipDeleteBehavior
        {
            get
            {
                return this.relationshipDeleteBehavior;
            }

            set
            {
                this.relationshipDeleteBehavior = value;
            }
        }

        public Nullable<bool> AllowDisplay
        {
            get
            {
                return this.allowDisplay;
            }

            set
            {
                this.allowDisplay = value;
            }
        }

        public Nullable<bool> Presence
        {
            get
            {
                return this.presence;
            }

            set
            {
                this.presence = value;
            }
        }

        public Nullable<int> SelectionGroup
        {
            get
            {
                return this.selectionGroup;
            }

            set
            {
                this.selectionGroup = value;
            }
        }

        public Nullable<int> SelectionMode
        {
            get
            {
                return this.selectionMode;
            }

            set
            {
                this.selectionMode = value;
            }
        }

        public Nullable<bool> EnableLookup
        {
            get
            {
                return this.enableLookup;
            }

            set
            {
                this.enableLookup = value;
            }
        }

        public Nullable<bool> FillInChoice
        {
            get
            {
                return this.fillInChoice;
            }

            set
            {
                this.fillInChoice = value;
            }
        }

        public Nullable<int> EditFormat
        {
            get
            {
                return this.editFormat;
            }

            set
            {
                this.editFormat = value;
            }
        }

        /// <summary>
        /// MaximumValue and MinimumValue are separate double? values. Either may be null on its
        /// own, and nothing checks that the minimum is not above the maximum.
        /// </summary>
        public Nullable<double> MaximumValue
        {
            get
            {
                return this.maximumValue;
            }

            set
            {
                this.maximumValue = value;
            }
        }

        public Nullable<double> MinimumValue
        {
            get
            {
                return this.minimumValue;
            }

            set
            {
                this.minimumValue = value;
            }
        }

        /// <summary>
        /// Typed as object like the validation properties, so the shape of whatever arrives under
        /// this key is decided only at run time.
        /// </summary>
        public object Mappings
        {
            get
            {
                return this.mappings;
            }

            set
            {
                this.mappings = value;
            }
        }

        /// <summary>
        /// Null when the input has no object under this key. Check before use even on fields whose
        /// other properties suggest a choice type.
        /// </summary>
        public Choices Choices
        {
            get
            {
                return this.choices;
            }

            set
            {
                this.choices = value;
            }
        }

    }

    /// <summary>
    /// Wrapper whose only member is read from the key __deferred. The three classes after it have
    /// the same shape but each uses a different Deferred type, so their instances cannot be
    /// assigned to one another.
    /// </summary>
    public class FieldValuesAsHtml
    {
        Deferred5 deferred;

        public Deferred5 __deferred
        {
            get
            {
                return this.deferred;
            }

            set
            {
                this.deferred = value;
            }
        }
    }

    /// <summary>
    /// Same pattern as FieldValuesAsHtml, but typed with Deferred6. The property keeps the
    /// __deferred spelling so the key still matches.
    /// </summary>
    public class FieldValuesAsText
    {
        Deferred6 deferred;

        public Deferred6 __deferred
        {
            get
            {
                return this.deferred;
            }

            set
            {
                this.deferred = value;
            }
        }
    }

    /// <summary>
    /// Same pattern again with Deferred7. The name differs only so the enclosing type can hold the
    /// three wrappers under separate keys.
    /// </summary>
    public class FieldValuesForEdit
    {
        Deferred7 deferred;

        public Deferred7 __deferred
        {
            get
            {
                return this.deferred;
            }

            set
            {
                this.deferred = value;
            }
        }
    }

    /// <summary>
    /// Entry point that turns a JSON string into objects through an explicit cast. The payload is
    /// expected to be an object whose content sits under the single key d.
    /// </summary>
    public class FieldsObject
    {
        DFields data;
        /// <summary>
        /// Built once, when the class is first used, and reused by every cast afterwards. The cost
        /// of building the serialization contract for the type is therefore paid only once.
        /// </summary>
        static DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FieldsObject));
        
        /// <summary>
        /// The one-letter name is needed because it is the top-level JSON key that is read. If the
        /// payload lacks that key, data stays null and reading d returns null.
        /// </summary>
        public DFields d
        {
            get
            {
                return this.data;
            }

            set
            {
                this.data = value;
            }
        }

        /// <summary>
        /// Declared explicit, so the conversion never happens silently on assignment; callers must
        /// write the cast. For example, `var f = (FieldsObject)json;` parses json, and f.d then
        /// holds the content found under "d".
        /// </summary>
        public static explicit operator FieldsObject(string inJson)
        {
            // Encodes the string as UTF-8, wraps the bytes in a MemoryStream and hands that stream
            // to the shared serializer. The result is then cast back to FieldsObject. A null
            // string makes Encoding.GetBytes throw ArgumentNullException, and malformed JSON makes
            // ReadObject throw. Neither is caught here, so both reach the caller.
            return (FieldsObject)serializer.ReadObject(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }
    }

    /// <summary>
    /// Inside NORVIRA this name hides System.IO.File. Code that imports both namespaces must
    /// qualify whichever one it means, or the compiler reports an ambiguous reference.
    /// </summary>
    public class File
    {
        /// <summary>
        /// Read from the key __deferred, like the three wrapper classes above. It is null when that
        /// key is missing from the input.
        /// </summary>
        Deferred8 deferred;

        public Deferred8 __deferred
        {
            get
            {
                return this.deferred;
            }

            set
            {
                this.deferred = value;
            }
        }
    }
}
