/*
 * Models a printer that is read from JSON (display name, unique name and id) and carries a list of
 * PrinterCapability objects describing its selectable settings. AttachCapabilites<T> builds one
 * capability either from the names of an enum T or from the items of a supplied container, turning
 * each into a CapabilityItem and marking a default by a case-insensitive match with a preset, else
 * the first item. GetCapabilityByName later finds a capability in the list by exact name. When the
 * Debugger is active, each step is traced, and any failure while building is logged and turned
 * into a null result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Management;
using System.Reflection;
using Newtonsoft.Json;


using ALVORIA.CrmDataProvider.PerfectCoding;


namespace ALVORIA.CrmDataProvider.Printing
{

    /// <summary>
    /// Implements IPTMPrinter; the JSON attributes below map the "defaultDisplayName", "name" and
    /// "id" keys onto the backing fields.
    /// </summary>
    public class ALVORIAPrinter : IPTMPrinter
    {
        /// <summary>
        /// Stays null until Capabilities is assigned; GetCapabilityByName checks for that case.
        /// </summary>
        private List<PrinterCapability> _capabilities;

        public virtual List<PrinterCapability> Capabilities
        {
            get
            {
                return _capabilities;
            }

            set
            {
                _capabilities = value;
            }
        }


        /// <summary>
        /// Prompt displayed for this item in a list
        /// </summary>
        private string _displayName;
        [JsonProperty("defaultDisplayName")]
        public string DisplayName {
            get {
                return _displayName;
            }
            set {
                _displayName = value;
            }
        }



        private string _uniqueName;
        [JsonProperty("name")]
        public string UniqueName
        {
            get {
                return _uniqueName;
            }

            set {
                _uniqueName = value;
            }
        }


        /// <summary>
        /// When DisplayName is non-empty, the result is its DecodeFromUtf8AsUnicode form followed
        /// by the unique name, e.g. UniqueName "HP1" gives "&lt;decoded display&gt; ( inventory
        /// name = HP1 )"; an empty or null DisplayName yields UniqueName alone.
        /// </summary>
        public virtual string Name { get { if (!string.IsNullOrEmpty(DisplayName)) return DisplayName.DecodeFromUtf8AsUnicode() + @" ( inventory name = " + UniqueName + @" )"; else return UniqueName; } }


        private string _id;
        [JsonProperty("id")]
        public string Id
        {
            get
            {
                return _id;
            }


            set
            {
                _id = value;
            }
        }



        /// <summary>
        /// returns the PrinterCapality instance thats name matches inName
        /// </summary>
        public PrinterCapability GetCapabilityByName(string inName)
        {
            // A null list returns null rather than throwing; the comparison is case-sensitive and
            // the first match wins when names repeat.
            if (Capabilities != null)
                foreach (PrinterCapability cap in Capabilities)
                {
                    {
                        if (cap.Name == inName)
                        {
                            return cap;

                        }
                    }
                }
            return null;
        }

        [MethodName("AttachCapabilites<T>")]
        protected static PrinterCapability AttachCapabilites<T>
                (
                string inUniqueName,
                string inType,
                object inContainer = null,
                string inDefaultPreset = null,
                string inDisplayProperty = null,
                string inTargetPropertyName = ""
                )
        {


            // dbg is null unless debugging is active, which is why every later use checks
            // DebuggingIsActive and dbg.
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger dbg = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive ? ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(MethodInfo.GetCurrentMethod().GetFullName()) : null;

                try {
                        // A null preset is replaced so the ToLower calls below never run on null.
                        inDefaultPreset = inDefaultPreset == null ? "Unknown" : inDefaultPreset;

                        // The capability is named and displayed by inUniqueName; every capability
                        // built here is single-select.
                        PrinterCapability result = new PrinterCapability()
                        {
                            DataType = inType,
                            ReflectedType = typeof(T),
                            DisplayProperty = inDisplayProperty,
                            TargetPropertyName = inTargetPropertyName,
                            DisplayName = inUniqueName,
                            Name = inUniqueName,
                            SelectionType = "SingleSelect"
                        };

                        if (Debugger.DebuggingIsActive)
                            dbg?.Information("typeof(T) = " + typeof(T).FullName);

                        // The enum check comes first, so for an enum T the container and display
                        // property are ignored.
                        if (typeof(T).IsEnum)
                            {
                                if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Create values from enum");
                                string[] names = Enum.GetNames(typeof(T));

                                // The list is cleared so the enum names are the only values,
                                // however the new instance started out.
                                result.capabilitValues.Clear();

                                foreach (string name in names)
                                {
                                    if (Debugger.DebuggingIsActive)
                                        dbg?.Information("Do as enum name = " + name);

                                    // Matching ignores case, so preset "letter" marks the enum
                                    // name "Letter" as default.
                                    bool isDefault = name.ToString().ToLower() == inDefaultPreset.ToLower() ? true : false;

                                    if (Debugger.DebuggingIsActive)
                                        dbg?.Information("Add capabilitValue");

                                    CapabilityItem item = new CapabilityItem(name, name, isDefault);

                                    if (Debugger.DebuggingIsActive)
                                        dbg?.Information("add CapabilityItem to result.CapabilitValues");

                                    result.capabilitValues.Add(item);
                                }
                            }
                        else if (typeof(IEnumerable).IsAssignableFrom(typeof(T)))
                        {

                            // T only selects this branch; the values come from inContainer, which
                            // is cast to IEnumerable, so a non-enumerable container throws into
                            // the outer catch and the method returns null. A T that is neither an
                            // enum nor enumerable leaves the value list as it was built.
                            if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Create values from container");

                            if (inContainer != null)
                            {

                                if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Create values from container");

                                foreach (object go in (IEnumerable)inContainer)
                                {
                                    // Each item has its own try with an empty catch, so an item
                                    // that throws (a null item, or a display property returning
                                    // null) is skipped and the rest are still added.
                                    try
                                    {
                                        if (Debugger.DebuggingIsActive)
                                            dbg?.Information("Do as container object = " + go.ToString());


                                        string valDisplay = go.ToString(); //default

                                        if (!string.IsNullOrEmpty(inDisplayProperty))
                                        {
                                            if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("Has display property");

                                            // Only public instance properties are found; if the
                                            // named property is missing, the ToString text stays
                                            // as the display.
                                            PropertyInfo displayPropInfo = go.GetType().GetProperty(inDisplayProperty, BindingFlags.Public | BindingFlags.Instance);
                                            if (displayPropInfo != null)
                                            {
                                                valDisplay = displayPropInfo.GetValue(go, null).ToString();

                                                if (Debugger.DebuggingIsActive)
                                                    dbg?.Information("Set new valDisplay = " + valDisplay);
                                            }

                                        }

                                        if (Debugger.DebuggingIsActive)
                                            dbg?.Information("Add capabilitValue");

                                        string valueName = go.ToString();
                                        // These three capability names are matched
                                        // case-insensitively and get composite value names built
                                        // from the item's fields, so distinct entries that share a
                                        // Kind keep distinct names.
                                        if (inUniqueName.ToLower() == "resolution"

                                            || inUniqueName.ToLower() == "paperinputbin"

                                            || inUniqueName.ToLower() == "papersize")
                                        {

                                            if (inUniqueName.ToLower() == "resolution")
                                            {
                                                // For example, Kind Custom with X 600 and Y 600
                                                // gives "Custom_600_600".
                                                if (go is PrinterResolution res)
                                                    valueName = res.Kind.ToString() + @"_" + res.X + @"_" + res.Y;
                                            }
                                            if (inUniqueName.ToLower() == "paperinputbin")
                                            {
                                                // Gives Kind_RawKind_SourceName; the else-if below
                                                // is not reached for "paperinputbin".
                                                if (go is PaperSource res)
                                                    valueName = res.Kind.ToString() + @"_" + res.RawKind + @"_" + res.SourceName;
                                            }
                                            else if (inUniqueName.ToLower() == "papersize")
                                            {

                                                // For example, Kind Letter, RawKind 1, Height 1100,
                                                // Width 850 and PaperName "Letter" give
                                                // "Letter_1_1100_850_Letter".
                                                if (go is PaperSize res)
                                                    valueName = res.Kind.ToString() + @"_" + res.RawKind + @"_" + res.Height + @"_" + res.Width + @"_" + res.PaperName;

                                            }
                                        }
                                        else
                                        {

                                            // Any other item uses its public Name property when it
                                            // has one, otherwise its ToString text.
                                            PropertyInfo valueNamePropInfo = go.GetType().GetProperty("Name", BindingFlags.Public | BindingFlags.Instance);
                                            if (valueNamePropInfo != null)
                                            {
                                                valueName = valueNamePropInfo.GetValue(go, null).ToString();
                                            }

                                        }

                                        // The default flag comes from a case-insensitive match
                                        // with the preset; several items can match if their value
                                        // names differ only by case.
                                        CapabilityItem citem = new CapabilityItem(valueName, valDisplay, valueName.ToLower() == inDefaultPreset.ToLower() ? true : false);

                                        if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("add capability nodes");
                                        // Tag keeps the source object so a caller can recover the
                                        // actual PrinterResolution, PaperSource or PaperSize
                                        // behind a selected item.
                                        citem.Tag = go;
                                        result.capabilitValues.Add(citem);

                                    }
                                    catch { }
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("No container provided");

                            }

                        }

                        // When no item matched the preset, the first value becomes the default, so
                        // a non-empty capability has a default item.
                        if (result.DefaultItem == null && result.capabilitValues.Count > 0)
                            result.capabilitValues[0].SetDefaultFlag(true);

                        return result;

                }
                catch (Exception er) {
                    // Logs the exception and then walks the InnerException chain so each nested
                    // cause is recorded too.
                    if (Debugger.DebuggingIsActive && dbg != null)
                    {
                        dbg.Error(er);
                        Exception err = er.InnerException;
                        while (err != null)
                        { dbg.InnerError(err); err = err.InnerException; }
                        dbg.LastException = er;
                    }
                    if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("After exception ..");
                }
                finally
                {
                        // Runs on every exit, including the successful return, so each
                        // StartMemberDebugging is paired with a stop.
                        if (Debugger.DebuggingIsActive && dbg != null) dbg.StopMemberDebugging();
                }
                // Reached only after an exception was caught; callers must expect null here.
                return null;
        }


    }



    /// <summary>
    /// Read-only view of a printer: its names, id and capability list, plus lookup by capability
    /// name.
    /// </summary>
    public interface IPTMPrinter
    {

        string Name { get; }

        /// <summary>
        /// The human readable Name
        /// </summary>
        string UniqueName { get;  }




        /// <summary>
        /// Used to set the Options Id
        /// </summary>
        string Id { get; }

        /// <summary>
        /// May be null; GetCapabilityByName in ALVORIAPrinter tolerates that.
        /// </summary>
        List<PrinterCapability> Capabilities { get; }

        /// <summary>
        /// Returns null when no capability has that name.
        /// </summary>
        PrinterCapability GetCapabilityByName(string inName);

    }


}
