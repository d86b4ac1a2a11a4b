/*
 * Describes a typed capability value: a value type name and a default value, both held as plain
 * strings.
 */
namespace PrintIx.JSON
{
    using System.Runtime.Serialization;

    [DataContract]
    public class TypedValueCap
    {
        private string valueType;
        /// <summary>
        /// Named defaultValue because default is a C# keyword; the JSON key is still "default".
        /// </summary>
        private string defaultValue;

        [DataMember(Name = "value_type")]
        public string ValueType
        {
            get
            {
                return this.valueType;
            }

            set
            {
                this.valueType = value;
            }
        }

        /// <summary>
        /// Stays a string whatever value_type says, so callers convert it themselves.
        /// </summary>
        [DataMember(Name = "default")]
        public string Default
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
    }
}
