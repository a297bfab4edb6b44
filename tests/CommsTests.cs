/*
 * Tests message templates and document data sources on small fixed data. People builds a
 * two-record ADODB recordset from a DataTable, and most tests wrap it with getDocumentDataSource
 * and move to a record before resolving. Template tests check %Field% tokens, missing fields,
 * attachment masks and XSLT templates. The data-source tests check Reset, MoveNext and getValue by
 * name and by number over a recordset and an XML document. A theory checks phone numbers against
 * country codes.
 */
using System.Data;
using ADODB;
using AlteTor.Common;
using AlteTor.Comms;
using Xunit;

namespace AlteTor.Tests
{
    public class CommsTests
    {
        /// <summary>
        /// Records come in order, Ann then Bob, and the tests rely on that: two MoveNext calls
        /// after Reset land on Bob.
        /// </summary>
        internal static Recordset People()
        {
            var t = new DataTable();
            t.Columns.Add("Name");
            t.Columns.Add("Phone");
            t.Rows.Add("Ann", "0412 345 678");
            t.Rows.Add("Bob", "+61 400 000 001");
            return new Recordset(t);
        }

        [Fact]
        public void Template_ResolvesPercentTokensFromTheCurrentRecord()
        {
            var template = new StandardMessageTemplate { To = "%Phone%", Subject = "Hi %Name%", Body = "Dear %Name%, call %Phone%. 10% off" };
            var ds = DocumentDataSource.getDocumentDataSource(People());
            ds.Reset();
            ds.MoveNext();
            ds.MoveNext();
            StandardMessage m = template.ResolveTokens(ds);
            // The 10% has no closing %, so it stays as written rather than being read as a token.
            Assert.Equal("Dear Bob, call +61 400 000 001. 10% off", m.Body);
            Assert.Equal("Hi Bob", m.Subject);
            Assert.Equal("+61 400 000 001", m.To);
        }

        [Fact]
        public void Template_ThrowsOnAMissingField()
        {
            // Nope names no column of People, so ResolveTokens must throw; any exception type
            // passes.
            var template = new StandardMessageTemplate { Body = "%Nope%" };
            var ds = DocumentDataSource.getDocumentDataSource(People());
            ds.MoveNext();
            Assert.ThrowsAny<System.Exception>(() => template.ResolveTokens(ds));
        }

        /// <summary>
        /// Worked cases: with AU, 0412 345 678 loses its spaces and leading 0 and gains 61, giving
        /// 61412345678; a number with + keeps its own code 44; one already starting 61 is
        /// unchanged; AT adds 43 and GB adds 44.
        /// </summary>
        [Theory]
        [InlineData("0412 345 678", "AU", "61412345678")]
        [InlineData("+44 (20) 7946-0000", "AU", "442079460000")]
        [InlineData("61412345678", "AU", "61412345678")]
        [InlineData("06 123 4567", "AT", "4361234567")]
        [InlineData("020 7946 0000", "GB", "442079460000")]
        public void CleanPhoneNumber_AddsTheCountryPrefix(string raw, string country, string expected)
        {
            Assert.Equal(expected, new StandardMessage().CleanPhoneNumber(raw, country));
        }

        [Fact]
        public void DataSources_ReadEveryRecordOnEachPass()
        {
            var ds = new AlteTor.COMProxy.Common.ComFactory().getDocumentDataSource(People());
            // The loop runs twice, so Reset must rewind the source fully each time.
            for (int pass = 0; pass < 2; pass++)
            {
                var names = new System.Collections.Generic.List<object>();
                ds.Reset();
                while (ds.MoveNext())
                    names.Add(ds.getValue("Name") + "/" + ds.getValue(2));
                Assert.Equal(new object[] { "Ann/0412 345 678", "Bob/+61 400 000 001" }, names);
            }
            Assert.Equal(2, ds.Count);
            var xml = new System.Xml.XmlDocument();
            // The third p has no name or phone child, only the text Cy.
            xml.LoadXml("<?xml version=\"1.0\"?><people><p id=\"1\"><name>Ann</name><phone>0412</phone></p><p id=\"2\"><name>Bob</name><phone>0413</phone></p><p id=\"3\">Cy</p></people>");
            var xs = DocumentDataSource.getDocumentDataSource(xml);
            var read = new System.Collections.Generic.List<object>();
            xs.Reset();
            while (xs.MoveNext())
                read.Add(xs.getValue("@id") + "/" + xs.getValue("name") + "/" + xs.getValue(1) + "/" + xs.getValue(0));
            Assert.Equal(new object[] { "1/Ann/0412/Ann", "2/Bob/0413/Bob", "3///Cy" }, read);
        }

        [Fact]
        public void EmptyRecordsetSource_HasNoRecords()
        {
            var t = new DataTable();
            t.Columns.Add("Name");
            var ds = DocumentDataSource.getDocumentDataSource(new Recordset(t));
            ds.Reset();
            Assert.False(ds.MoveNext());
            // A plain string is no supported source, so the factory returns null instead of
            // throwing.
            Assert.Null(DocumentDataSource.getDocumentDataSource("not a recordset"));
        }

        [Fact]
        public void Template_HandsOnTheAttachmentsItsMaskFinds()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString());
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dir, "docs"));
            foreach (var f in new[] { "a.pdf", "b.doc", "docs/c.txt" })
                System.IO.File.WriteAllText(System.IO.Path.Combine(dir, f), f);
            // The mask holds ;-separated patterns relative to BaseFolder, one reaching into docs;
            // b.doc matches neither, so only a.pdf and c.txt should come back.
            var template = new StandardMessageTemplate { Body = "x", BaseFolder = dir, AttachmentMask = "*.pdf;docs\\*.txt" };
            var ds = DocumentDataSource.getDocumentDataSource(People());
            ds.MoveNext();
            var names = System.Linq.Enumerable.Select(template.ResolveTokens(ds).Attachments, System.IO.Path.GetFileName);
            // Names are sorted before comparing, so the test does not depend on the order of
            // Attachments.
            Assert.Equal(new[] { "a.pdf", "c.txt" }, System.Linq.Enumerable.OrderBy(names, n => n));
            System.IO.Directory.Delete(dir, true);
        }

        [Fact]
        public void XsltTemplate_TransformsAnXmlDataSource()
        {
            string xsl(string body) => "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/><xsl:template match=\"/\">" + body + "</xsl:template></xsl:stylesheet>";
            // With TemplateFormat 1, To, Subject and Body are each XSLT stylesheets run over the
            // XML document; xsl wraps a body in a text-output stylesheet matching the root.
            var template = new StandardMessageTemplate { TemplateFormat = 1, To = xsl("<xsl:value-of select=\"//p[1]/@phone\"/>"),
                Subject = xsl("Hello"), Body = xsl("<xsl:for-each select=\"//p\"><xsl:value-of select=\"@name\"/>;</xsl:for-each>") };
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml("<people><p name=\"Ann\" phone=\"0412\"/><p name=\"Bob\" phone=\"0413\"/></people>");
            // No MoveNext comes first because the stylesheets read the whole document: //p[1]
            // gives Ann's phone, and the for-each lists both names, each followed by ;.
            StandardMessage m = ((IStandardMessageTemplate)template).Resolve(DocumentDataSource.getDocumentDataSource(xml));
            Assert.Equal("Ann;Bob;", m.Body);
            Assert.Equal("0412", m.To);
        }
    }
}
