using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CrmDataProvider.CRMWebService;
using System.Reflection;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk;
using ALVORIA.CrmDataProvider.Licensing;

namespace ALVORIA.CrmDataProvider.Plugins
{
    ///<summary>
    /// This does the actual work for plugin registration.  It allows a plugin assembly to be
    /// registered, plugin types to be registered within that assembly and plugin steps to be
    /// registered for that plugin type (and custom images that can be used when a plugin step runs).
    ///</summary>
    public class PluginRegistration
    {
        /// <summary>
        /// Register new version of the plugin assembly.
        /// </summary>
        /// <param name="inPlugin">The plugin container to create plugin from</param>
        /// <param name="inConnection">The connection</param>
        /// <returns>Either the Registered plugin assemlby if the version is unchanged or updated</returns>
        private static PluginAssemblyStructure GetOrCreatePluginAssembly(PluginInfoContainer inPlugin, ManagedConnection inConnection)
        {
            PluginAssemblyStructure pluginAssembly = null;

            Assembly a = Assembly.LoadFile(inPlugin.Location);
            string assemblyName = a.GetName().Name;

            // Retrieve the existing plug-in assembly using it's name
            pluginAssembly = RetrievePluginAssemblyByAssemblyName(assemblyName, inConnection, false);
            // If the assembly is there, then we need to update it
            if (pluginAssembly != null)
            {
                // Upload the latest version to the server
                Version registeredVersion = new Version(pluginAssembly.PluginAssembly.Version);
                // The upload happens only when the local version is strictly higher; an equal or
                // lower local build leaves the server content untouched.
                Version currentVersion = a.GetName().Version;
                if (registeredVersion < currentVersion)
                {
                    UpdatePluginAssembly(pluginAssembly.PluginAssembly, inPlugin.Location, inConnection);
                }
                // The structure returned was read before any upload, so its Version and Content
                // still hold the old server values.
                return pluginAssembly;
            }
            // The assembly wasn't there so we need to create it
            else
            { 
                // The create call's result is dropped and the assembly is read back by name, so
                // the caller gets the same tree shape as for an existing assembly, with empty type
                // lists.
                CreatePluginAssembly(inPlugin.Location, inConnection);
                return RetrievePluginAssemblyByAssemblyName(assemblyName, inConnection, false);
            }
        }
        /// <summary>
        /// Changes the user the plugin steps of an assembly execute as
        /// </summary>
        /// <param name="inService">CRM Service to be used</param>
        /// <param name="inAssemblyName">The plugin assembly name to change users</param>
        /// <param name="inExecutingUserReference">The reference of the user to execute the plugin as</param>
        /// <param name="sdkMessageStepFilter">Optional filter of sdkmessage names, to use for filtering which sdk steps to change per message name</param>
        /// <returns>The number of updated steps</returns>
        public static int ChangePluginUser(IOrganizationService inService, string inAssemblyName, Guid inExecutingUserReference, List<string> sdkMessageStepFilter = null)
        {
            return ChangePluginUser(inService, inAssemblyName, new EntityReference(SystemUser.EntityLogicalName, inExecutingUserReference), sdkMessageStepFilter);
        }
        /// <summary>
        /// Changes the user the plugin steps of an assembly execute as
        /// </summary>
        /// <param name="inService">CRM Service to be used</param>
        /// <param name="inAssemblyName">The plugin assembly name to change users</param>
        /// <param name="inExecutingUserReference">The reference of the user to execute the plugin as</param>
        /// <param name="sdkMessageStepFilter">Optional filter of sdkmessage names, to use for filtering which sdk steps to change per message name</param>
        /// <returns>The number of updated steps</returns>
        public static int ChangePluginUser(IOrganizationService inService, string inAssemblyName, EntityReference inExecutingUserReference, List<string> sdkMessageStepFilter = null)
        {
            int steps_updated = 0;
            // Rejects a reference to any other entity type before any step is touched, so a bad
            // reference never leaves the assembly half updated.
            if (inExecutingUserReference.LogicalName != SystemUser.EntityLogicalName || inService.Retrieve(SystemUser.EntityLogicalName, inExecutingUserReference.Id, new ColumnSet()) == null)
            {
                throw new System.ArgumentOutOfRangeException("The passed User reference with Guid {" + inExecutingUserReference.Id + "} does not exist as a User on the server");
            }

            // Passing true selects an explicit column list instead of all columns; the step tree
            // below is loaded the same way either way.
            PluginAssemblyStructure pluginAssembly = RetrievePluginAssemblyByAssemblyName(inAssemblyName, inService, true);
            if (pluginAssembly != null)
            {
                foreach (PluginTypeStructure type in pluginAssembly.PluginTypes)
                {
                    foreach (PluginStepStructure step in type.PluginSteps)
                    {
                        // With a filter, only steps whose message name is in the list are changed;
                        // a null filter means every step, while an empty list matches none and
                        // updates nothing.
                        if (sdkMessageStepFilter != null && sdkMessageStepFilter.Where(a => a == step.SdkMessageProcessingStep.SdkMessageName).FirstOrDefault() == null) { continue; }

                        // Steps that already run as the requested user are skipped, so the
                        // returned count only counts real server updates and a second call returns
                        // 0.
                        if (step.SdkMessageProcessingStep.ImpersonatingUserId == null || step.SdkMessageProcessingStep.ImpersonatingUserId.Id != inExecutingUserReference.Id)
                        {
                            // A new entity holding only the id and the impersonating user is sent,
                            // so no other column of the step is written back to the server.
                            Entity stepToUpdate = new Entity(SdkMessageProcessingStep.EntityLogicalName);
                            stepToUpdate.Id = step.SdkMessageProcessingStep.Id;
                            stepToUpdate.UpsertAttribute("impersonatinguserid", inExecutingUserReference);
                            inService.Update(stepToUpdate);
                            steps_updated++;
                        }
                    }
                }
            }

            return steps_updated;
        }
        
