/*
 * Checks the column methods of the import script on small semicolon-separated inputs. Most tests
 * go through Import, which runs a Delimited script on content named /in/ledger.csv and fails with
 * the engine's error message unless the import is Done. The other tests look at errors, cancelling
 * and invalid scripts. In the expected rows, methods on a column act left to right, and a column
 * can use values other columns already hold.
 */
using System.Globalization;
using System.Threading;
using Elravik.Import;
using Xunit;
using static Elravik.Tests.Engine;

namespace Elravik.Tests
{
    public class MethodTests
    {
        const string Delimited = Head + "Type: Delimited\nDelimiter: ;\n";

        /// <summary>
        /// The file name gives GetFileName something to return.
        /// </summary>
        static string[] Import(string columns, string content) => Rows(Ok(Run(Delimited + columns, content, "/in/ledger.csv")));

        static ImportResult Ok(ImportResult result)
        {
            // On failure, the message shown is whichever exception message is set.
            Assert.True(result.StatusValue == ImportResult.Status.Done, result.GeneralException?.ExceptionMessage ?? result.MethodException?.ExceptionMessage);
            return result;
        }

        [Fact]
        public void TextMethodsReplaceTrimPadCaseAndCut()
        {
            // Trace: 12-34 loses its dash and is padded to 00001234; cabd becomes cXd, then CXD;
            // 00123xx is trimmed to 123. D takes 3 characters of A from index 2, giving 001. G
            // rewrites B's result CXD to XD-C, and ABC becomes abc, padded with dots to 5.
            var rows = Import(
                "[1] [A] [Replace('-','')] [PadLeft(8,'0')]\n[2] [B] [SReplace('ab','X')] [ToUpper()]\n" +
                "[3] [C] [TrimStart('0')] [TrimEnd('x')]\n[4] [D] [Substring(A, 2, 3)]\n[5] [E] [AddLeft('NO')] [AddRight('!')]\n" +
                "[6] [F] [GetFileName()]\n" + @"[7] [G] [RegEx(B, '^(\w)(\w+)$', '$2-$1')]" + "\n[8] [H] [ToLower()] [PadRight(5,'.')]\n",
                "12-34;cabd;00123xx;;mid;;;ABC\n");

            Assert.Equal(new[] { "00001234|CXD|123|001|NOmid!|ledger.csv|XD-C|abc.." }, rows);
        }

        [Fact]
        public void IndexedAddLeftAndAddRightSkipShortContent()
        {
            // The content 1 is too short for index 2 and length 2 and comes back unchanged, while
            // 1100 gets X before it and Y after it.
            var rows = Import("[1] [A] [AddLeft('X', '00', 2, 2)]\n[2] [B] [AddRight('Y', '00', 2, 2)]\n", "1;1\n1100;1100\n");

            Assert.Equal(new[] { "1|1", "X1100|1100Y" }, rows);
        }

        [Fact]
        public void FormattingAndArithmetic()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture fixes the date and number output; the old culture is put back
            // in finally.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Trace: the period comes out as year and month; 1.234,50 becomes 1234.50; 3 times
                // -2 is -6; 1234.50 / -6 is -205.75; 2.345 rounds to 2.34 to even and to 2.35 away
                // from zero. The date is read with the given pattern and shown in the invariant
                // short form, month first.
                var rows = Import(
                    "[1] [Date] [FormatDate('yyyyMMdd')]\n[2] [Period] [FormatPeriod('dd.MM.yyyy')]\n[3] [Amount] [FormatNumeric(',', '.')]\n" +
                    "[4] [Qty] [Multiply(-2)]\n[5] [Total] [Calculate(Amount, Qty, /)]\n[6] [Even] [Round(Even, 2, 'ToEven')]\n[7] [Away] [Round(Away, 2, 'AwayFromZero')]\n",
                    "20240131;31.01.2024;1.234,50;3;;2.345;2.345\n");

                Assert.Equal(new[] { "01/31/2024|202401|1234.50|-6|-205.75|2.34|2.35" }, rows);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ConditionsIfCompareAndIfITFC()
        {
            // LB12 starts with LB, so Kind is Salary and the NOT EQUAL If leaves it; XX99 gets
            // Other. Compare gives yes only where Account equals Copy, which is read although it
            // is a later column. IfITFC joins Ref and Account only for LB rows. EndIfITFC tests
            // Kind after Kind's methods have run: Sal matches Salary, so only the Other row gets
            // 2000Other.
            var rows = Import(
                "[1] [Ref]\n[2] [Account]\n[3] [Kind] [If(EQUAL, Ref, 0, 2, 'LB', 'Salary')] [If(NOT EQUAL, Ref, 0, 2, 'LB', 'Other')]\n" +
                "[4] [Same] [Compare(EQUAL, Account&Copy, 'yes')]\n[5] [Copy]\n[6] [Joined] [IfITFC(EQUAL, Ref, 0, 2, 'LB', Ref&Account)]\n[7] [Late] [EndIfITFC(NOT EQUAL, Kind, 0, 3, 'Sal', Account&Kind)]\n",
                "LB12;1000;;;1000;;\nXX99;2000;;;2001;;\n");

            Assert.Equal(new[] { "LB12|1000|Salary|yes|1000|LB121000|", "XX99|2000|Other||2001||2000Other" }, rows);
        }

