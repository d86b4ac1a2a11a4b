using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The programs keep process-wide state (connection, caches, debugger), so the test classes run in
// one fixed order, by name, rather than in a new random order each run.
[assembly: TestCollectionOrderer("Suite.Tests.ByNameCollectionOrderer", "Suite.Tests")]

namespace Suite.Tests
{
    public sealed class ByNameCollectionOrderer : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }
}
