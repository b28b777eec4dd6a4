/*
 * Checks that the delimited, SDF, XML and Excel readers turn sample files into the expected
 * tables. Each test builds a script from Head plus a Type line and column mappings, runs it
 * through Engine.Run, and compares the rows joined with '|'. The XML2 to XML4 tests share the
 * Vouchers sample and the Levels mappings. In these, a first-level Voucher element gives values to
 * the rows made from its second-level Row elements.
 */
using System.IO;
using System.Text;
using Elravik.Import;
using Xunit;
using static Elravik.Tests.Engine;

namespace Elravik.Tests
{
    public class FileImportTests
    {
        [Fact]
        public void DelimitedWithHeaderAndWrapper()
        {
            // HeaderInLine 1 keeps the header line out of the rows. The wrapper keeps "Cash;
            // petty" as one field, so Amount is still the third field. The blank line gives no
            // row, so two rows are imported, and only mapped fields become columns.
            var result = Run(Head + "Type: Delimited\nDelimiter: ;\nWrapper: \"\nHeaderInLine: 1\n[1] [Account]\n[3] [Amount]\n",
                "Account;Text;Amount\n1000;\"Cash; petty\";12.50\n\n2000;Bank;-7\n");

            Assert.Equal(ImportResult.Status.Done, result.StatusValue);
            Assert.Equal(new[] { "Account", "Amount" }, Columns(result));
            Assert.Equal(new[] { "1000|12.50", "2000|-7" }, Rows(result));
            Assert.Equal(2, result.ImportedRowsCount);
        }

        [Fact]
        public void DelimitedWithoutWrapperLine()
        {
            // Without a Wrapper line, plain comma-separated fields are still read.
            var result = Run(Head + "Type: Delimited\nDelimiter: ,\n[1] [Account]\n[2] [Amount]\n", "1000,5\n2000,6\n");

            Assert.Equal(new[] { "1000|5", "2000|6" }, Rows(result));
        }

        [Fact]
        public void SdfReadsFixedWidthColumns()
        {
            // Column lines give start and length. The second line has only nine characters, so
            // Amount takes what is left from index 4, and Code, which starts past the end, comes
            // back empty instead of failing. The padding blanks around 12.5 and -7 do not reach
            // the result.
            var result = Run(Head + "Type: SDF\n[0, 4] [Account]\n[4, 6] [Amount]\n[10, 3] [Code]\n", "1000  12.5AB\n2000   -7\n");

            Assert.Equal(new[] { "1000|12.5|AB", "2000|-7|" }, Rows(result));
        }

        // Indented, one element a line, as XML2 needs: it reads a value with
        // ReadElementContentAsString, which moves its reader on to the next node.
        const string Vouchers = "<?xml version=\"1.0\"?>\n<Vouchers>\n <Voucher>\n  <No>7</No>\n" +
            "  <Row>\n   <Account>1000</Account>\n   <Amount>5</Amount>\n  </Row>\n  <Row>\n   <Account>2000</Account>\n   <Amount>-5</Amount>\n  </Row>\n" +
            " </Voucher>\n <Voucher>\n  <No>8</No>\n  <Row>\n   <Account>3000</Account>\n   <Amount>1</Amount>\n  </Row>\n </Voucher>\n</Vouchers>\n";

        const string Levels = "#XMLFirstLevelElement('<Voucher>')\n#XMLSecondLevelElement('<Row>')\n" +
            "[1] [VoucherNo] [XMLElement('1','<No>','')]\n[2] [Account] [XMLElement('2','<Account>','')]\n[3] [Amount] [XMLElement('2','<Amount>','')]\n";

        [Fact]
        public void XmlFlattensElementsToTagAndValueLines()
        {
            // With no level lines, each element that holds text gives a row with its tag in column
            // 1 and its text in column 2. The checks take elements from both vouchers.
            var result = Run(Head + "Type: XML\n[1] [Tag]\n[2] [Value]\n", Vouchers);

            Assert.Equal(ImportResult.Status.Done, result.StatusValue);
            Assert.Contains("Account|1000", Rows(result));
            Assert.Contains("Amount|-5", Rows(result));
            Assert.Contains("No|8", Rows(result));
        }