        /// <summary>
        /// Retrieve a PluginAssembly if registered on the server
        /// </summary>
        /// <param name="inAssemblyFile">the existing assembly file</param>
        /// <param name="inConnection">the connection to use</param>
        /// <returns></returns>
        private static PluginAssemblyStructure RetrievePluginAssemblyByFile(string inAssemblyFile, ManagedConnection inConnection)
        {
            if (File.Exists(inAssemblyFile))
            {
                string assemblyName = Assembly.LoadFile(inAssemblyFile).GetName().Name;
                return RetrievePluginAssemblyByAssemblyName(assemblyName, inConnection);
            }

            return null;
        }

        public static PluginAssemblyStructure RetrievePluginAssemblyByAssemblyName(string inAssemblyName, ManagedConnection inConnection, bool inExludeBinary = false)
        {
            return RetrievePluginAssemblyByAssemblyName(inAssemblyName, inConnection.CrmCommunicator.GetBaseProvider(), inExludeBinary);
        }

        /// <summary>
        /// Attempts to retrieve a <see cref="PluginAssemblyStructure"/> matching <paramref name="inAssemblyName"/>
        /// </summary>
        /// <param name="inAssemblyName">the assembly to find</param>
        /// <param name="inConnection">the connection to use</param>
        /// <returns>the <see cref="PluginAssemblyStructure"/> if found, otherwise <see langword="null"/></returns>
        public static PluginAssemblyStructure RetrievePluginAssemblyByAssemblyName(string inAssemblyName, IOrganizationService inConnection, bool inExludeBinary = false)
        {
            QueryExpression query = new QueryExpression(PluginAssembly.EntityLogicalName);
            if (inExludeBinary) { query.ColumnSet = new ColumnSet(PluginAssembly.Fields.PluginAssemblyId, PluginAssembly.Fields.Content, PluginAssembly.Fields.Name, PluginAssembly.Fields.IsolationMode, PluginAssembly.Fields.SourceType, PluginAssembly.Fields.Version, PluginAssembly.Fields.PublicKeyToken, PluginAssembly.Fields.Culture, PluginAssembly.Fields.IsolationMode); }
            else { query.ColumnSet = new ColumnSet(true); }
            query.Criteria.AddCondition(PluginAssembly.Fields.Name, ConditionOperator.Equal, inAssemblyName);

            EntityCollection results = inConnection.RetrieveMultiple(query);

            // Zero matches or more than one match both give null, so a duplicated assembly name is
            // treated as not registered.
            if (results.Entities.Count == 1)
            {
                PluginAssemblyStructure container = new PluginAssemblyStructure();
                container.PluginAssembly = (PluginAssembly)results.Entities[0];
                // Loads the whole tree (types, then their steps, then each step's images) with one
                // query per node, so calls grow with the number of types and steps.
                foreach (PluginType p in RetrievePluginTypes(container.PluginAssembly.Id, inConnection))
                {
                    PluginTypeStructure t = new PluginTypeStructure();
                    t.PluginType = p;
                    foreach (SdkMessageProcessingStep s in RetrievePluginSteps(t.PluginType.Id, inConnection))
                    {
                        PluginStepStructure step = new PluginStepStructure();
                        step.SdkMessageProcessingStep = s;
                        foreach (SdkMessageProcessingStepImage i in RetrievePluginStepImages(step.SdkMessageProcessingStep.Id, inConnection))
                        {
                            PluginImageStructure image = new PluginImageStructure();
                            image.SdkMessageProcessingStepImage = i;
                            step.PluginStepImages.Add(image);
                        }

                        t.PluginSteps.Add(step);
                    }

                    container.PluginTypes.Add(t);
                }

                return container;
            }
            return null;
        }

        private static List<PluginType> RetrievePluginTypes(Guid assemblyId, IOrganizationService inConnection)
        {
            QueryExpression query = new QueryExpression(PluginType.EntityLogicalName);
            query.ColumnSet = new ColumnSet(true);
            query.Criteria.AddCondition(PluginType.Fields.PluginAssemblyId, ConditionOperator.Equal, assemblyId);

            EntityCollection results = inConnection.RetrieveMultiple(query);
            List<PluginType> ret = new List<PluginType>();
            foreach(Entity current in results.Entities)
            { 
                PluginType pluginType = (PluginType)current;
                ret.Add(pluginType);
            }

            return ret;
        }

