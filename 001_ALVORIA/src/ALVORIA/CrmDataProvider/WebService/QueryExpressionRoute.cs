using System;
using System.Linq.Expressions;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Microsoft.Xrm.Sdk.Query;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Converts fetch XML to a query expression on the server, then runs it and returns the result
    /// set as XML.
    /// </summary>
    public class QueryExpressionRoute: FetchRoute
    {
        #region Declarations and Variables

        private string verb = "query-expression";

        #endregion

        #region Constructors/Finalizers

        /*==================================================
		/* METHOD: public QueryExpressionRoute(...)
		/*
		/* DESCRIPTION: This class is used to convert the 
		/*              fetchXml string into standard
		/*              QueryExpression instance
		/*
		==================================================*/

        public QueryExpressionRoute()
        {
        }

        #endregion

        #region Public Properties and Accessors

        public override string Verb
        {
            get { return this.verb; }
            protected set { this.verb = value; }
        }

        #endregion

        #region Protected Methods

        protected override string ExecuteRoute(string inFetchXml, Func<OrganizationRequest, OrganizationResponse> defaultHandler)
        {
            try
            {
                var clientRequest = new FetchXmlToQueryExpressionRequest()
                {
                    FetchXml = inFetchXml
                };

                // Both server calls go through defaultHandler; without one, the conversion yields
                // nothing and null is returned.
                var clientResponse = defaultHandler == null ? null : defaultHandler(clientRequest);

                // The cast throws if the handler answers with some other response type, and the
                // catch below passes that exception on to the caller.
                var queryCriteria = ((FetchXmlToQueryExpressionResponse)clientResponse)?.Query;

                if (queryCriteria == null)
                    return null;

                var request = new RetrieveMultipleRequest
                {
                    Query = queryCriteria
                };

                var response = defaultHandler == null ? null : defaultHandler(request);


                // Any failure while casting or reading the result is passed on to the caller.
                return ((ResultSet)((RetrieveMultipleResponse)response)?.EntityCollection).OuterXml;
            }
            catch
            {
                throw;
            }

            return null;
        }

        #endregion
    }
}
