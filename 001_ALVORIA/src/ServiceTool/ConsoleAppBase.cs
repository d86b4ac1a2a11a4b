/*
 * Runs a console program through the one class that derives from this one. Main creates that class
 * by reflection, groups the raw arguments under parameter key names, copies them into the
 * subclass's parameter objects, validates each one and then calls Execute. Any exception during
 * parsing, validation or Execute is caught and printed as one error line followed by the help
 * text. HelpText is built on first use from Parameters and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ServiceTool
{
    /// <summary>
    /// Provides the facilites to build a command line application
    /// </summary>
    public abstract class ConsoleAppBase
    {
        /// <summary>
        /// Finds the single class deriving from this class and creates an instance of it.
        /// </summary>
        private static ConsoleAppBase CreateApplication()
        {
            // Only types in the same assembly as ConsoleAppBase are searched. Finding no subclass
            // or more than one ends at the throw below.
            IEnumerable<Type> appTypes = from x in typeof(ConsoleAppBase).Assembly.GetTypes() where x.IsSubclassOf(typeof(ConsoleAppBase)) == true select x;
            if (appTypes.Count() != 1)
            {
                throw new TypeLoadException("Exactly one command line application class must derive from ConsoleAppBase.");
            }

            return Activator.CreateInstance(appTypes.First()) as ConsoleAppBase;
        }

        /// <summary>
        /// This is the public entry point for the command line application.
        /// </summary>

        public static void Main(string[] args)
        {
            ConsoleAppBase execObj = CreateApplication();

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string key = null;
            bool hasErrors = true;
            string commandLineErrors = string.Empty;

            try
            {
                foreach (string argument in args)
                {
                    // An argument belongs to a parameter when it starts with that KeyName, so a
                    // value can be attached directly: with key "-p", the argument "-pfoo" gives
                    // key "-p" and value "foo". If one key is a prefix of another, such as "-p"
                    // and "-port", then "-port" matches both and is rejected.
                    IEnumerable<CommandLineParameter> potKeys = from param in execObj.Parameters where argument.StartsWith(param.KeyName) == true select param;
                    if (potKeys.Count() > 1)
                    {
                        throw new ArgumentException("Parameter may be interpreted as more than one parameter, cannot determine which one you intend: " + argument);
                    }

                    if (potKeys.Count() == 1)
                    {
                        key = potKeys.First().KeyName;
                        if (parameters.ContainsKey(key) == true)
                        {
                            throw new ArgumentException("Parameter has been defined twice on the command line: " + key);
                        }

                        parameters.Add(key, null);

                        // For arguments longer than two characters, the text after the key becomes
                        // the start of the value. The entry is null at this point, so += yields
                        // just that suffix.
                        if (argument.Length > 2)
                        {
                            parameters[key] = parameters[key] += argument.Substring(potKeys.First().KeyName.Length);
                        }
                    }
                    else
                    {
                        // An argument that matches no key is appended, space-separated, to the
                        // value of the most recent key: "-n", "John", "Smith" gives "John Smith".
                        // TrimStart drops the leading space added when the value was still null.
                        // If the first argument matches no key, key is still null and this lookup
                        // throws, which leads to the error output.
                        parameters[key] = (parameters[key] + " " + argument).TrimStart(new char[] { ' ' });
                    }
                }

                foreach (CommandLineParameter param in execObj.Parameters)
                {
                    if (param.Mandatory == true && parameters.ContainsKey(param.KeyName) == false)
                    {
                        throw new ArgumentException("Required parmeter is manditory but is missing: " + param.KeyName);
                    }

                    if (parameters.ContainsKey(param.KeyName) == true)
                    {
                        // FlagSet records presence for both flags and value parameters. RawValue
                        // stays null for a key given with no value.
                        param.FlagSet = true;
                        param.RawValue = parameters[param.KeyName];
                    }
                    else
                    {
                        if (param.IsFlag == true)
                        {
                            // An absent flag keeps FlagSet false and is not validated.
                            continue;
                        }

                        // An absent optional value parameter gets DefaultValue as its RawValue, so
                        // validation and ParsedValue see the default.
                        param.RawValue = param.DefaultValue;
                    }

                    Tuple<bool, string> validate = param.IsValueValid;
                    if (validate.Item1 == false)
                    {
                        throw new ArgumentException(validate.Item2);
                    }
                }

                execObj.Execute();
                hasErrors = false;
            }
            catch (Exception ex)
            {
                hasErrors = true;
                // commandLineErrors is assigned only here, so the message of the exception that
                // was caught is what gets printed.
                if (string.IsNullOrWhiteSpace(commandLineErrors) == true)
                {
                    commandLineErrors = "Error: " + ex.Message;
                }
            }

            if (hasErrors == true)
            {
                Console.WriteLine(commandLineErrors);
                Console.WriteLine(execObj.HelpText);
            }
        }

        /// <summary>
        /// This is the method that will execute.
        /// </summary>

        public abstract void Execute();

        /// <summary>
        /// A readonly collection of parameters.
        /// </summary>
        protected abstract List<CommandLineParameter> Parameters { get; }

        /// <summary>
        /// Provides a help output based on the supplied parameters
        /// </summary>
        public string HelpText
        {
            get
            {
                // The text is built once from Parameters and cached. Changes made to the
                // parameters later do not appear in it.
                if (stgBuilder == null)
                {
                    stgBuilder = new StringBuilder();
                    stgBuilder.AppendLine("Command line help for "+ApplicationName);
                    // Uses the name of the assembly that contains this code.
                    stgBuilder.Append(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + " ");

                    foreach (CommandLineParameter param in Parameters)
                    {
                        stgBuilder.Append(param.ToUsage());
                    }
                    stgBuilder.AppendLine();

                    foreach (CommandLineParameter param in Parameters)
                    {
                        stgBuilder.AppendLine(param.ToDescription());
                    }
                }

                return stgBuilder.ToString();
            }
        }
        private StringBuilder stgBuilder;

        /// <summary>
        /// The name of the application, used in the header of the help window.
        /// This will be set automatically by a derriving class.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return applicationName;
            }

            set
            {
                applicationName = value;
            }
        }
        private string applicationName;

        /// <summary>
        /// This allows you to index in to the command line structure and retrieve a 
        /// command that was supplied or returns null.
        /// </summary>
        public CommandLineParameter this[string inIndex]
        {
            get
            {
                // Matches KeyName exactly and case-sensitively. Returns null when no parameter has
                // that key.
                return Parameters.Where((p) => p.KeyName == inIndex).FirstOrDefault();
            }
        }
    }
}
