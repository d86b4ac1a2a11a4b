/*
 * Gives an entity a view of the solution's SDK message steps. Steps and RetrieveStep filter the
 * shared collection by the entity's name, and CreateOrRetrieveStep delegates to the entity,
 * choosing the no-sandbox variant by the object's runtime type.
 */
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
    public class VirtualSDKMessageSteps
    {
        private CustomizationXMLClasses.Entity m_parentEntity;
        private SDKMessageSteps m_solutionSteps;

        public VirtualSDKMessageSteps(CustomizationXMLClasses.Entity inParentEntity, SDKMessageSteps inSolutionSteps)
        {
            this.m_parentEntity = inParentEntity;
            this.m_solutionSteps = inSolutionSteps;
        }

        public List<SDKMessageStep> Steps
        {
            // Queried again on every read, so the list reflects steps added since the last read.
            get { return this.m_solutionSteps.FindSdkMessageSteps(this.m_parentEntity.Name); }
        }

        public SDKMessageStep CreateOrRetrieveStep(string inPluginName, string inMessageName)
        {
            // Checked at runtime, so constructing the subclass is what selects the no-sandbox
            // path.
            if (this is VirtualSDKMessageStepsNoSandBox)
            {
                return this.m_parentEntity.GetSDKMessageStepNoSandbox(inPluginName, inMessageName);
            }
            else
            {
                return this.m_parentEntity.GetSDKMessageStep(inPluginName, inMessageName);
            }
        }

        public SDKMessageStep RetrieveStep(string inPluginName, string inMessageName)
        {
            // Only looks up an existing step; returns whatever FindSdkMessageStep returns when nothing
            // matches.
            return this.m_solutionSteps.FindSdkMessageStep(this.m_parentEntity.Name, inPluginName, inMessageName);
        }
    }
}

namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
    /// <summary>
    /// The entity's view of the steps registered outside the sandbox; CreateOrRetrieveStep creates
    /// no-sandbox steps for it.
    /// </summary>
    public class VirtualSDKMessageStepsNoSandBox : VirtualSDKMessageSteps
    {
        public VirtualSDKMessageStepsNoSandBox(CustomizationXMLClasses.Entity inParentEntity, SDKMessageSteps inSolutionSteps)
            : base(inParentEntity, inSolutionSteps)
        {
        }
    }
}
