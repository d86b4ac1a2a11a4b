namespace Suite.Tests.LormeLix
{
    using System.Xml;
    using ALVORIA.LormeLix;
    using Xunit;

    public class FetchPagingTests
    {
        private const string Fetch = "<fetch mapping='logical'><entity name='contact'><attribute name='fullname'/></entity></fetch>";

        [Fact]
        public void CreateXml_SetsPageCountAndCookieOnTheFetchRoot()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Helper.CreateXml(Fetch, "<cookie page=\"1\"/>", 2, 50));

            XmlElement root = doc.DocumentElement;
            Assert.Equal("2", root.GetAttribute("page"));
            Assert.Equal("50", root.GetAttribute("count"));
            Assert.Equal("<cookie page=\"1\"/>", root.GetAttribute("paging-cookie"));
            Assert.Equal("fullname", root.SelectSingleNode("entity/attribute/@name").Value);
        }

        [Fact]
        public void CreateXml_WithoutCookie_ReplacesAnExistingPageAndLeavesNoCookie()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Helper.CreateXml("<fetch page='7' count='3'><entity name='contact'/></fetch>", null, 1, 10));

            XmlElement root = doc.DocumentElement;
            Assert.Equal("1", root.GetAttribute("page"));
            Assert.Equal("10", root.GetAttribute("count"));
            Assert.False(root.HasAttribute("paging-cookie"));
            Assert.Single(root.SelectNodes("@page"));
        }
    }
}