        private static List<SdkMessageProcessingStep> RetrievePluginSteps(Guid pluginTypeId, IOrganizationService inConnection)
        {
            QueryExpression query = new QueryExpression(SdkMessageProcessingStep.EntityLogicalName);
            query.ColumnSet = new ColumnSet(true);
            // The condition uses the plugin type id field name against the step entity; the filter
            // works only because the step entity carries a column of that name.
            query.Criteria.AddCondition(PluginType.Fields.PluginTypeId, ConditionOperator.Equal, pluginTypeId);

            EntityCollection results = inConnection.RetrieveMultiple(query);
            List<SdkMessageProcessingStep> ret = new List<SdkMessageProcessingStep>();
            foreach (Entity current in results.Entities)
            {
                SdkMessageProcessingStep step = (SdkMessageProcessingStep)current;
                ret.Add(step);
            }

            return ret;
        }

        private static List<SdkMessageProcessingStepImage> RetrievePluginStepImages(Guid stepId, IOrganizationService inConnection)
        {
            QueryExpression query = new QueryExpression(SdkMessageProcessingStepImage.EntityLogicalName);
            query.ColumnSet = new ColumnSet(true);
            query.Criteria.AddCondition(SdkMessageProcessingStepImage.Fields.SdkMessageProcessingStepId, ConditionOperator.Equal, stepId);

            EntityCollection results = inConnection.RetrieveMultiple(query);
            List<SdkMessageProcessingStepImage> ret = new List<SdkMessageProcessingStepImage>();
            foreach (Entity current in results.Entities)
            {
                SdkMessageProcessingStepImage image = (SdkMessageProcessingStepImage)current;
                ret.Add(image);
            }

            return ret;
        }

        /// <summary>
        /// Creates (registers) a plugin assembly for the users organization
        /// </summary>
        /// <param name="inAssemblyFile">The plugin assembly (*.dll file) for FileMode registration</param>
        /// <param name="inConnection">The connection to used for the crm communication</param>
        /// <returns></returns>
        private static PluginAssembly CreatePluginAssembly(string inAssemblyFile, ManagedConnection inConnection)
        {
            Assembly a = Assembly.LoadFile(inAssemblyFile);
            PluginAssembly pluginAssembly = new PluginAssembly();
            pluginAssembly.Name = a.GetName().Name;
            pluginAssembly.PluginAssemblyId = Guid.NewGuid();
            pluginAssembly[PluginAssembly.Fields.PluginAssemblyId] = pluginAssembly.PluginAssemblyId;
            // The assembly bytes are stored in the server database and run in the sandbox; Content
            // below must therefore hold the whole file.
            pluginAssembly.SourceType = new OptionSetValue((int)ePluginStoreLocation.Database);
            pluginAssembly.IsolationMode = new OptionSetValue();
            pluginAssembly.IsolationMode.Value = (int) eIsolationMode.SandBox;
            pluginAssembly.Culture = "neutral";
            pluginAssembly.Version = a.GetName().Version.ToString();

            StringBuilder sb = new StringBuilder(32); // reuse for converting
            // Each token byte becomes two lowercase hex digits, e.g. bytes 0x0A,0xFF give "0aff";
            // an unsigned assembly gives an empty token string.
            foreach (byte b in a.GetName().GetPublicKeyToken())
            {
                sb.Append(b.ToString("x2").PadLeft(2, '0'));
            }

            pluginAssembly.PublicKeyToken = sb.ToString();

            //Create Base64Binary string out of it
            FileInfo f = new FileInfo(a.Location);
            byte[] bits = new byte[f.Length];

            // Convert the data to a base64 char array.
            char[] base64DataChars = new char[(int)Math.Ceiling(f.Length / 3.0d) * 4];

            using (FileStream inFile = File.OpenRead(a.Location))
            {
                // The file length is cast to int, so the whole file is read in one call and files
                // over 2 GB cannot be handled.
                inFile.Read(bits, 0, (int)f.Length);
                Convert.ToBase64CharArray(bits, 0, bits.Length, base64DataChars, 0);
            }

            pluginAssembly.Content = new string(base64DataChars);

            Guid pluginAssemblyId = inConnection.CrmCommunicator.Create(pluginAssembly);
            pluginAssembly.Id = pluginAssemblyId;

            return pluginAssembly;
        }

