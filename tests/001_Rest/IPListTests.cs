namespace Suite.Tests.Rest
{
    using ALVORIA.CrmDataProvider.NetworkIO;
    using Xunit;

    public class IPListTests
    {
        [Fact]
        public void CheckNumber_MatchesAddressesInsideAnAddedNetworkOnly()
        {
            var list = new IPList();
            list.Add("10.1.77.5", "255.255.0.0");
            list.Add("192.168.0.9");

            Assert.True(list.CheckNumber("10.1.200.3"));
            Assert.False(list.CheckNumber("10.2.0.1"));
            Assert.True(list.CheckNumber("192.168.0.9"));
            Assert.False(list.CheckNumber("192.168.0.10"));
        }

        [Fact]
        public void Add_AMaskThatIsNoRunOfLeadingOnesIsIgnored()
        {
            var list = new IPList();
            list.Add("10.0.0.0", "255.0.255.0");

            Assert.False(list.CheckNumber("10.0.0.0"));
        }
    }
}
