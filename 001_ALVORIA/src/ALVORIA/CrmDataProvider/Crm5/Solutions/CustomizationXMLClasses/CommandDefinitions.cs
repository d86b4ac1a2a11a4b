using ALVORIA.CrmDataProvider.Helper;
using static ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses.RuleDefinitions;
using System.Xml;
using System.Collections.Generic;
namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    /// <summary>
    /// Wraps the CommandDefinitions element of a RibbonDiffXml and keeps a lazily built list of
    /// CommandDefinition wrappers in step with its child nodes.
    /// </summary>
    public class CommandDefinitions
    {
        private RibbonDiffXml baseXml;
        private List<CommandDefinition> m_CommandDefinitions = null;
        private XmlNode commandDefinitionsNode;

        internal CommandDefinitions(RibbonDiffXml inRibbonDiffXml)
        {
            this.baseXml = inRibbonDiffXml;
            // Resolved once at construction, so a CommandDefinitions element added to the diff
            // node later is not picked up by this instance.
            this.commandDefinitionsNode = XmlHelper.FindNode("CommandDefinitions", this.baseXml.ribbonDiffXmlNode().ChildNodes);
        }

        /// <summary>
        /// Gets a reference to the parent <see cref="RibbonDiffXml"/> instance this instance belongs to.
        /// </summary>
        internal RibbonDiffXml GetParentRibbonDiffXml() { return this.baseXml; }

        /// <summary>
        /// Gets the underlying <see cref="XmlNode"/> for the <b>CommandDefinitions</b> element.
        /// </summary>
        internal XmlNode GetCommandDefinitionsNode() { return this.commandDefinitionsNode; }

        /// <summary>
        /// The collection of <see cref="CommandDefinition"/> instances.
        /// </summary>
        public List<CommandDefinition> CommandDefinitionItems
        {
            get
            {
                // The list is built on first use and reused until a create call resets it to null;
                // edits made directly to the XML are not seen until then.
                if (this.m_CommandDefinitions == null)
                {
                    this.m_CommandDefinitions = new List<CommandDefinition>();

                    // Every child node gets a wrapper, including comments or whitespace nodes if
                    // the document keeps them.
                    foreach (XmlNode itemChild in this.commandDefinitionsNode.ChildNodes)
                    {
                        var cmdDef = new CommandDefinition(this, itemChild);
                        this.m_CommandDefinitions.Add(cmdDef);
                    }
                }

                return this.m_CommandDefinitions;
            }
        }

        /// <summary>
        /// Finds the specified <see cref="CommandDefinition"/> instance in the <see cref="CommandDefinition"/> collection.
        /// </summary>
        /// <param name="inCommandID">The ID of the command definition to find.</param>
        /// <returns>A <see cref="CommandDefinition"/> instance if found, or <see langword="null"/> if not found.</returns>
        public CommandDefinition FindCommandDefinition(string inCommandID)
        {
            // Linear, case-sensitive match on Id; the first match wins if duplicate ids exist.
            foreach (CommandDefinition commandDefinitionElement in this.CommandDefinitionItems)
            {
                if (commandDefinitionElement.Id == inCommandID)
                    return commandDefinitionElement;
            }

            return null;
        }

        /// <summary>
        /// Creates a new <see cref="CommandDefinition"/> instance in the <see cref="CommandDefinition"/>
        /// collection.
        /// </summary>
        /// <param name="inCommandID">The ID of the action to create.</param>
        /// <returns>The new <see cref="CommandDefinition"/>.</returns>
        public CommandDefinition CreateCommandDefinition(string inCommandID, eEnableRoles enableRules, eDisplayRoles displayRules)
        {
            // check for an existing element first

            var cmdDef = this.FindCommandDefinition(inCommandID);

            // An existing definition with the same id is removed before creating, so after the
            // call there is exactly one node for that id and its old rules are lost.
            if (cmdDef != null)
            {
                // Remove the existing element so we can re-create it.

                cmdDef.Delete();
                cmdDef = null;
            }

            // Create the command element

            cmdDef = CommandDefinition.Create(inCommandID, this, enableRules, displayRules);
            // Dropping the cache makes the next read rebuild from XML, which includes the new node
            // and excludes the removed one.
            this.m_CommandDefinitions = null; // tell the collection to refresh

            // return the element.
            return cmdDef;
        }

        /// <summary>
        /// Creates the command node.
        /// </summary>
        /// <param name="inCommandID">The in command ID.</param>
        internal CommandDefinition CreateCommandNode(string inCommandID)
        {
            // Same replace-then-create behaviour as CreateCommandDefinition, but with no enable or
            // display restrictions.
            var cmdDef = this.FindCommandDefinition(inCommandID);

            if (cmdDef != null)
            {
                // Remove the existing element so we can re-create it.

                cmdDef.Delete();
                cmdDef = null;
            }

            // Create the command element

            cmdDef = CommandDefinition.Create(inCommandID, this, eEnableRoles.NoRestrictions, eDisplayRoles.NoRestrictions);
            this.m_CommandDefinitions = null; // tell the collection to refresh

            // return the element.
            return cmdDef;
        }

        /// <summary>
        /// Removes the specified command definition from the collection.
        /// </summary>
        /// <param name="command">The command to remove from this collection.</param>
        /// <returns><see langword="true"/> if the command definition was successfully removed from the collection.</returns>
        internal bool RemoveCommandDefinition(CommandDefinition command)
        {
            // Removes the node first, then the wrapper; a cache dropped by a create is rebuilt
            // from the XML here, which no longer holds the removed node.
            GetCommandDefinitionsNode().RemoveChild(command.GetXMLNode());
            this.CommandDefinitionItems.Remove(command);
            return true;
        }
    }
}