        /// <summary>
        /// Updates the server plugin to be same version as the new one
        /// </summary>
        /// <param name="inPluginAssembly">The plugin assembly already existing on the server</param>
        /// <param name="inAssemblyFile">The new assembly file to be uploaded as update to <paramref name="inPluginAssembly"/></param>
        /// <param name="inConnection">The callers connection</param>
        private static void UpdatePluginAssembly(PluginAssembly inPluginAssembly, string inAssemblyFile, ManagedConnection inConnection)
        {
            Assembly a = Assembly.LoadFile(inAssemblyFile);
            // The passed server record is changed in place, so the caller's structure also holds
            // the new token and content afterwards.
            PluginAssembly pluginAssemblyDefinition = inPluginAssembly;

            StringBuilder sb = new StringBuilder(32); // reuse for converting
            foreach (byte b in a.GetName().GetPublicKeyToken())
            {
                sb.Append(b.ToString("x2").PadLeft(2, '0'));
            }

            pluginAssemblyDefinition.PublicKeyToken = sb.ToString();

            //Create Base64Binary string out of it
            FileInfo f = new FileInfo(a.Location);
            byte[] bits = new byte[f.Length];

            // Convert the data to a base64 char array.
            char[] base64DataChars = new char[(int)Math.Ceiling(f.Length / 3.0d) * 4];

            using (FileStream inFile = File.OpenRead(a.Location))
            {
                inFile.Read(bits, 0, (int)f.Length);
                Convert.ToBase64CharArray(bits, 0, bits.Length, base64DataChars, 0);
            }

            pluginAssemblyDefinition.Content = new string(base64DataChars);

            // Only the token and content are set here; the Version column keeps its old value, so
            // later version comparisons still see the earlier version.
            inConnection.CrmCommunicator.Update(pluginAssemblyDefinition);
        }

        /// <summary>
        /// Register a new object type on the web server
        /// </summary>
        /// <param name="inAssembly">The plugin assembly</param>
        /// <param name="clsPluginTyp">The plugin type full name</param>
        /// <param name="inConnection">The callers connector</param>
        /// <returns>The <see cref="Guid"/> of the new plugin type</returns>
        private static Guid RegisterPluginType(PluginAssemblyStructure inAssembly, string clsPluginTyp, ManagedConnection inConnection)
        {
            PluginTypeStructure existingPluginTyp = null;
            // Matching on the full type name makes repeated registration reuse the existing type
            // instead of creating a duplicate.
            foreach (PluginTypeStructure t in inAssembly.PluginTypes)
            {
                if (t.PluginType.TypeName == clsPluginTyp)
                {
                    existingPluginTyp = t;

                    return existingPluginTyp.PluginType.Id;
                }
            }

            PluginType pluginTyp = new PluginType();
            pluginTyp[PluginType.Fields.PluginTypeId] = Guid.NewGuid();
            pluginTyp.PluginAssemblyId = new EntityReference();
            pluginTyp.PluginAssemblyId.LogicalName = PluginAssembly.EntityLogicalName;
            pluginTyp.PluginAssemblyId.Id = inAssembly.PluginAssembly.Id;
            pluginTyp.TypeName = clsPluginTyp; //plug-in class name		
            pluginTyp.FriendlyName = "Plugin for assembly: " + inAssembly.PluginAssembly.Name;

            return inConnection.CrmCommunicator.Create(pluginTyp);

        }

        /// <summary>
        /// Creates the message processing step
        /// </summary>
        /// <param name="step">The step to create</param>
        /// <param name="message">The one message of the step's messages to register it for</param>
        /// <param name="pluginTypeId">The plugin type guid to assign to</param>
        /// <param name="inConnection">The callers connection</param>
        /// <returns>The <see cref="Guid"/> of the new step</returns>
        private static Guid CreatePluginStep(PluginStepInfoContainer step, eRegisterForMessageName message, Guid pluginTypeId, ManagedConnection inConnection)
        {
            SdkMessageProcessingStep sdkStep = new SdkMessageProcessingStep();
            if (string.IsNullOrEmpty(step.Description))
            {
                sdkStep.Description = "Plugin step for " + step.EntityName + " on message " + message;
            }
            else
            {
                sdkStep.Description = step.Description;
            }
            sdkStep.Name = sdkStep.Description;
            sdkStep.EventHandler = new EntityReference("plugintype", pluginTypeId);
            sdkStep.Mode = new OptionSetValue();
            sdkStep.Mode.Value = (int)step.Mode;
            sdkStep.Rank = null;
            // The Rank property is cleared first and the value is written straight into the
            // attribute collection as a nullable int, so the step's rank comes from the step info.
            sdkStep[SdkMessageProcessingStep.Fields.Rank] = (int?)step.Rank;
            sdkStep.InvocationSource = new OptionSetValue((int)step.InvocationSource);
            sdkStep.SdkMessageId = new EntityReference();
            sdkStep.SdkMessageId.LogicalName = SdkMessage.EntityLogicalName;
            // An unknown message name yields Guid.Empty from the lookup, which is then sent to the
            // server as the message reference.
            sdkStep.SdkMessageId.Id = RetrieveSdkMessageId(message.ToString(), inConnection);
            sdkStep.SdkMessageFilterId = new EntityReference();
            sdkStep.SdkMessageFilterId.LogicalName = SdkMessageFilter.EntityLogicalName;
            // The filter ties the step to one entity for the message; no single match gives
            // Guid.Empty as well.
            sdkStep.SdkMessageFilterId.Id = RetrieveSdkMessageFilterId(sdkStep.SdkMessageId.Id, step.EntityName, inConnection);
            sdkStep.ImpersonatingUserId = null;

            sdkStep.Stage = new OptionSetValue();
            sdkStep.Stage.Value = (int)step.Stage;
            sdkStep.SupportedDeployment = new OptionSetValue();
            // 0 restricts the step to server side execution.
            sdkStep.SupportedDeployment.Value = 0; // server only
            sdkStep.FilteringAttributes = string.Empty;
            sdkStep.AsyncAutoDelete = false;

            return inConnection.CrmCommunicator.Create(sdkStep);
        }
        internal static Guid RetrieveSdkMessageId(string messageName, ManagedConnection inConnection)
        {
            // Get the SdkMessage object.
            ConditionExpression condition1 = new ConditionExpression();
            condition1.AttributeName = SdkMessage.Fields.IsPrivate;
            condition1.Operator = ConditionOperator.Equal;
            condition1.Values.Clear();
            condition1.Values.Add(false);

            ConditionExpression condition2 = new ConditionExpression();
            condition2.AttributeName = SdkMessage.Fields.Name;
            condition2.Operator = ConditionOperator.Equal;
            condition2.Values.Clear();
            condition2.Values.Add(messageName);

            OrderExpression expression = new OrderExpression();
            expression.AttributeName = SdkMessage.Fields.Name;
            expression.OrderType = OrderType.Ascending;

            QueryExpression queryExpression = new QueryExpression();
            queryExpression.ColumnSet = new ColumnSet(true);
            queryExpression.Criteria = new FilterExpression();
            queryExpression.Criteria.Conditions.Clear();
            queryExpression.Criteria.Conditions.Add(condition1);
            queryExpression.Criteria.Conditions.Add(condition2);
            queryExpression.EntityName = SdkMessage.EntityLogicalName;
            queryExpression.Orders.Clear();
            queryExpression.Orders.Add(expression);

            DataCollection<Entity> messageEntities = inConnection.CrmCommunicator.RetrieveMultiple(queryExpression).Entities;
            // Quit if the SdkMessage object was not found.
            if (messageEntities.Count != 1){ return Guid.Empty; }
            SdkMessage sdkMessage = (SdkMessage)messageEntities[0];

            return sdkMessage.Id;
        }