        [Fact]
        public void XmlTakesOffAllLeadingBlanks()
        {
            // Cleaning is off here (last argument false), so the blanks and tabs before long text
            // are removed by the XML reading itself.
            var result = Run(Head + "Type: XML\n[1] [Tag]\n[2] [Value]\n", Encoding.UTF8.GetBytes("<a>\n    <d>\n\t\t  long text\n    </d>\n</a>\n"), "x.xml", false);

            Assert.Contains("d|long text", Rows(result));
        }

        /// <summary>
        /// Maps only the voucher number; each test adds its own second-level columns.
        /// </summary>
        const string FirstLevel = "#XMLFirstLevelElement('<Voucher>')\n#XMLSecondLevelElement('<Row>')\n[1] [VoucherNo] [XMLElement('1','<No>','')]\n";
        const string TextRows = "<Vouchers>\n <Voucher>\n  <No>7 &amp; 8</No>\n  <Row>a &lt; b</Row>\n  <Row>c</Row>\n </Voucher>\n</Vouchers>\n";

        [Fact]
        public void Xml2GivesEachSecondLevelElementOneRow()
        {
            // Text-only rows, the last one too; escaped text comes decoded.
            var text = Run(Head + "Type: XML2\n" + FirstLevel + "[2] [Text] [XMLElement('2','<Row>','')]\n", TextRows);
            // The last column counts vouchers: it is 1 here, where there is one voucher, and 1 and
            // 2 in the tests on Vouchers.
            Assert.Equal(new[] { "7 & 8|a < b|1", "7 & 8|c|1" }, Rows(text));

            // A row with text but only an attribute mapped, then a self-closing row.
            var attributes = Run(Head + "Type: XML2\n" + FirstLevel + "[2] [Account] [XMLElement('2','<Row>','account')]\n[3] [Amount] [XMLElement('2','<Row>','amount')]\n",
                "<Vouchers>\n <Voucher>\n  <No>7</No>\n  <Row account=\"1000\">x</Row>\n  <Row account=\"2000\" amount=\"5\"/>\n </Voucher>\n</Vouchers>\n");
            // The first Row's text x is not mapped and does not appear, and its missing amount
            // attribute leaves an empty field. The self-closing Row still gives a full row.
            Assert.Equal(new[] { "7|1000||1", "7|2000|5|1" }, Rows(attributes));
        }

        [Theory]
        [InlineData("XML2")]
        [InlineData("XML3")]
        public void OnlyFirstLevelColumnsGiveARowPerSecondLevelElement(string type)
        {
            var result = Run(Head + "Type: " + type + "\n" + FirstLevel, TextRows);

            // With no second-level column mapped, each of the two Row elements still gives a row
            // holding the voucher number and the counter.
            Assert.Equal(new[] { "7 & 8|1", "7 & 8|1" }, Rows(result));
        }

        [Fact]
        public void Xml3ClearsFirstLevelValuesOfAGroupWithoutRows()
        {
            var result = Run(Head + "Type: XML3\n" + FirstLevel + "[2] [Ref] [XMLElement('1','<Ref>','')]\n[3] [Account] [XMLElement('2','<Account>','')]\n",
                "<Vouchers>\n <Voucher>\n  <No>7</No>\n  <Ref>R7</Ref>\n </Voucher>\n <Voucher>\n  <No>8</No>\n  <Row>\n   <Account>1</Account>\n  </Row>\n </Voucher>\n</Vouchers>\n");

            // Voucher 7 has no Row and gives no row, and its Ref R7 is not carried over. Voucher
            // 8's row therefore has an empty Ref and counter 2.
            Assert.Equal(new[] { "8||1|2" }, Rows(result));
        }

        [Fact]
        public void Xml2CopiesFirstLevelValuesOntoSecondLevelRows()
        {
            var result = Run(Head + "Type: XML2\n" + Levels, Vouchers);

            Assert.Equal(ImportResult.Status.Done, result.StatusValue);
            // Voucher 7's two rows and voucher 8's one row each repeat their voucher number, with
            // counter 1 or 2 at the end.
            Assert.Equal(new[] { "7|1000|5|1", "7|2000|-5|1", "8|3000|1|2" }, Rows(result));
        }

