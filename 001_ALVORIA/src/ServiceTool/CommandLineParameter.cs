using System;
using System.Collections.Generic;
using System.Linq;

namespace ServiceTool
{
    /// <summary>
    /// Provides a parameter for CommandLine applications
    /// </summary>
    public class CommandLineParameter
    {
        /// <summary>
        /// Constructor that initializes the parameter with a name, this name will be used to pass the parameter.
        /// Default behavour will be that this a string type parameter.
        /// </summary>

        public CommandLineParameter(string inName)
        {
            KeyName = inName;
        }

        /// <summary>
        /// The key name of the parameter, this is what the user will type.
        /// </summary>
        public string KeyName
        {
            get
            {
                return keyName;
            }

            set
            {
                keyName = value;
            }
        }
        private string keyName;

        /// <summary>
        /// Marks the parameter as manditory or not
        /// </summary>
        public bool Mandatory
        {
            get
            {
                return mandatory;
            }

            set
            {
                mandatory = value;
            }
        }
        /// <summary>
        /// Every parameter starts out required; callers must set Mandatory to false to make it
        /// optional.
        /// </summary>
        private bool mandatory = true;

        /// <summary>
        /// The unparsed value passed on the command line
        /// </summary>
        public string RawValue
        {
            get
            {
                return rawValue;
            }

            set
            {
                rawValue = value;
            }
        }
        private string rawValue;

        /// <summary>
        /// Indicates if this parameter is a flag type parameter
        /// </summary>
        public bool IsFlag
        {
            get
            {
                return isFlag;
            }

            set
            {
                isFlag = value;
            }
        }
        private bool isFlag;

        /// <summary>
        /// A list of all values that are valid for this parameter only if IsValueValid is not set.
        /// </summary>
        public List<string> SupportedValues
        {
            get
            {
                return supportedValues;
            }

            set
            {
                supportedValues = value;
            }
        }
        /// <summary>
        /// An empty list means any value is accepted, and ToUsage then shows "&lt;String&gt;"
        /// instead of a list.
        /// </summary>
        private List<string> supportedValues = new List<string>();

        /// <summary>
        /// Indicates if the values are case sensitive
        /// </summary>
        public bool SupportedValuesCaseSensitive
        {
            get
            {
                return supportedValuesCaseSensitive;
            }

            set
            {
                supportedValuesCaseSensitive = value;
            }
        }
        /// <summary>
        /// False by default, so supported values are matched with OrdinalIgnoreCase unless this is
        /// switched on.
        /// </summary>
        private bool supportedValuesCaseSensitive;