        private static Guid RetrieveSdkMessageFilterId(Guid messageId, string entityName, ManagedConnection inConnection)
        {
            // Get the SdkMessageFilter object.
            ConditionExpression condition1 = new ConditionExpression();
            condition1.AttributeName = SdkMessageFilter.Fields.SdkMessageId;
            // An In condition with one value behaves like Equal on the message id.
            condition1.Operator = ConditionOperator.In;
            condition1.Values.Clear();
            condition1.Values.Add(messageId);
            ConditionExpression condition2 = new ConditionExpression();
            condition2.AttributeName = SdkMessageFilter.Fields.IsCustomProcessingStepAllowed;
            condition2.Operator = ConditionOperator.Equal;
            condition2.Values.Clear();
            condition2.Values.Add(true);
            ConditionExpression condition3 = new ConditionExpression();
            condition3.AttributeName = SdkMessageFilter.Fields.PrimaryObjectTypeCode;
            condition3.Operator = ConditionOperator.Equal;
            condition3.Values.Clear();
            // The entity logical name is compared with the primary object type code field.
            condition3.Values.Add(entityName);

            QueryExpression queryExpression = new QueryExpression();
            queryExpression.ColumnSet = new ColumnSet(true);
            queryExpression.Criteria = new FilterExpression();
            queryExpression.Criteria.Conditions.Clear();
            queryExpression.Criteria.Conditions.AddRange(new ConditionExpression[] { condition1, condition2, condition3 });
            queryExpression.Criteria.FilterOperator = LogicalOperator.And;
            queryExpression.EntityName = SdkMessageFilter.EntityLogicalName;

            // Quit if the SdkMessageFilter object was not found.
            DataCollection<Entity> filterEntities = inConnection.CrmCommunicator.RetrieveMultiple(queryExpression).Entities;
            if (filterEntities.Count != 1) { return Guid.Empty; }
            SdkMessageFilter sdkMessageFilter = (SdkMessageFilter)filterEntities[0];

            return sdkMessageFilter.Id;
        }

        /// <summary>
        /// Registers a new image on a existing plugin step
        /// </summary>
        /// <param name="imageContainer">The container for the image url and otherwise</param>
        /// <param name="stepGuid">The step guid to register the image for</param>
        /// <param name="inConnection">The callers connections</param>
        /// <returns>The Guid of the new image</returns>
        private static Guid RegisterStepImage(PluginStepInfoContainer imageContainer, Guid stepGuid, ManagedConnection inConnection)
        {
            SdkMessageProcessingStepImage image = new SdkMessageProcessingStepImage();
            image.SdkMessageProcessingStepId = new EntityReference();
            image.SdkMessageProcessingStepId.LogicalName = SdkMessageProcessingStep.EntityLogicalName;
            image.SdkMessageProcessingStepId.Id = stepGuid;
            // The image always reads the Target property of the message, whatever the message is.
            image.MessagePropertyName = "Target"; //hardcoded, Update not supported scenarios
            image.ImageType = new OptionSetValue();
            image.ImageType.Value = (int)imageContainer.ImageType;
            image.EntityAlias = imageContainer.ImageName; //corresponds to Entityname in C# Plugin Code;									
            // Null attributes means the image carries all columns of the record.
            image.Attributes1 = null;

            return inConnection.CrmCommunicator.Create(image);
        }