        [Fact]
        public void Xml3CopiesFirstLevelValuesOntoSecondLevelRows()
        {
            var result = Run(Head + "Type: XML3\n" + Levels, Vouchers);

            Assert.Equal(ImportResult.Status.Done, result.StatusValue);
            // XML3 gives the same rows as XML2 for this sample.
            Assert.Equal(new[] { "7|1000|5|1", "7|2000|-5|1", "8|3000|1|2" }, Rows(result));
        }

        [Fact]
        public void Xml4MergesThreeLevels()
        {
            // Only the first row's amount element is exactly <Amount>5</Amount>; -5 and 1 do not
            // match. So only that row gets a Dim with Project P1.
            string xml = Vouchers.Replace("<Amount>5</Amount>\n", "<Amount>5</Amount>\n<Dim><Project>P1</Project></Dim>\n");
            var result = Run(Head + "Type: XML4\n" + Levels + "#XMLThirdLevelElement('<Dim>')\n[4] [Project] [XMLElement('3','<Project>','')]\n", xml);

            Assert.Equal(ImportResult.Status.Done, result.StatusValue);
            // XML4 puts an extra column first, which is 2 in every row here, and rows without a
            // Dim get an empty Project.
            Assert.Equal(new[] { "2|7|1000|5|P1", "2|7|2000|-5|", "2|8|3000|1|" }, Rows(result));
        }

        [Fact]
        public void Xml4JoinsTheNonEmptyValuesOfEveryChildWithoutAmounts()
        {
            // One Row with repeated children: two Refs, three Dims (one with an empty Project and
            // no code), and three Tags, one of them empty.
            string xml = "<Vouchers>\n <Voucher>\n  <No>7</No>\n  <Row>\n   <Account>1000</Account>\n   <Ref no=\"R1\"/>\n   <Ref kind=\"x\"/>\n" +
                "   <Dim code=\"A\"><Project>P1</Project><Tag>t1</Tag><Tag></Tag><Tag>t3</Tag></Dim>\n   <Dim><Project></Project></Dim>\n   <Dim code=\"C\"><Project>P3</Project></Dim>\n" +
                "  </Row>\n </Voucher>\n</Vouchers>\n";
            var result = Run(Head + "Type: XML4\n" + FirstLevel + "#XMLThirdLevelElement('<Dim>')\n#XMLFourthLevelElement('<Tag>')\n[2] [Account] [XMLElement('2','<Account>','')]\n" +
                "[3] [RefNo] [XMLElement('2','<Ref>','no')]\n[4] [Project] [XMLElement('3','<Project>','')]\n[5] [Code] [XMLElement('3','<Dim>','code')]\n" +
                "[6] [Tag] [XMLElement('4','<Tag>','')]\n", xml);

            Assert.Equal(ImportResult.Status.Done, result.StatusValue);
            // The result is a single row. Repeated values become extra columns, with only
            // non-empty values and the last one found first: Ref gives R1 only, Project gives P3
            // then P1, Code gives C then A, and Tag gives t3 then t1.
            Assert.Equal(new[] { "2|7|1000|R1|P3|P1|C|A|t3|t1" }, Rows(result));
        }

        [Theory]
        [InlineData("ledger.xlsx")]
        [InlineData("ledger.xls")]
        public void ExcelReadsTheChosenSheetBelowTheHeader(string file)
        {
            // Reads the second sheet of each workbook in the data folder and skips its header
            // line. The .xlsx and .xls files must give the same two rows from columns 1 and 3.
            var result = Run(Head + "Type: Excel\nExcelSheetNr: 2\nHeaderInLine: 1\n[1] [Account]\n[3] [Amount]\n",
                File.ReadAllBytes(Path.Combine("data", file)), file);

            Assert.Equal(ImportResult.Status.Done, result.StatusValue);
            Assert.Equal(new[] { "1000|12.5", "2000|-7" }, Rows(result));
        }
    }
}
