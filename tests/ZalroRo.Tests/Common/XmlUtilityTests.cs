/*
 * Checks XmlUtility's rewrite of nodes matched by key. Also checks XmlReaderUtility's typed
 * attribute reader, which returns false and the given default when an attribute is missing or does
 * not parse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;
using ZalroRo.Common.Xml;

namespace ZalroRo.Tests.Common
{
    public class XmlUtilityTests
    {
        [Fact]
        public void OverwritesTheMatchingNodeAndReadsItsAttributesBack()
        {
            XElement filter = XElement.Parse("<root><group><item key=\"15\" value=\"42\" drop=\"x\" /></group></root>");
            XElement target = XElement.Parse("<root><group><item key=\"15\" value=\"1\" /><item key=\"16\" value=\"2\" /></group></root>");
            var found = new Dictionary<XAttribute, XElement>();

            // Collects from the filter every node whose key is 15, keyed by that attribute.
            Assert.True(XmlUtility.getNodesWithAttribute(filter, "key", "15", "key", found, null));
            // The asserts below expect item 15 to take value 42 but not the excluded drop
            // attribute, and item 16 to stay as it was.
            Assert.True(XmlUtility.rewriteActionNodes(target, found, "key", "overwrite", 0, null, new List<string> { "drop" }));

            var doc = new XmlDocument();
            doc.LoadXml(target.ToString());
            XmlNodeList items = doc.SelectNodes("root/group/item");
            Assert.Equal(2, items.Count);
            Assert.True(XmlReaderUtility.GetTargetAttribute(items[0], "value", out int value));
            Assert.Equal(42, value);
            Assert.False(XmlReaderUtility.GetTargetAttribute(items[0], "drop", out string dropped, "none"));
            Assert.Equal("none", dropped);
            Assert.True(XmlReaderUtility.GetTargetAttribute(items[1], "value", out int other));
            Assert.Equal(2, other);
        }

        [Fact]
        public void ReaderKeepsTheDefaultWhenAValueDoesNotParse()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<item number=\"abc\" small=\"256\" flag=\"1\" />");

            Assert.False(XmlReaderUtility.GetTargetAttribute(doc.DocumentElement, "number", out int number, 7));
            Assert.Equal(7, number);
            // 256 is out of byte range, one past 255.
            Assert.False(XmlReaderUtility.GetTargetAttribute(doc.DocumentElement, "small", out byte small, 3));
            Assert.Equal(3, small);
            // "1" is not taken as a boolean, so the default false stays.
            Assert.False(XmlReaderUtility.GetTargetAttribute(doc.DocumentElement, "flag", out bool flag, false));
            Assert.False(flag);
        }
    }
}