        [Fact]
        public void ExcludeRowAndEndExcludeRow()
        {
            // '&' lists alternatives. Account excludes 9999 and 8888, and Code excludes C1 because
            // its first character is neither A nor B. 0,00 is excluded only by the End variant,
            // which compares after Replace has made it 0.00. Only 1000 remains.
            var rows = Import(
                "[1] [Account] [ExcludeRow(EQUAL, '9999&8888')]\n[2] [Amount] [EndExcludeRow(EQUAL, '0.00')] [Replace(',','.')]\n[3] [Code] [ExcludeRow(NOT EQUAL, 'A&B', 0, 1)]\n",
                "1000;5,00;A1\n9999;1,00;A2\n2000;0,00;B1\n3000;2,00;C1\n8888;3,00;B2\n");

            Assert.Equal(new[] { "1000|5.00|A1" }, rows);
        }

        [Fact]
        public void CollectVariantsCarryValuesBetweenRows()
        {
            // Expected: S keeps the latest H value (001, then 002), and O keeps the first one
            // (001). CollectEOF copies T999 back to the rows up to it and leaves later rows empty.
            // CollectRow gives row 2's Account, 1000, from row 2 on. CollectAndBreak carries the H
            // value through the T row and is empty after it until H002.
            var rows = Import(
                "[1] [Rec]\n[2] [Account]\n[3] [Batch] [Collect(Rec, 1, 4, Rec, 0, 1, 'H', S)]\n[4] [First] [Collect(Rec, 1, 4, Rec, 0, 1, 'H', O)]\n" +
                "[5] [Last] [CollectEOF(Rec, 1, 4, Rec, 0, 1, 'T', S)]\n[6] [Row2] [CollectRow(Account, 2)]\n" +
                "[7] [Open] [CollectAndBreak(Rec, 1, 4, Rec, 0, 1, 'H', S, Rec, 0, 1, 'T')]\n",
                "H001;\nD;1000\nT999;\nD;2000\nH002;\nD;3000\n");

            Assert.Equal(new[]
            {
                "H001||001|001|999||001", "D|1000|001|001|999|1000|001", "T999||001|001|999|1000|001",
                "D|2000|001|001||1000|", "H002||002|001||1000|002", "D|3000|002|001||1000|002"
            }, rows);
        }

        [Fact]
        public void CollectManyJoinsEachRunOnItsOwn()
        {
            // With M, each run of adjacent H rows is joined with a blank and given to the rows
            // after the run, while the H rows get nothing. CollectEOF does the same backwards, so
            // T005 and T006 give 006 005 to H004 and D2. The blanks in 'Rec ,' must not change
            // this.
            var rows = Import("[1] [Rec]\n[2] [Forward] [Collect(Rec , 1, 3, Rec, 0, 1, 'H', M)]\n[3] [Backward] [CollectEOF(Rec, 1, 3, Rec , 0, 1, 'T', M)]\n",
                "H001;;\nH002;;\nD1;;\nT003;;\nH004;;\nD2;;\nT005;;\nT006;;\n");

            Assert.Equal(new[]
            {
                "H001||003", "H002||003", "D1|001 002|003", "T003|001 002|", "H004||006 005", "D2|004|006 005", "T005|004|", "T006|004|"
            }, rows);
        }

        [Fact]
        public void BlanksBeforeCommasAndAmpersandsAreNotPartOfColumnNames()
        {
            Assert.Equal(new[] { "1000|1000|yes|3|6" },
                Import("[1] [Account]\n[2] [Copy]\n[3] [Same] [Compare(EQUAL, Account & Copy, 'yes')]\n[4] [Qty]\n[5] [Double] [Calculate(Qty , Qty, +)]\n", "1000;1000;;3;\n"));

            // Same grouping as below, but with a blank in 'Group ,'; the group A summary row must
            // come out unchanged.
            var grouped = Import(Ledger + "[6] [Group] [PKSumGroup(False, Group , 'Sum', L, '', False, '')]\n", LedgerRows);
            Assert.Equal("2024-01-03|3000|7|Sum|Sum A|", grouped[2]);
        }

        const string Ledger = "[1] [Date1]\n[2] [Account]\n[3] [Amount]\n[4] [Ref]\n[5] [Text]\n";
        const string LedgerRows = "2024-01-02;1000;10;r1;t1;A\n2024-01-01;2000;5;r2;t2;B\n2024-01-03;3000;-3;r3;t3;A\n";

