/*
 * Checks that reading a script's header gives back its name, type, version, delimiter and columns,
 * that one reused CScriptInfoHandler returns each script's own SQL, and that any ImportVersion
 * other than 1.0 fails with a fixed message.
 */
using System;
using Elravik.Import;
using Xunit;

namespace Elravik.Tests
{
    public class ScriptInfoTests
    {
        [Fact]
        public void GetScriptInfoReadsNameTypeVersionAndColumns()
        {
            // The column lines are written as [2] before [1], but the asserts expect
            // ColumnsSettings in bracket-number order, so Account comes first; the "+" joins two
            // methods on one column and is not kept in Methods.
            var info = new Import.Import().GetScriptInfo(
                "Name: Ledger\nType: Delimited\nImportVersion: 1.0\nDelimiter: ;\n" +
                "[2] [Amount] [Replace(\",\",\".\")]\n[1] [Account] [Trim()] + [PadLeft(6,0)]\n");

            Assert.Equal("Ledger", info.Name);
            Assert.Equal("Delimited", info.Type);
            Assert.Equal(1, info.ImportVersion);
            Assert.Equal(";", info.Delimiter);
            Assert.Equal(new[] { "Account", "Amount" }, info.ColumnsSettings.ConvertAll(c => c.ColumnName));
            Assert.Equal(new[] { "Trim()", "PadLeft(6,0)" }, info.ColumnsSettings[0].Methods);
            // Method names are expected without their arguments, in order of first appearance in
            // the script text, so Replace from the [2] line comes before Trim and PadLeft.
            Assert.Equal(new[] { "Replace", "Trim", "PadLeft" }, info.MethodTypesInScript);
        }

        [Fact]
        public void OneHandlerReadsTheSqlOfEachScript()
        {
            var handler = new CScriptInfoHandler();
            const string Sql = "Name: Sql\nType: NPG\nImportVersion: 1.0\n#ScriptStart\n";

            // The second read must see SELECT 2, so SQL collected by the first read must not carry
            // over into the next result.
            Assert.Contains("SELECT 1", handler.ReadScriptInfo(Sql + "SELECT 1\n#ScriptEnd\n").SQLScript);
            Assert.Contains("SELECT 2", handler.ReadScriptInfo(Sql + "SELECT 2\n#ScriptEnd\n").SQLScript);
        }

        [Fact]
        public void WrongVersionIsAScriptError()
        {
            // Assert.Throws matches the exact type, so the error must be a plain Exception and not
            // a subclass.
            var e = Assert.Throws<Exception>(() => new Import.Import().GetScriptInfo("Name: X\nType: Delimited\nImportVersion: 2.0\n"));
            Assert.Equal("Script error: Wrong Import Version! Should be version 1.0", e.Message);
        }
    }
}
