// Stand-in, not the real library (the CRM tooling connector is not served on NuGet): the N:N
// relationships of the in-memory organization service, one for each intersect entity that the
// "metadata" section of the data file names with its two sides, e.g.
// "systemuserroles": { "isintersect": true, "entity1": "systemuser", "entity2": "role" }.
// Associate keeps the rows in that intersect table (see InMemoryOrganizationService.Associate).
using System.Collections.Generic;
using Microsoft.Xrm.Sdk.Metadata;

namespace Microsoft.Xrm.Tooling.Connector
{
    public sealed partial class InMemoryOrganizationService
    {
        private IEnumerable<ManyToManyRelationshipMetadata> ManyToMany(string logicalName)
        {
            foreach (var name in Data.EntityNames)
            {
                string one = (string)Data.Hint(name)?["entity1"], two = (string)Data.Hint(name)?["entity2"];
                if (one == null || two == null || (one != logicalName && two != logicalName)) continue;
                string[] columns = IntersectColumns(one, two);
                yield return new ManyToManyRelationshipMetadata
                {
                    SchemaName = name + "_association",
                    IntersectEntityName = name,
                    Entity1LogicalName = one,
                    Entity2LogicalName = two,
                    Entity1IntersectAttribute = columns[0],
                    Entity2IntersectAttribute = columns[1],
                    MetadataId = new System.Guid(Hash("relationship:" + name)),
                };
            }
        }
    }
}
