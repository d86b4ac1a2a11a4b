using System;
using ALVORIA.CrmDataProvider.WebService;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Entity = Microsoft.Xrm.Sdk.Entity;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using Xunit;

namespace Suite.Tests.Connection
{
    public class QueryExpressionRouteTests
    {
        [Fact]
        public void Fetch_through_the_query_expression_route_answers_the_records_as_a_resultset()
        {
            var id = Guid.NewGuid();
            var account = new Entity("account") { ["name"] = "Contoso", ["primarycontactid"] = new EntityReference("contact", id) };
            Func<OrganizationRequest, OrganizationResponse> crm = request =>
            {
                if (request is FetchXmlToQueryExpressionRequest)
                    return new FetchXmlToQueryExpressionResponse { Results = { ["Query"] = new QueryExpression("account") } };
                return new RetrieveMultipleResponse { Results = { ["EntityCollection"] = new EntityCollection { Entities = { account } } } };
            };

            var xml = new QueryExpressionRoute().RouteHandler("<fetch><entity name='account'/></fetch>", crm);

            Assert.Equal("<resultset morerecords=\"0\"><result><name>Contoso</name><primarycontactid>" + id + "</primarycontactid></result></resultset>", xml);
        }

        [Fact]
        public void A_server_that_cannot_convert_the_fetch_gives_no_result()
        {
            Assert.Null(new QueryExpressionRoute().RouteHandler("<fetch/>", request => null));
        }
    }
}
