/*
 * These tests call MainService's matching and text helpers directly, without starting the service:
 * wildcard matching, TYPE#ID inclusion and exclusion lists, type-code stripping, XPath values read
 * from a file, macro expansion, and the "null" string. The list and XPath tests read files under
 * ServiceRun.Home. The macro test sets the static InstallDir and sGUID, and these stay set for any
 * later code in the process.
 */
namespace Garvanex.WebEdi.Vans.Transfer.Service.Tests
{
    using System.IO;
    using System.Xml.XPath;
    using Xunit;

    public class RuleTests
    {
        [Theory]
        [InlineData("ACME", "*", true)]
        [InlineData("XABY", "*AB*", true)]
        [InlineData("XAY", "*AB*", false)]
        [InlineData("XAB", "*AB", true)]
        [InlineData("ABX", "*AB", false)]
        [InlineData("ABX", "AB*", true)]
        [InlineData("XAB", "AB*", false)]
        [InlineData("acme", "ACME", true)]
        [InlineData("ACME", "ACMEX", false)]
        [InlineData("AXB", "A*B", false)]
        public void MatchWildStringsHonoursLeadingAndTrailingStars(string Element, string Wild, bool Matches)
        {
            // From the data, matching ignores case ("acme" matches "ACME"). A star counts only at
            // an end: "A*B" does not match "AXB". Without stars the whole string must be equal, so
            // "ACME" does not match "ACMEX".
            Assert.Equal(Matches, MainService.MatchWildStrings(Element, Wild));
        }

        [Fact]
        public void ListsMatchTypeAndIdSeparately()
        {
            // The same file supplies both the inclusion list and the exclusion list.
            string list = Path.Combine(ServiceRun.Home, "System", "data", "include.txt");

            Assert.Equal(new[] { "ZZ#ACME", "ZZ#BAD*" }, MainService.GetInclusionList(list));
            // "zz#badco" is found in the exclusion list even though it is lower case.
            Assert.True(MainService.CompareListElement("zz#badco", MainService.GetExclusionList(list)));
            // The type is compared on its own: "01#ACME" fails although ACME is listed under type
            // ZZ.
            Assert.False(MainService.CompareListElement("01#ACME", MainService.GetInclusionList(list)));
            // Without the '#' separator, "ZZACME" matches no TYPE#ID entry.
            Assert.False(MainService.CompareListElement("ZZACME", MainService.GetInclusionList(list)));
        }

        [Fact]
        public void TypeCodesAreStripped()
        {
            MainService service = new MainService();

            Assert.Equal("ABC", service.StripTypeCode("ZZ:ABC"));
            Assert.Equal("ABC", service.StripTypeCode("ABC"));
            // The type code comes from the part of the second argument before ':' and is removed
            // case-insensitively, so "zz123" becomes "123". "X123" does not start with it and is
            // kept. With no ':' in "ZZ", "ZZ123" is left unchanged.
            Assert.Equal("123", service.StripIDTypeCode("zz123", "ZZ:ABC"));
            Assert.Equal("X123", service.StripIDTypeCode("X123", "ZZ:ABC"));
            Assert.Equal("ZZ123", service.StripIDTypeCode("ZZ123", "ZZ"));
        }

        [Fact]
        public void GetXPathEvaluatesXPathValuesOnTheFile()
        {
            string file = Path.Combine(ServiceRun.Home, "xpath.xml");
            File.WriteAllText(file, "<Order><Line>A</Line><Line>B</Line></Order>");

            // The "xpath:" prefix marks an expression run against the file: a node-set gives the
            // first node's text, "A", and count gives "2". Text without the prefix comes back as
            // it is, and an expression that selects nothing throws.
            Assert.Equal("A", MainService.GetXPath("xpath:/Order/Line", file));
            Assert.Equal("2", MainService.GetXPath("xpath:count(/Order/Line)", file));
            Assert.Equal("plain", MainService.GetXPath("plain", file));
            Assert.Null(MainService.GetXPath(null, file));
            Assert.Throws<XPathException>(() => MainService.GetXPath("xpath:/Order/Missing", file));
        }

        [Fact]
        public void GetMacroExpandsInstallDirGuidAndFileName()
        {
            // These are static, so they stay set after this test.
            MainService.InstallDir = "/opt/vans";
            MainService.sGUID = "1234";

            Assert.Equal("/opt/vans/In/1234", MainService.GetMacro("%InstallDir%/In/%GUID%"));
            // Without a FileInfo, %FileName% stays literal. With /tmp/order.xml it becomes
            // "order.xml", giving "1234-order.xml".
            Assert.Equal("%FileName%", MainService.GetMacro("%FileName%"));
            Assert.Equal("1234-order.xml", MainService.GetMacro("%GUID%-%FileName%", new FileInfo("/tmp/order.xml")));
            Assert.Null(MainService.GetMacro(null));
        }

        [Fact]
        public void SetNullTurnsOnlyLowercaseNullIntoNull()
        {
            // Only the exact lowercase "null" becomes null; "NULL" and "" pass through unchanged.
            Assert.Null(MainService.SetNull("null"));
            Assert.Equal("NULL", MainService.SetNull("NULL"));
            Assert.Equal("", MainService.SetNull(""));
        }
    }
}
