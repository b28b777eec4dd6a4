/*
 * Helpers that hand a script and file content to the import engine and turn its result table into
 * strings for assertions. Run encodes text as UTF-8 and passes it Base64-encoded, with a file
 * name, to ExecuteImport. It then returns the filled ImportResult, whose table Rows and Columns
 * read.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Elravik.Import;

namespace Elravik.Tests
{
    /// <summary>Runs a script the way DalteRia does: ExecuteImport with Base64 content and cleaning on.</summary>
    internal static class Engine
    {
        /// <summary>
        /// Common start of the test scripts, to which tests append a Type line and their column
        /// mappings.
        /// </summary>
        public const string Head = "Name: Test\nImportVersion: 1.0\n";

        public static ImportResult Run(string script, string content, string fileName = "data.txt") =>
            Run(script, Encoding.UTF8.GetBytes(content), fileName);

        /// <summary>
        /// Cleaning defaults to on, so a caller passes false only to see the content as read.
        /// </summary>
        public static ImportResult Run(string script, byte[] content, string fileName, bool clean = true)
        {
            var result = new ImportResult();
            new Import.Import().ExecuteImport(result, script, fileName, Convert.ToBase64String(content), clean);
            return result;
        }

        /// <summary>The rows as "a|b|c" texts.</summary>
        public static string[] Rows(ImportResult result) =>
            result.Result.Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray.Select(v => v.ToString()))).ToArray();

        /// <summary>
        /// Gives the result table's column names in table order, which are only the columns the
        /// script mapped.
        /// </summary>
        public static string[] Columns(ImportResult result) =>
            result.Result.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
    }
}