        [Fact]
        public void PKSumGroupAndPKSumTotalAddSummaryRows()
        {
            // Rows are grouped by the sixth field in order of first appearance. Each group ends
            // with a row that takes Date1 and Account from its last row and holds the summed
            // Amount (10 + -3 = 7 for A), Ref Sum, and Text Sum plus the group; Group is empty in
            // summary rows.
            var grouped = Import(Ledger + "[6] [Group] [PKSumGroup(False, Group, 'Sum', L, '', False, '')]\n", LedgerRows);
            Assert.Equal(new[]
            {
                "2024-01-02|1000|10|r1|t1|A", "2024-01-03|3000|-3|r3|t3|A", "2024-01-03|3000|7|Sum|Sum A|",
                "2024-01-01|2000|5|r2|t2|B", "2024-01-01|2000|5|Sum|Sum B|"
            }, grouped);

            // Here the rows come in Date1 order, and one Total row ends the table with -12, the
            // negated sum of 10, 5 and -3.
            var total = Import(Ledger + "[6] [Group] [PKSumTotal(True, 'Total', L, '', False, '')]\n", LedgerRows);
            Assert.Equal(new[]
            {
                "2024-01-01|2000|5|r2|t2|B", "2024-01-02|1000|10|r1|t1|A", "2024-01-03|3000|-3|r3|t3|A", "2024-01-03|3000|-12|Total|Total|"
            }, total);
        }

        [Fact]
        public void MergeAndEndMergeJoinColumns()
        {
            // '+' joins columns. Dept is upper-cased first, so Key becomes 1000-D1, and EndMerge
            // then joins Account and that Key with '/'.
            var rows = Import("[1] [Account]\n[2] [Dept] [ToUpper()]\n[3] [Key] [Merge(Account+Dept, '-')]\n[4] [Late] [EndMerge(Account+Key, '/')]\n", "1000;d1\n");

            Assert.Equal(new[] { "1000|D1|1000-D1|1000/1000-D1" }, rows);
        }

        [Fact]
        public void PreRegExRewritesTheRawText()
        {
            // The first pattern removes the comment line. One replace pass of the second pattern
            // over 1_0_0_0 would give 10_00, since matches cannot overlap; the expected 1000 has
            // every underscore gone.
            var rows = Import("#PreRegEx('^#.*$', '', M)\n#PreRegEx('(\\d)_(\\d)', '$1$2', N, True)\n[1] [Account]\n[2] [Amount]\n",
                "# exported 2024\n1_0_0_0;5\n");

            Assert.Equal(new[] { "1000|5" }, rows);
        }

        [Fact]
        public void MethodErrorIsReportedWithColumnRowAndContent()
        {
            // abc in the second row cannot be multiplied.
            var result = Run(Delimited + "[1] [Account]\n[2] [Amount] [Multiply(-1)]\n", "1000;5\n2000;abc\n");

            Assert.Equal(ImportResult.Status.Error, result.StatusValue);
            Assert.Equal(ImportResult.Exception.Method, result.ExceptionType);
            Assert.Equal("Multiply", result.MethodException.MethodType);
            Assert.Equal("Amount", result.MethodException.Column);
            // ErrorRow counts from zero, so 1 is the second row; both rows still count as
            // imported.
            Assert.Equal(1, result.MethodException.ErrorRow);
            Assert.Equal("abc", result.MethodException.Content);
            Assert.Equal(2, result.ImportedRowsCount);
        }

        [Fact]
        public void CancelStopsTheMethodSteps()
        {
            // Cancel is set before the import starts. Rows are still read, but no method runs, so
            // 1000 is not excluded, the names are not upper-cased, and Processed stays 0.
            var result = new ImportResult { CancelImportProcess = true };
            new Import.Import().ExecuteImport(result, Delimited + "[1] [Account] [ExcludeRow(EQUAL, '1000')]\n[2] [Name] [ToUpper()]\n",
                "x.csv", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("1000;cash\n2000;bank\n")), true);

            Assert.Equal(new[] { "1000|cash", "2000|bank" }, Rows(result));
            Assert.Equal(0, result.Processed);
        }

        [Fact]
        public void WrongEncodingMissingContentAndBadScriptAreGeneralErrors()
        {
            // An unknown encoding name fails the whole import as a general error.
            var encoding = Run(Delimited + "Encoding=no-such-encoding\n[1] [Account]\n", "1000\n");
            Assert.Equal(ImportResult.Exception.General, encoding.ExceptionType);
            Assert.Equal("Importing error", encoding.GeneralException.Info);

            var missing = new ImportResult();
            // Execute is given no file content.
            new Import.Import().Execute(missing, Delimited + "[1] [Account]\n");
            Assert.Equal(ImportResult.Status.Error, missing.StatusValue);
            Assert.Equal("Please open a file!", missing.GeneralException.ExceptionMessage);

            // A script without a Type line fails while it is read.
            var script = Run("Name: X\nImportVersion: 1.0\n[1] [Account]\n", "1000\n");
            Assert.Equal("Reading script error", script.GeneralException.Info);
            Assert.Equal("Could not read Type", script.GeneralException.ExceptionMessage);
        }
    }
}