        /// <summary>
        /// Register a new plugin, including new plugin type, plugins steps and plugin step images
        /// </summary>
        /// <param name="inPlugin">The plugin to register</param>
        /// <param name="inConnection">The callers connector</param>
        public static void RegisterPlugin(PluginInfoContainer inPlugin, ManagedConnection inConnection)
        {
            PluginAssemblyStructure c = GetOrCreatePluginAssembly(inPlugin, inConnection);
            Guid g = RegisterPluginType(c, inPlugin.RegisteredTypeFullName, inConnection);
            // The type id is stored on the container because the step registration below reads it
            // from there, so the order of these steps matters.
            inPlugin.RegisteredTypeGuid = g;
            RegisterStepsWithPlugin(inPlugin, inConnection);
        }

        /// <summary>
        /// Registers plugins steps and plugin step images
        /// </summary>
        /// <param name="inPlugin">The plugin to register</param>
        /// <param name="inConnection">The callers connector</param>
        public static void RegisterStepsWithPlugin(PluginInfoContainer inPlugin, ManagedConnection inConnection)
        {
            // Steps are always created new; calling this twice for the same plugin registers every
            // step twice. A step info whose message combines flags gives one step per message.
            foreach (PluginStepInfoContainer step in inPlugin.Steps)
            foreach (eRegisterForMessageName message in Enum.GetValues(typeof(eRegisterForMessageName)))
            {
                if ((step.Message & message) != message)
                    continue;

                Guid sdkStepGuid = CreatePluginStep(step, message, inPlugin.RegisteredTypeGuid, inConnection);

                //Register Images if any
                if (string.IsNullOrEmpty(step.ImageName) || step.ImageType == PluginRegistration.eRegisterImageType.NoImage)
                    continue;

                try
                {
                    RegisterStepImage(step, sdkStepGuid, inConnection);
                }
                catch
                {
                    // Error on image registration should not enough to stop the process
                    continue;
                }
            }
        }

        /// <summary>
        /// Removes all registered steps for this plugin from the organization server
        /// </summary>
        /// <param name="inPlugin">The plugin to remove</param>
        /// <param name="inConnection">The callers connector</param>
        public static void UnregisterPlugin(PluginInfoContainer inPlugin, ManagedConnection inConnection)
        {
            PluginAssemblyStructure assembly = null;
            // The file path wins over the type name; with neither set, nothing is removed.
            if (!string.IsNullOrEmpty(inPlugin.Location))
            {
                assembly = RetrievePluginAssemblyByFile(inPlugin.Location, inConnection);
            }
            else if (!string.IsNullOrEmpty(inPlugin.RegisteredTypeFullName))
            {
                // The registered type's full name is used here as the assembly name, so it only
                // matches when both names are equal.
                assembly = RetrievePluginAssemblyByAssemblyName(inPlugin.RegisteredTypeFullName, inConnection);
            }

            if (assembly == null)
            {
                return;
            }

            foreach (PluginTypeStructure type in assembly.PluginTypes)
            {
                foreach (PluginStepStructure step in type.PluginSteps)
                {
                    // Children are deleted before their parents: images, then steps, then types,
                    // then the assembly itself.
                    foreach (PluginImageStructure image in step.PluginStepImages)
                    {
                        inConnection.CrmCommunicator.Delete(image.SdkMessageProcessingStepImage.LogicalName, image.SdkMessageProcessingStepImage.Id);
                    }

                    inConnection.CrmCommunicator.Delete(step.SdkMessageProcessingStep.LogicalName, step.SdkMessageProcessingStep.Id);
                }

                inConnection.CrmCommunicator.Delete(type.PluginType.LogicalName, type.PluginType.Id);
            }

            inConnection.CrmCommunicator.Delete(assembly.PluginAssembly.LogicalName, assembly.PluginAssembly.Id);
        }

        /// <summary>
        /// Removes out of date steps for this plugin
        /// </summary>
        /// <param name="inPlugin">The plugin to remove from</param>
        /// <param name="inPluginType">The type of the plugin to remove</param>
        /// <param name="inConnection">The callers connector</param>
        public static void UnregisterPluginSteps(PluginInfoContainer inPlugin, string inPluginType, ManagedConnection inConnection)
        {
            PluginAssemblyStructure assembly = null;
            if (!string.IsNullOrEmpty(inPlugin.Location))
            {
                assembly = RetrievePluginAssemblyByFile(inPlugin.Location, inConnection);
            }
            else if (!string.IsNullOrEmpty(inPlugin.RegisteredTypeFullName))
            {
                assembly = RetrievePluginAssemblyByAssemblyName(inPlugin.RegisteredTypeFullName, inConnection);
            }

            if (assembly == null)
            {
                return;
            }

            foreach (PluginTypeStructure type in assembly.PluginTypes)
            {
                // Only steps of the named type are removed; the type and the assembly stay
                // registered.
                if (type.PluginType.TypeName.Eq(inPluginType))
                {
                    foreach (PluginStepStructure step in type.PluginSteps)
                    {
                        // Managed steps, and steps whose managed flag is unknown, are left in
                        // place.
                        if (step.SdkMessageProcessingStep.IsManaged.GetValueOrDefault(true)) { continue; }

                        foreach (PluginImageStructure image in step.PluginStepImages)
                        {
                            inConnection.CrmCommunicator.Delete(image.SdkMessageProcessingStepImage.LogicalName, image.SdkMessageProcessingStepImage.Id);
                        }

                        inConnection.CrmCommunicator.Delete(step.SdkMessageProcessingStep.LogicalName, step.SdkMessageProcessingStep.Id);
                    }
                }
            }
        }

