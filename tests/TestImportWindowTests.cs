/*
 * Drives the Test import window the way a user would: RunTestImport shows the window, lets a
 * caller change its choices, runs the Import click handler and returns the grid's DataTable,
 * disposing the window afterwards. The file test builds a temporary folder of CSV files and checks
 * three things. First, only files matching the filter are read and Amount is typed decimal.
 * Second, a failing file yields one message while later files still import. Third, a missing
 * folder is reported as a message.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalteRia;
using Xunit;

namespace Elravik.Tests
{
    [Collection("Desktop")]
    public class TestImportWindowTests
    {
        /// <summary>Opens the Test import window as Main does, runs its Import button and returns the grid's table.</summary>
        internal static DataTable RunTestImport(ImportSettings.Import import, Action<TestImport>? choose = null)
        {
            using (var window = new TestImport(import))
            {
                window.Show();
                choose?.Invoke(window);
                Desktop.Call(window, "toolStripButtonImport_Click", null, EventArgs.Empty);
                return (DataTable)Desktop.Get<DataGridView>(window, "dataGridViewResult").DataSource;
            }
        }

        [Fact]
        public void FileImportReadsEveryMatchingFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "elravik-testimport");
            // Clearing the folder first keeps files from an earlier run from adding rows.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.csv"), "1000;12.5\n2000;7\n");
            File.WriteAllText(Path.Combine(folder, "b.csv"), "3000;1.25\n");
            // c.txt does not match *.csv, so 9999 must not appear.
            File.WriteAllText(Path.Combine(folder, "c.txt"), "9999;1\n");
            var import = Desktop.NewImport("Files", "Delimited", "Name: Files\nType: Delimited\nImportVersion: 1.0\nDelimiter: ;\n[1] [Account]\n[2] [Amount]\n");
            import.FileSettings.ImportPath = folder;
            import.FileSettings.FileFilter = "*.csv";

            DataTable table = RunTestImport(import);

            // Sorted before comparing, since the order in which files are read is not asserted.
            Assert.Equal(new[] { "1000|12.5", "2000|7", "3000|1.25" },
                table.Rows.Cast<DataRow>().Select(r => r["Account"] + "|" + r["Amount"]).OrderBy(s => s));
            Assert.Equal(typeof(decimal), table.Columns["Amount"].DataType);

            // A file that fails does not stop the files after it.
            File.WriteAllText(Path.Combine(folder, "a.csv"), "1000;x;y\n");
            import.Script = import.Script.Replace("[2] [Amount]", "[2] [Amount] [Multiply(2)]");
            var messages = Desktop.Modal(() => table = RunTestImport(import));
            Assert.Single(messages);
            Assert.Contains("3000", table.Rows.Cast<DataRow>().Select(r => r["Account"].ToString()));

            // A missing folder is reported, not thrown.
            import.FileSettings.ImportPath = Path.Combine(folder, "missing");
            messages = Desktop.Modal(() => table = RunTestImport(import));
            Assert.StartsWith("Import Error: ", Assert.Single(messages));
        }
    }
}
