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
        public void A_fetch_of_the_body_of_a_note_is_sent_with_the_note_id_in_place_of_the_body()
        {
            var note = new AnnotationPostProcessingInfo();
            string fetch = "<fetch><entity name='" + note.LogicalName + "'><attribute name='subject'/><attribute name='" + note.BodyField + "'/></entity></fetch>";

            var sent = FetchFiles.PreProcFetch(ref fetch);

            Assert.Equal("<fetch><entity name=\"" + note.LogicalName + "\"><attribute name=\"subject\" /><attribute name=\"" + note.LogicalName + "id\" /></entity></fetch>", sent.Item1);
            Assert.Equal(note.LogicalName + "id", Assert.Single(sent.Item2).AliasedIdFieldName);
        }

        [Fact]
        public void A_server_that_cannot_convert_the_fetch_gives_no_result()
        {
            Assert.Null(new QueryExpressionRoute().RouteHandler("<fetch/>", request => null));
        }
    }
}
