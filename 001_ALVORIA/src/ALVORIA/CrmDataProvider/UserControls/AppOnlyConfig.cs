/*
 * Holds a set of configuration values as plain get/set properties over private fields, with no
 * validation, logic or shared state of its own.
 */
using System;
using SP = Microsoft.SharePoint;
using Microsoft.Xrm.Sdk;
using Microsoft.SharePoint.Client;
using System.Runtime.Serialization.Json;
using System.Timers;
using System.Net.Http;
namespace ALVORIA.CrmDataProvider.UserControls
{
    public class AppOnlyConfig
    {
        /// <summary>
        /// ConfigurationState starts as consent, the first member and the default value 0, until a
        /// caller assigns cancel.
        /// </summary>
        public  enum eState { consent, cancel };
        private eState configurationState;
        public  eState ConfigurationState
            { get { return configurationState; } set { configurationState = value; } }
        /// <summary>
        /// TenantID is Guid.Empty until it is assigned.
        /// </summary>
        private Guid tenantID;
        public Guid TenantID
            { get { return tenantID; } set { tenantID = value; } }
        /// <summary>
        /// All four string properties start as null, and nothing here checks or trims them.
        /// </summary>
        private string fallBackLibrary;
        public string FallBackLibrary
            { get { return fallBackLibrary; } set { fallBackLibrary = value; } }
        private string configuration;
        public string Configuration
            { get { return configuration; } set { configuration = value; } }
        private string serverRelativePath;
        public string ServerRelativePath
            { get { return serverRelativePath; } set { serverRelativePath = value; } }
        private string contextUri;
        public string ContextUri
            { get { return contextUri; } set { contextUri = value; } }
    }
}