        /// <summary>
        /// A desciption for the parameter
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
            }
        }
        private string description = string.Empty;

        /// <summary>
        /// A function that can verify that a value is valid.
        /// </summary>
        public Func<string, Tuple<bool,string>> VerifyValue
        {
            get
            {
                return verifyValue;
            }

            set
            {
                verifyValue = value;
            }
        }
        private Func<string, Tuple<bool, string>> verifyValue;

        /// <summary>
        /// The default value of the parameter.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return defaultValue;
            }

            set
            {
                defaultValue = value;
            }
        }
        private string defaultValue;

        /// <summary>
        /// Indicates if the flag was set, used to determine the state of flag parameters.
        /// </summary>
        public bool FlagSet
        {
            get
            {
                return flagSet;
            }

            set
            {
                flagSet = value;
            }
        }
        private bool flagSet;

        /// <summary>
        /// This function will parse the parameter returning it as the expected type.
        /// </summary>

        public object ValueAs(Type inType)
        {
            // Converts RawValue, not Value. Main copies DefaultValue into RawValue for an absent
            // non-flag parameter, so the default still reaches this conversion. Convert.ChangeType
            // throws when the text does not fit inInType.
            return Convert.ChangeType(RawValue, inType);
        }

        /// <summary>
        /// Returns the parameter as it would be written on the command line.
        /// </summary>
        public string ToUsage()
        {
            string toRet = string.Empty;

            if (Mandatory == false)
            {
                // Optional parameters are wrapped in square brackets, and the closing bracket is
                // added once the value part is known.
                toRet = "[" + KeyName;
            }
            else
            {
                toRet = KeyName;
            }

            // Flags carry no value, so only the key is written, bracketed when optional.
            if (IsFlag == true)
            {
                if (Mandatory == false)
                {
                    toRet = toRet + "]";
                }
                return toRet;
            }
            else
            {
                string SupValues = string.Empty;
                if (SupportedValues.Count > 0)
                {
                    SupValues = "[";
                    foreach(string Val in SupportedValues)
                    {
                        SupValues = SupValues + Val + "|";
                    }
                    // Trims the last separator, e.g. values "a" and "b" build "[a|b|" and become
                    // "[a|b]", so mandatory key "-m" renders as "-m[a|b] ".
                    SupValues = SupValues.TrimEnd(new char[] { '|' }) + "]";
                }
                else
                {
                    SupValues = "<String>";
                }

                toRet = toRet + SupValues;
            }

            if (Mandatory == false)
            {
                toRet = toRet + "]";
            }

            toRet = toRet + " ";

            return toRet;
        }

        /// <summary>
        /// Outputs the descriptive text from this parameter.
        /// </summary>
        public string ToDescription()
        {
            string defaultValue = string.Empty;
            // The default is mentioned only when there is one; an empty DefaultValue adds nothing.
            if (string.IsNullOrEmpty(DefaultValue) ==false)
            {
                defaultValue = defaultValue + " Defaults to "+DefaultValue+ " ";
            }
            return KeyName + " " + (Mandatory == true ? "(Manditory)" : "(Optional)") + defaultValue + Description;
        }

        /// <summary>
        /// Determines if the value supplied is valid by checking to see that it is supplied when
        /// nessesary, checking the supported value list and finally checking the custom verify value
        /// </summary>
        public Tuple<bool, string> IsValueValid
        {            
            get
            {
                // Checks run in order (missing value, supported list, custom verifier) and the
                // first failure is returned. Flags are exempt from the missing-value check because
                // they may be passed bare.
                if (Mandatory == true && IsFlag == false && string.IsNullOrEmpty(RawValue) == true)
                {
                    return new Tuple<bool, string>(false, KeyName + " has no value, it is a manditory flag");
                }
                else if (string.IsNullOrEmpty(RawValue) == false && SupportedValues?.Count > 0 && SupportedValues.Where((vk) => vk.Equals(RawValue, (SupportedValuesCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))).Count() < 1)
                {
                    // Reached only for a non-empty RawValue that matches no entry under the chosen
                    // comparison.
                    return new Tuple<bool, string>(false, "Invalid value "+ KeyName +" Must be a value from the supported values.");
                }
                else if (VerifyValue != null)
                {
                    // The verifier runs only after the earlier checks pass. For an optional
                    // parameter with no value and no default it receives a null or empty RawValue,
                    // and its result replaces the default success.
                    return VerifyValue(RawValue);
                }
                    
                        // No rule failed, or none applied.
                        return new Tuple<bool, string>(true, string.Empty);
            }            
        }

        /// <summary>
        /// If no value is supplied by the user, then the default value is used.
        /// </summary>
        public string Value
        {
            get
            {
                // An empty string counts as not supplied, so "" also falls back to DefaultValue.
                if (string.IsNullOrEmpty(RawValue) == true)
                {
                    return DefaultValue;
                }

                return RawValue;
            }
        }
    }

    /// <summary>
    /// Provides a typed paramater
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CommandLineParameter<T> : CommandLineParameter
    {
        public CommandLineParameter(string inName) : base(inName)
        {
        }

        /// <summary>
        /// When using the typed version of a command line parameter it will
        /// use automatically use the type passed.
        /// </summary>
        public T ParsedValue
        {
            get
            {
                // Converted again on every read; conversion errors from Convert.ChangeType reach
                // the caller.
                return (T)Convert.ChangeType(RawValue, typeof(T));
            }
        }
    }
}