        #region Internal structure
        /// <summary>
        /// Container for Assembly and respective PluginTypes, for registration purposes
        /// Not to be used outside of PluginRegistration.cs
        /// </summary>
        public class PluginAssemblyStructure
        {
            private PluginAssembly pluginAssembly;
            private List<PluginTypeStructure> pluginTypes;

            /// <summary>
            /// Initialization for the structure
            /// </summary>
            public PluginAssemblyStructure()
            {
                this.PluginTypes = new List<PluginTypeStructure>();
            }

            /// <summary>
            /// A plugin assembly
            /// </summary>
            public PluginAssembly PluginAssembly
            {
                get { return pluginAssembly; }
                set { pluginAssembly = value; }
            }

            /// <summary>
            /// Read/Write all pluginTypes under this assembly
            /// </summary>
            public List<PluginTypeStructure> PluginTypes
            {
                get { return pluginTypes; }
                set { pluginTypes = value; }
            }
        }

        /// <summary>
        /// Container for Image information, matching both data from CRM for an individual image
        /// and data of the same type input for plugin registration
        /// </summary>
        public class PluginImageStructure
        {
            private SdkMessageProcessingStepImage image;

            /// <summary>
            /// Defines a message image to be registered on CRM
            /// </summary>
            public SdkMessageProcessingStepImage SdkMessageProcessingStepImage
            {
                get { return image; }
                set { image = value; }
            }
        }

        /// <summary>
        /// Container of plugin information, used to pass information about assemblies to be registered
        /// </summary>
        public class PluginInfoContainer
        {
            private string _path;
            private string _friendlyName;
            private string _description;
            private string _registeredTypeFullName;
            private Guid _guid;
            private List<PluginStepInfoContainer> _steps;
            /// <summary>
            /// Default constructor
            /// </summary>
            public PluginInfoContainer()
            {
                this.Steps = new List<PluginStepInfoContainer>();
            }

            /// <summary>
            /// The path of the plugin being registered
            /// </summary>
            public string Location
            {
                get { return this._path; }
                set { this._path = value; }
            }

            /// <summary>
            /// The friendly name for the plugin being registered
            /// </summary>
            public string PluginFriendlyName
            {
                get { return this._friendlyName; }
                set { this._friendlyName = value; }
            }

            /// <summary>
            /// The description of the plugin 
            /// </summary>
            public string Description
            {
                get { return this._description; }
                set { this._description = value; }
            }

            /// <summary>
            /// The registered type of the plugin
            /// </summary>
            public string RegisteredTypeFullName
            {
                get { return this._registeredTypeFullName; }
                set { this._registeredTypeFullName = value; }
            }

            /// <summary>
            /// The unique identifier associated with the type of plugin
            /// </summary>
            public Guid RegisteredTypeGuid
            {
                get { return this._guid; }
                set { this._guid = value; }
            }

            /// <summary>
            /// The steps to be registered for this plugin
            /// </summary>
            public List<PluginStepInfoContainer> Steps
            {
                get { return this._steps; }
                private set { this._steps = value; }
            }       
        }

        /// <summary>
        /// Input for one step to register, with defaults: synchronous post operation Create, rank
        /// 1, parent invocation only and no image.
        /// </summary>
        public class PluginStepInfoContainer
        {
            internal List<string> _attributes;

            private string entityName;
            private eRegisterImageType imageType;
            private eRegisterForMessageName message;
            private eStepStage stage;
            private string imageName;
            private string description;
            private eStepMode mode;
            private int rank;
            private eInvocationSource invocationSource;                       
            /// <summary>
            /// Default constructor
            /// </summary>
            public PluginStepInfoContainer()
            {
                this.Stage = eStepStage.PostInsideTransaction;
                this.ImageType = eRegisterImageType.NoImage;
                this.Message = eRegisterForMessageName.Create;
                this.Mode = eStepMode.synchronous;
                this.InvocationSource = eInvocationSource.Parent;
                this.Rank = 1;
            }

            /// <summary>
            /// The name of the entity to register for
            /// </summary>
            public string EntityName
            {
                get { return this.entityName; }
                set { this.entityName = value; }
            }

            /// <summary>
            /// The type of image to register for this step
            /// </summary>
            public eRegisterImageType ImageType
            {
                get { return this.imageType; }
                set { this.imageType = value; }
            }

            /// <summary>
            /// The message to register for
            /// </summary>
            public eRegisterForMessageName Message
            {
                get { return this.message; }
                set { this.message = value; }
            }

