/*
 * Tests the XmlDocument extensions. SetXMLValue creates missing elements, and a trailing "[]"
 * appends a sibling on each call. GetXMLValue falls back to the default only for an absent
 * element. SetXMLAttributeValue overwrites an attribute instead of duplicating it.
 */
using System.Xml;
using DS4Control;
using Xunit;

public class XMLHelperTests
{
    [Fact]
    public void SetXMLValueMakesMissingElementsAndArrayPathsAddSiblings()
    {
        var document = new XmlDocument();
        document.SetXMLValue("/Profile/General/RumbleBoost", "80");
        // Each "[]" call adds another App element instead of replacing the last, so the array
        // reads both values in order.
        document.SetXMLValue("/Profile/Apps/App[]", "first");
        document.SetXMLValue("/Profile/Apps/App[]", "second");

        Assert.Equal("80", document.SelectSingleNode("/Profile/General/RumbleBoost").InnerText);
        Assert.Equal(new[] { "first", "second" }, document.GetXMLValueArray("/Profile/Apps/App"));
    }

    [Fact]
    public void GetXMLValueGivesDefaultOnlyForMissingElement()
    {
        var document = new XmlDocument();
        document.SetXMLValue("/Profile/Empty", "");

        // An element that is present with empty text gives "", not the default.
        Assert.Equal("", document.GetXMLValue("/Profile/Empty", "default"));
        Assert.Equal("default", document.GetXMLValue("/Profile/Missing", "default"));
    }

    [Fact]
    public void SetXMLAttributeValueTwiceLeavesOneAttributeWithSecondValue()
    {
        var document = new XmlDocument();
        document.SetXMLAttributeValue("/Profile/Keys/L1", "ScanCode", "False");
        document.SetXMLAttributeValue("/Profile/Keys/L1", "ScanCode", "True");

        XmlNode node = document.SelectSingleNode("/Profile/Keys/L1");
        // A count of one shows the second call replaced the attribute rather than adding another.
        Assert.Equal(1, node.Attributes.Count);
        Assert.Equal("True", document.GetXMLAttributeValue("/Profile/Keys/L1", "ScanCode"));
    }
}
