using System.Collections.Generic;
using CallInfo4CRM.CommonUtilities;
using OutBoundCallConfig.Controller;
using Xunit;

namespace Suite.Tests.Controller
{
    public class CompareConfigTests
    {
        private static SearchEntity E(bool target, params string[] attributes)
        {
            return new SearchEntity { IsSearchTarget = target, SearchAttributes = new List<string>(attributes) };
        }

        [Fact]
        public void CompareConfig_gives_removed_and_added_entities_and_columns()
        {
            var from = new Dictionary<string, SearchEntity> { { "account", E(true, "name", "phone") }, { "lead", E(true, "subject") } };
            var to = new Dictionary<string, SearchEntity> { { "account", E(true, "phone", "fax") }, { "contact", E(false, "email") } };

            var changes = ConfigurationChangerDataManager.GetInstance().CompareConfig(from, to);

            Assert.Equal(new[] { "name" }, changes.entitiesToRemove["account"]);
            Assert.Equal(new[] { "subject" }, changes.entitiesToRemove["lead"]);
            Assert.Equal(new[] { "fax" }, changes.entitiesToAdd["account"]);
            Assert.Equal(new[] { "email" }, changes.entitiesToAdd["contact"]);
            Assert.Equal(2, changes.entitiesToAdd.Count);
        }

        [Fact]
        public void Default_entity_mode_adds_only_search_targets()
        {
            var from = new Dictionary<string, SearchEntity> { { "account", E(false, "name") } };
            var to = new Dictionary<string, SearchEntity> { { "account", E(false, "name", "fax") }, { "contact", E(false, "email") }, { "lead", E(true, "subject") } };

            var changes = ConfigurationChangerDataManager.GetInstance().CompareConfig(from, to, true);

            Assert.Equal(new[] { "lead" }, changes.entitiesToAdd.Keys);
            Assert.Empty(changes.entitiesToRemove);
        }

        [Fact]
        public void Same_configuration_gives_an_empty_change_set()
        {
            var config = new Dictionary<string, SearchEntity> { { "account", E(true, "name") } };
            var changes = ConfigurationChangerDataManager.GetInstance().CompareConfig(config, config);
            Assert.Empty(changes.entitiesToAdd);
            Assert.Empty(changes.entitiesToRemove);
        }
    }
}