            /// <summary>
            /// The stage in the execution pipeline to fire the plug-in.
            /// <para>a valid value for the Stage property is 0, 10, 20, 30, 40, 50</para>
            /// </summary>
            public eStepStage Stage
            {
                get { return this.stage; }
                set { this.stage = value; }
            }

            /// <summary>
            /// The name to give the image
            /// </summary>
            public string ImageName
            {
                get { return this.imageName; }
                set { this.imageName = value; }
            }

            /// <summary>
            /// The description of this plugin step
            /// </summary>
            public string Description
            {
                get { return this.description; }
                set { this.description = value; }
            }

            /// <summary>
            /// Whether the step should run synchronously (true) or asynchronously (false)
            /// </summary>
            public eStepMode Mode
            {
                get { return this.mode; }
                set { this.mode = value; }
            }

            /// <summary>
            /// Get or set the value to sort the step execution (lower first)
            /// </summary>
            public int Rank
            {
                get{ return this.rank; }
                set { this.rank = value;}
            }         

            /// <summary>
            /// Used to filter out child pipeline executions
            /// </summary>
            public eInvocationSource InvocationSource
            {
                get { return this.invocationSource; }
                set { this.invocationSource = value; }
            }

            /// <summary>
            /// The attributes to register this step for only running if modified
            /// </summary>
            public List<string> Attributes
            {
                // The list is created on first read, so it is never null for callers.
                get { if (this._attributes == null){ this._attributes = new List<string>();}return this._attributes; }
            }

            public bool Verify()
            {
                // A Create message has no record before it runs, so a PreImage is rejected;
                // likewise a Delete leaves no record to give a PostImage.
                if ((this.Message & eRegisterForMessageName.Create) == eRegisterForMessageName.Create)
                {
                    if(this.ImageType == eRegisterImageType.PreImage)
                    {
                        return false;
                    }
                }

                if ((this.Message & eRegisterForMessageName.Delete) == eRegisterForMessageName.Delete)
                {
                    if(this.ImageType == eRegisterImageType.PostImage)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Container for PluginStep and respective PluginImages, for registration purposes
        /// Not to be used outside of PluginRegistration.cs
        /// </summary>
        public class PluginStepStructure
        {
            private SdkMessageProcessingStep sdkMessageProcessingStep;
            private List<PluginImageStructure> pluginStepImages;

            /// <summary>
            /// Initializes the class
            /// </summary>
            public PluginStepStructure()
            {
                this.PluginStepImages = new List<PluginImageStructure>();
            }

            /// <summary>
            /// Defines a plugin step to be registered in CRM
            /// </summary>
            public SdkMessageProcessingStep SdkMessageProcessingStep
            {
                get { return this.sdkMessageProcessingStep; }
                set { this.sdkMessageProcessingStep = value; }
            }

            /// <summary>
            /// The plugin step images
            /// </summary>
            public List<PluginImageStructure> PluginStepImages
            {
                get { return pluginStepImages; }
                set { pluginStepImages = value; }
            }
        }

        /// <summary>
        /// Container for PluginType and respective PluginSteps, for registration purposes
        /// Not to be used outside of PluginRegistration.cs
        /// </summary>
        public class PluginTypeStructure
        {
            private PluginType pluginType;
            private List<PluginStepStructure> pluginSteps;

            /// <summary>
            /// Initializes the class
            /// </summary>
            public PluginTypeStructure()
            {
                this.PluginSteps = new List<PluginStepStructure>();
            }

            /// <summary>
            /// Defines the plugin type for the assembly
            /// </summary>
            public PluginType PluginType
            {
                get { return pluginType; }
                set { pluginType = value; }
            }

            /// <summary>
            /// All plugin steps for this plugin type
            /// </summary>
            public List<PluginStepStructure> PluginSteps
            {
                get { return pluginSteps; }
                set { pluginSteps = value; }
            }
        }
        #endregion

        #region Enumerators
        public enum eIsolationMode
        {
            None = 1,
            SandBox = 2
        }

        public enum ePluginStoreLocation
        {
            Database = 0,
            Disk = 1,
            GAC = 2
        }

        public enum eRegisterImageType
        {
            NoImage = 0,
            PreImage = 1,
            PostImage = 2
        }

        /// <summary>
        /// Values are bit flags, so a step info can combine messages, e.g. Create | Update = 5.
        /// </summary>
        [Flags]
        public enum eRegisterForMessageName
        {
            Create = 1,
            Delete = 2,
            Update = 4,
            Assign = 8,
            Close = 16
        }

        public enum eStepStage
        {
            PreOutsideTransaction = 10,
            PreInsideTransaction = 20,
            PostInsideTransaction = 40,
            PostOutsideTransaction = 50,
        }

        public enum eStepMode
        {
            synchronous = 0,
            asynchronous = 1
        }

        public enum eInvocationSource
        {
            Parent = 0, //Step will only fire if the entity specified is the primary entityname of calling the sdk message
            Child = 1   //Step will fire irrespective of whether or not the entityname specified is the primary entity of the calling sdkmessage (Primary and Related (Child) entity)
        }
        #endregion
    }
}
