/*
 * Checks how the main window lists imports, how the client secret is stored, how DataUtility types
 * numeric columns, and that the test, edit and log windows open from the main window's buttons.
 * Imports and saved settings are set up with Desktop.Prepare before the window is made.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalteRia;
using Xunit;

namespace Elravik.Tests
{
    [Collection("Desktop")]
    public class MainWindowTests
    {
        [Fact]
        public void MainListsImportsWithTheirIcons()
        {
            // A real folder, so that the import and archive paths of B ok exist.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "elravik-main")).FullName;
            var ok = Desktop.NewImport("B ok", "Delimited");
            ok.FileSettings.ImportPath = folder;
            ok.FileSettings.ArchiveImportPath = folder;
            var missing = Desktop.NewImport("C missing folder", "SDF");
            missing.FileSettings.ImportPath = Path.Combine(folder, "nothing");
            var disabled = Desktop.NewImport("A disabled", "NPG");
            disabled.Settings.Enable = false;
            var unknown = Desktop.NewImport("D unknown type", "LTBalances");
            Desktop.Prepare(new List<ImportSettings.Import> { ok, missing, disabled, unknown });

            using (var main = new Main())
            {
                var items = Desktop.Get<ListView>(main, "listViewImports").Items.Cast<ListViewItem>().ToList();
                Assert.Equal(new[] { "A disabled", "B ok", "C missing folder", "D unknown type" }, items.Select(i => i.Text));
                // Expected icons: the disabled A and the unknown type D get 1, C with a missing
                // import folder gets 0, and B ok gets none (-1). The names come out sorted,
                // although they were prepared in another order.
                Assert.Equal(new[] { 1, -1, 0, 1 }, items.Select(i => i.ImageIndex));
                // With the service state Prepare sets by default, the button offers Start Service.
                Assert.Equal("Start Service", Desktop.Get<ToolStripButton>(main, "toolStripButtonStartStopService").Text);
            }
        }

        [Fact]
        public void ClientSecretIsSavedOnlyEncrypted()
        {
            var import = Desktop.NewImport("Secret", "VHFAPI");
            import.APISettings.ClientSecret = "s3cret-value";
            Desktop.Prepare(new List<ImportSettings.Import> { import });

            // Prepare has written the settings file, so its JSON can be searched for the plain
            // secret.
            string json = File.ReadAllText(Desktop.SettingsFile);
            Assert.DoesNotContain("s3cret-value", json);
            Assert.Contains("\"EncryptedClientSecret\":\"" + import.APISettings.EncryptedClientSecret.Replace("+", "\\u002B") + "\"", json);
            Assert.Equal("s3cret-value", ImportSettingsHandler.LoadSettings().Single().APISettings.ClientSecret);
        }

        [Fact]
        public void FixDataTableColumnFormatTypesNumericColumns()
        {
            var table = new DataTable();
            table.Columns.Add("Account", typeof(string));
            table.Columns.Add("Amount", typeof(string));
            table.Rows.Add("1000", "12.50");
            table.Rows.Add("A-1", "");
            table.Rows.Add("2000", "-3e2");

            // Amount holds only numbers or empty text, so it becomes decimal, with empty text as
            // DBNull and -3e2 read as -300. The value A-1 keeps Account as text.
            DataTable fixedTable = DataUtility.FixDataTableColumnFormat(table);

            Assert.Equal(typeof(string), fixedTable.Columns["Account"].DataType);
            Assert.Equal(typeof(decimal), fixedTable.Columns["Amount"].DataType);
            Assert.Equal(new object[] { 12.50m, System.DBNull.Value, -300m }, fixedTable.Rows.Cast<DataRow>().Select(r => r["Amount"]));
            Assert.Equal("A-1", fixedTable.Rows[1]["Account"]);
        }

        [Fact]
        public void TestImportEditScriptAndServiceLogsOpenFromMain()
        {
            Desktop.Prepare(new List<ImportSettings.Import> { Desktop.NewImport("Only", "NPG", "Name: Only\nType: NPG\nImportVersion: 1.0\n") });
            using (var main = Desktop.ShowMain())
            {
                var opened = new List<string>();
                // Each answer records the form type with its title or text box content and then
                // cancels, so each window closes without changes.
                Desktop.Modal(() => Desktop.Call(main, "toolStripButtonTestImport_Click", null, System.EventArgs.Empty), f => { opened.Add(f.GetType().Name + " " + f.Text); return DialogResult.Cancel; });
                Desktop.Modal(() => Desktop.Call(main, "toolStripButtonEditImport_Click", null, System.EventArgs.Empty), f => { opened.Add(f.GetType().Name + " " + f.Controls.OfType<TextBox>().Single().Text); return DialogResult.Cancel; });
                Desktop.Modal(() => Desktop.Call(main, "toolStripButtonViewServiceLogs_Click", null, System.EventArgs.Empty), f => { opened.Add(f.GetType().Name); return DialogResult.Cancel; });
                Assert.Equal(new[] { "TestImport Test Import: Only", "EditScript Name: Only\nType: NPG\nImportVersion: 1.0\n", "ViewServiceLogs" }, opened);
            }
        }
    }
}
