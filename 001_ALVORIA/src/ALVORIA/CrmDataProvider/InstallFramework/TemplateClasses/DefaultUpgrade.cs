using System;
using System.Resources;
using ALVORIA.CrmDataProvider.InstallFramework.Interfaces;
using ALVORIA.CrmDataProvider.InstallFramework.InfoContainer;

using Microsoft.Xrm.Sdk.Discovery;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.InstallFramework.TemplateClasses
{
    /// <summary>
    /// Default Upgrade used for upgrades , including Helper methods such as saving / loading strings
    /// </summary>
    public abstract class DefaultUpgrade : IUpgradeHandler , IOrganizationBrowser
    {
#region Before Upgrade
   
        /// <summary>
        /// This method will be run when the upgrade process starts and returns the container holding the install information.
        /// </summary>
        public abstract DefaultInstallContainer OnApplicationUpgradeStart();

        /// <summary>
        /// This method will be called should you regret the request in case they promp for conitnued may be easier tho !
        /// </summary>
        public bool OnContinueCustomUpgradeActionRequest()
        { return false; }

        /// <summary>
        /// This method will be called after all organizations have been located and the upgrade proess cycled. 
        /// </summary>
        public virtual void OnUpgradeFinished()
        {

        }

        /// <summary>
        /// This method will be run if an organization is found with a completed status. A complete status will allow you to delete the read-only customisation.
        /// </summary>
        /// <param name="inOrganization">The Organizationdetail that was found in the CRM.</param>
        /// <param name="manageConnection">A managed connection should you wish to work against the organization uri.</param>
        public void OnOrganizationFoundForDeletion(OrganizationDetail inOrganization, ManagedConnection manageConnection)
        {

        }

        /// <summary>
        /// This method will be run per org before looking for solutions.
        /// </summary>
        /// <param name="inOrganization">The Organizationdetail that was found in the CRM.</param>
        /// <param name="inSettingsEntity">The Entity that was already found, browse these to know what the value is called that you are looking for.</param>
        public virtual void OnOrganizationHasSettings(OrganizationDetail inOrganization, SettingsEntity inSettingsEntity)
        {
        }

        /// <summary>
        /// This method will be run per org before looking for solutions.
        /// </summary>
        /// <param name="inOrganization">The Organizationdetail that was found in the CRM.</param>
        /// <param name="inSVI">The solution version info that was found and retrieved within the framework.</param>
        public virtual void OnSolutionVersionInfo(OrganizationDetail inOrganization, SolutionVersionInfo inSVI)
        {
        }

        /// <summary>
        /// This method will be called should you regret the request in case they promp for conitnued may be easier tho ! 
        /// </summary>
        public bool OnContinueOrganizationCreateSettingsRequest(OrganizationDetail inOrganization)
        { return false; }

        /// <summary>
        /// This method will be run after the settings could not be found. The idea behind this method is to give you the opportunity to create settings for the organization.
        /// </summary>
        /// <param name="inOrganization">The Organizationdetail that was found in the CRM.</param>
        /// <param name="inSettingsEntity">The entity that was created.</param>
        public void OnOrganizationSettingsCreated(OrganizationDetail inOrganization, SettingsEntity inSettingsEntity)
        {
        }

        /// <summary>
        /// This method will be called if no organizations where found. This is asuming the searching of organizations wherre done with the ListKnown returns orgs.
        /// </summary>
        public void NoOrganizationsFound() { }

        /// <summary>
        /// This method will be called should you regret the request in case they promp for conitnued may be easier tho ! 
        /// Default return is true
        /// </summary>
        public  Boolean OnContinueVerifySolutionsForOrganisation(OrganizationDetail inOrganization) { return true; }
#endregion

#region IIS Installation

        /// <summary>
        /// This method is used when a webpage is being created , note must use ALVORIA.CrmDataProvider.Forms for standard dialog forms (these forms allow translation)
        /// </summary>
        /// <param name="currentSite">The site that is going to be created.</param>
        /// <returns>True to continue the site installation, otherwise false.</returns>
        public virtual bool OnContinueIISSiteInstallation(IISSiteCreationContainer currentSite)
        {
            // Default declines IIS site installation; subclasses must override to allow it.
            return false;
        }

        /// <summary>
        /// This method is invoked whenever a web site is going to be installed or configured on IIS, it will ask the user to specify the site port number
        /// </summary>
        /// <returns>Port used when setting up a site on IIS</returns>
        public virtual int OnIISSiteRequestApplicationPort()
        {
            // Shows a port dialog and converts its result to int; the call blocks until the user
            // answers.
            return (int)FrmRequestPort.RequestWebPagePort();
            
        }

#endregion

#region MiscellaneousMethods
        /// <summary>
        ///  This method can be used to save a string in an encoded format. The string could potentially have special chars
        /// </summary>
        /// <param name="inString">The string that you would like to save.</param>
        /// <returns>The encoded string.</returns>
        public  String SaveString(String inString)
        {
            // Base64 encoding keeps special characters intact when stored; it is encoding, not
            // encryption, so the text is recoverable by anyone who reads it.
            return Helper.Base64EncodeDecode.Base64Encode(inString);
        }

        /// <summary>
        ///  This method must be used to load a special string in db, do not load it if you've not saved it with the SaveString() method. 
        /// The method will also convert to the corect special chars.
        /// </summary>
        /// <param name="inString">The string that was saved in DB by the SaveString() method</param>
        /// <returns>The decoded string.</returns>
        public string LoadString(string inString)
        {
            // The input must be output of SaveString; arbitrary text that is not valid Base64 will
            // not decode.
            return Helper.Base64EncodeDecode.Base64Decode(inString);
        }
#endregion
    }
}
