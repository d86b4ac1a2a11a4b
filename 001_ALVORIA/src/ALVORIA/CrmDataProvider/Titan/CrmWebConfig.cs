/*
 * Loads an XML configuration document from a folder named in a machine-wide registry value, caches
 * it in a static field, and derives a connection type from it. Content reads the registry under
 * HKLM, appends a fixed file name to the folder path, parses the file and stores the result in
 * CachedContent, and later reads return that cached document until Refresh clears it.
 * AuthenticationStrategy reads Content, walks config/connectionStrings and maps its type attribute
 * to an eCrmConnectionType. Each step reports progress through the OnLog event, whose handlers are
 * added and removed without locks.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Titan.Settings;
using eCrmConnectionType = ALVORIA.CrmDataProvider.Helper.Definitions.eCrmConnectionType;

namespace ALVORIA.CrmDataProvider.Titan
{

    /// <summary>
    /// This is used to connect to CRM for TITAN/SaaS
    /// </summary>
    public sealed class CrmWebConfig
    {
        public delegate void LogEvent(string msg);
        /// <summary>
        /// Backing delegate for OnLog; it is null while no handler is attached, which is why every
        /// log call checks it first.
        /// </summary>
        private static LogEvent logEvent;
        public static event LogEvent OnLog
        {
            
            // Compare-and-swap loop: a combined delegate is built from the value read, and
            // CompareExchange stores it only if logEvent still holds that value; if another thread
            // changed it in between, the newer delegate is returned and the loop retries with it,
            // so concurrent subscriptions are not lost.
            add
            {
                LogEvent currentHandler = logEvent;
                LogEvent oldHandler;
                do
                {
                    oldHandler = currentHandler;
                    LogEvent newHandler = (LogEvent)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref logEvent, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
            remove
            { 
                LogEvent currentHandler = logEvent;
                LogEvent oldHandler;
                do
                {
                    oldHandler = currentHandler;
                    // Same retry scheme as add; Delegate.Remove yields null when the last handler
                    // is removed, which leaves logEvent null again.
                    LogEvent newHandler = (LogEvent)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref logEvent, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
        }


        #region Private Fields
        /// <summary>
        /// Parsed document, or null when nothing has been loaded yet, loading failed, or Refresh
        /// was called; being internal, other code in the assembly can also set or clear it.
        /// </summary>
        internal static XmlDocument CachedContent;
        #endregion

        static CrmWebConfig()
        {
        }

        /// <summary>
        /// Returns the CRM config document from the folder stored in the Registry Settings.
        /// </summary>
        public static XmlDocument Content
        {
            get
            {
                if (logEvent != null)
                    logEvent("Request CrmWebConfig content");

                // Only a successful load fills the cache, so while the key or file is missing
                // every read repeats the registry lookup.
                if (CachedContent != null) 
                {
                    if (logEvent != null)
                        logEvent("Return CrmWebConfig content from memory cache");

                    return CachedContent;
                }

                string RegPath;
                string keyName;

                //prepare registry entry and the key name!
                RegPath = ResourceHelper.DEF_CUSTOM_REGISTRY_PATH;
                keyName = ResourceHelper.DEF_CUSTOM_CRM_CONFIG_CONNECTIONSTRING;

                if (logEvent != null)
                    logEvent("Logging ... ");

                // Opened read-only; a missing key returns null and falls through to the standalone
                // result below.
                RegistryKey SubKey = Registry.LocalMachine.OpenSubKey(RegPath, false);
                if (SubKey != null)
                {
                    if (logEvent != null)
                        logEvent("Registry key found ... read config path value");

                    try
                    {
                        if (logEvent != null)
                            logEvent("Read value"); 

                        // A missing value yields the empty-string default, which the following
                        // check treats as no configuration.
                        string file = SubKey.GetValue(keyName, string.Empty).ToString();

                        if (!string.IsNullOrEmpty(file))
                        {
                            if (logEvent != null)
                                logEvent("validate config folder path ..." + file);

                                // Trailing backslashes are trimmed first, so a folder of "D:\Cfg\"
                                // or "D:\Cfg" both give "D:\Cfg\" followed by the file name.
                                file = file.TrimEnd('\\') + "\\" + ResourceHelper.DEF_CUSTOM_CRM_CONFIG_XML_FILE;
                                
                                if (File.Exists(file))
                                {
                                    if (logEvent != null)
                                        logEvent("Valid config file found .. " + file);
                                    
                                    XmlDocument document = new XmlDocument();

                                    if (logEvent != null)
                                        logEvent("Read structure ... ");

                                        var reader = File.OpenText(file);

                                        // The whole file is read into a string and parsed; a parse
                                        // or read error jumps to the catch below, is logged, and
                                        // the getter returns null.
                                        document.LoadXml(reader.ReadToEnd());
                                        reader.Close();
                                        CachedContent = document;

                                        if (logEvent != null)
                                            logEvent("Url stored sucessfully under DB Settings"); 

                                        return CachedContent;
                                }
                            }
                    }
                     
                    catch(Exception ex) { 
                    
                        if (logEvent != null)
                            logEvent("Exception: " + ex.Message); 
                    }
                }

                
                if (logEvent != null)
                    logEvent("no registry key found, use standalone");

                // Reached when the key, the value or the file is missing, or when reading or
                // parsing threw.
                return null;
            }
        }
       

        /// <summary>
        /// This will return the connection authentication strategy from the config!
        /// </summary>
        public static eCrmConnectionType AuthenticationStrategy
        {
            get
            {
                if (logEvent != null)
                    logEvent("Retreiving connection authentication strategy ...");

                // Content is read twice here; if no document could be loaded, each read goes back
                // to the registry.
                if (Content != null)
                {
                    if (logEvent != null)
                        logEvent("Content received ..., validate confgn portal nodes ...");

                    try
                    {
                        if (logEvent != null)
                            logEvent("Searching for node config");

                        XmlNode config = XmlHelper.FindNode("config", Content.ChildNodes);

                        if (config != null)
                        {
                            if (logEvent != null)
                                logEvent("Config node discovered ..., search for connectionstrings node");

                            XmlNode connectionStrings = XmlHelper.FindNode("connectionStrings", config.ChildNodes);

                            if (connectionStrings != null)
                            {
                                if (logEvent != null)
                                    logEvent("connectionStrings node discovered ..., Access connectionstrings node");

                                // A missing type attribute makes the indexer return null, the
                                // resulting exception is caught below and the default is returned.
                                string settingType = connectionStrings.Attributes["type"].Value;

                                if (logEvent != null)
                                    logEvent("Received following settings type: " + settingType);

                                // Comparison ignores case: "Hosted" gives crmHosted, "INTERNAL"
                                // gives crmStandard, and any other text, including an empty
                                // string, gives crmLive.
                                if (settingType.ToLower() == "hosted".ToLower()) return eCrmConnectionType.crmHosted;
                                else if (settingType.ToLower() == "internal".ToLower()) return eCrmConnectionType.crmStandard;
                                else return eCrmConnectionType.crmLive;
                            }
                        }
                    }

                    catch (Exception ex)
                    {
                        if (logEvent != null)
                            logEvent("Exception found: " + ex.Message);
                    }
                }

                if (logEvent != null)
                    logEvent("no acesss to portal node  ..., return default settings");
               
                // Default when no document, no config or connectionStrings node exists, or an
                // exception occurred.
                return eCrmConnectionType.crmStandard;
            }
        }

        /// <summary>
        /// Will refresh settings information on connection cached
        /// </summary>
        public static void Refresh()
        {
            if (logEvent != null)
                logEvent("Refreshing portal data ...");

            // The next Content read goes back to the registry and file, and AuthenticationStrategy
            // follows because it reads Content.
            CachedContent = null;
        }
    }
}
