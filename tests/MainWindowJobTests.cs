/*
 * Drives the main window and the service log window through their event handlers to check adding,
 * editing and deleting imports, the settings grids, the service start/stop button and the log
 * viewer. Each test sets up saved imports and the service state with Desktop.Prepare, opens a
 * window and calls handlers by name. Desktop.Modal runs an action, answers its dialogs with a
 * fixed DialogResult or a function of the form, and returns the messages shown as "caption: text".
 * Results are checked both in the window's list and in what ImportSettingsHandler.LoadSettings
 * reads back. The tests share the Desktop collection, so xUnit runs them one after another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalteRia;
using Xunit;

namespace Elravik.Tests
{
    [Collection("Desktop")]
    public class MainWindowJobTests
    {
        /// <summary>
        /// Alpha is a Delimited file import with one column; Beta, of type NPG, has no columns.
        /// </summary>
        const string ScriptA = "Name: Alpha\nType: Delimited\nImportVersion: 1.0\n[1] [Account]\n";
        const string ScriptB = "Name: Beta\nType: NPG\nImportVersion: 1.0\n";

        /// <summary>
        /// Gives the list's item texts in display order; tests compare them with names in sorted
        /// order.
        /// </summary>
        static List<string> Names(Main main) => Desktop.Get<ListView>(main, "listViewImports").Items.Cast<ListViewItem>().Select(i => i.Text).ToList();

        /// <summary>
        /// Runs the named handler as if its control were clicked, with a null sender.
        /// </summary>
        static void Click(Main main, string handler) => Desktop.Call(main, handler, null, EventArgs.Empty);

        static void Select(Main main, string name)
        {
            var list = Desktop.Get<ListView>(main, "listViewImports");
            // Single fails the test if no item, or more than one, has that text.
            list.Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
            // Pumps pending window messages so the selection change is handled before the test
            // goes on.
            Application.DoEvents();
        }

        [Fact]
        public void AddImportFromAScriptFile()
        {
            Desktop.Prepare(new List<ImportSettings.Import> { Desktop.NewImport("Beta", "NPG", ScriptB) });
            // Scripts are written to a fixed temp folder and picked from there through the open
            // dialog.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "elravik-scripts")).FullName;
            string Pick(string name, string script)
            {
                File.WriteAllText(Path.Combine(folder, name), script);
                return Path.Combine(folder, name);
            }
            DialogResult Choose(Form dialog, string path)
            {
                // The file dialog gets the path typed into its visible editable combo box and its
                // Open button pressed; message boxes are answered OK.
                if (dialog.GetType().Name != "MessageBoxForm")
                {
                    Desktop.All(dialog).OfType<ComboBox>().First(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    Desktop.All(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                    return DialogResult.None;
                }
                return DialogResult.OK;
            }

            using (var main = Desktop.ShowMain())
            {
                // Three scripts: a valid new one, one named 'beta ' that differs from Beta only in
                // case and a trailing blank, and one without a Type line.
                string good = Pick("alpha.txt", ScriptA), duplicate = Pick("beta.txt", ScriptB.Replace("Beta", "beta ")), broken = Pick("broken.txt", "Name: X\nImportVersion: 1.0\n");
                var seen = Desktop.Modal(() => Click(main, "addScriptToolStripMenuItem_Click"), f => Choose(f, good));
                seen.AddRange(Desktop.Modal(() => Click(main, "addScriptToolStripMenuItem_Click"), f => Choose(f, duplicate)));
                seen.AddRange(Desktop.Modal(() => Click(main, "addScriptToolStripMenuItem_Click"), f => Choose(f, broken)));

                // Only Alpha is added, because 'beta ' counts as the existing Beta and the script
                // without Type is refused.
                Assert.Equal(new[] { "Alpha", "Beta" }, Names(main));
                Assert.Contains(seen, m => m.StartsWith("Duplicate Import Name: An import 'beta' with the same name already exists."));
                // The script error has an empty caption, so its entry starts with a colon.
                Assert.Contains(": Script error: Could not read Type", seen);
                var saved = ImportSettingsHandler.LoadSettings().Single(i => i.Name == "Alpha");
                // The saved import keeps the type read from the script and the script text
                // unchanged.
                Assert.Equal(("Delimited", ScriptA), (saved.Type, saved.Script));
            }
        }

        [Fact]
        public void AddImportFromTheClipboard()
        {
            Desktop.Prepare(new List<ImportSettings.Import> { Desktop.NewImport("Beta", "NPG", ScriptB) });
            using (var main = Desktop.ShowMain())
            {
                // With the clipboard empty, pasting only shows an error.
                Clipboard.Clear();
                Assert.Equal(new[] { "Clipboard Error: No text found in clipboard." }, Desktop.Modal(() => Click(main, "scriptFromClipboardToolStripMenuItem_Click")));

                Clipboard.SetText(ScriptA);
                // The first paste of ScriptA adds Alpha without any message; pasting it again is
                // refused as a duplicate.
                Assert.Empty(Desktop.Modal(() => Click(main, "scriptFromClipboardToolStripMenuItem_Click")));
                Assert.Single(Desktop.Modal(() => Click(main, "scriptFromClipboardToolStripMenuItem_Click")), m => m.StartsWith("Duplicate Import Name"));

                Assert.Equal(new[] { "Alpha", "Beta" }, Names(main));
                // The order from LoadSettings is not relied on, so the names are sorted before
                // comparing.
                Assert.Equal(new[] { "Alpha", "Beta" }, ImportSettingsHandler.LoadSettings().Select(i => i.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void EditScriptSavesNameAndTypeAndRefusesADuplicateName()
        {
            Desktop.Prepare(new List<ImportSettings.Import> { Desktop.NewImport("Alpha", "Delimited", ScriptA), Desktop.NewImport("Beta", "NPG", ScriptB) });
            // Builds an answer that puts the given script into the EditScript dialog's only text
            // box and answers OK to every dialog, message boxes included.
            Func<Form, DialogResult> Edit(string script) => dialog =>
            {
                if (dialog is EditScript)
                    Desktop.All(dialog).OfType<TextBox>().Single().Text = script;
                return DialogResult.OK;
            };
            using (var main = Desktop.ShowMain())
            {
                Select(main, "Alpha");
                // Renaming Alpha to BETA clashes with Beta despite the case, so the edit is
                // refused.
                var refused = Desktop.Modal(() => Click(main, "toolStripButtonEditImport_Click"), Edit(ScriptA.Replace("Alpha", "BETA")));
                Assert.Single(refused, m => m.StartsWith("Duplicate Import Name"));

                Select(main, "Alpha");
                string renamed = ScriptA.Replace("Alpha", "Gamma").Replace("Delimited", "SDF");
                // The same edit is reached by double-clicking the list. Changing name and Type
                // together brings no warning; the only entry seen is "Edit script: ".
                Assert.Equal(new[] { "Edit script: " }, Desktop.Modal(() => Desktop.Call(main, "listViewImports_DoubleClick", null, EventArgs.Empty), Edit(renamed)));

                // Alpha is gone and Gamma takes its sorted place.
                Assert.Equal(new[] { "Beta", "Gamma" }, Names(main));
                var saved = ImportSettingsHandler.LoadSettings().Single(i => i.Name == "Gamma");
                Assert.Equal(("SDF", renamed), (saved.Type, saved.Script));
            }
        }

        [Fact]
        public void DeleteImportAfterYes()
        {
            Desktop.Prepare(new List<ImportSettings.Import> { Desktop.NewImport("Alpha", "Delimited", ScriptA), Desktop.NewImport("Beta", "NPG", ScriptB) });
            using (var main = Desktop.ShowMain())
            {
                Select(main, "Beta");
                // Answering No to the confirmation keeps both imports.
                Desktop.Modal(() => Click(main, "toolStripButtonDeleteImport_Click"), DialogResult.No);
                Assert.Equal(new[] { "Alpha", "Beta" }, Names(main));

                Select(main, "Beta");
                // Yes removes Beta both from the list and from the saved settings.
                Assert.Equal(new[] { "Confirm Delete: Are you sure you want to delete \"Beta\"?" }, Desktop.Modal(() => Click(main, "toolStripButtonDeleteImport_Click"), DialogResult.Yes));
                Assert.Equal(new[] { "Alpha" }, Names(main));
                Assert.Equal(new[] { "Alpha" }, ImportSettingsHandler.LoadSettings().Select(i => i.Name));
            }
        }

        [Fact]
        public void SettingsGridsShowTheImportsSettingsAndSaveEachEdit()
        {
            Desktop.Prepare(new List<ImportSettings.Import> { Desktop.NewImport("Alpha", "Delimited", ScriptA), Desktop.NewImport("Beta", "NPG", ScriptB) });
            using (var main = Desktop.ShowMain())
            {
                var grid = Desktop.Get<PropertyGrid>(main, "propertyGridSettings");
                Select(main, "Alpha");
                // The Delimited import shows FileSettings in the settings grid. The NPG import
                // Beta shows Settings there and its APISettings in the second grid.
                Assert.IsType<ImportSettings.FileSettings>(grid.SelectedObject);
                Select(main, "Beta");
                var settings = Assert.IsType<ImportSettings.Settings>(grid.SelectedObject);
                Assert.IsType<ImportSettings.APISettings>(Desktop.Get<PropertyGrid>(main, "propertyGridAPISetting").SelectedObject);

                // ExcludeServiceFrom has a converter that shows HourOption values as hh:00. It
                // offers 24 standard values from 00:00 to 23:00, and Hour7 shows as 07:00.
                var hours = TypeDescriptor.GetProperties(settings)["ExcludeServiceFrom"];
                Assert.Equal("07:00", hours.Converter.ConvertToString(ImportSettings.HourOption.Hour7));
                Assert.Equal(Enumerable.Range(0, 24).Select(h => h.ToString("00") + ":00"), hours.Converter.GetStandardValues().Cast<object>().Select(v => hours.Converter.ConvertToString(v)));
                // The changes go straight to the object, and the grid's change handler is then
                // called by hand to save them.
                hours.SetValue(settings, hours.Converter.ConvertFromString("23:00"));
                settings.Enable = false;
                Desktop.Call(main, "propertyGridSettings_PropertyValueChanged", null, null);

                var saved = ImportSettingsHandler.LoadSettings().Single(i => i.Name == "Beta");
                Assert.Equal((ImportSettings.HourOption.Hour23, false), (saved.Settings.ExcludeServiceFrom, saved.Settings.Enable));
                // With Enable off, Beta's icon is index 1, the same one a disabled import gets in
                // the main window test.
                Assert.Equal(1, Desktop.Get<ListView>(main, "listViewImports").Items.Cast<ListViewItem>().Single(i => i.Text == "Beta").ImageIndex);
                // ImportPath is edited in the grid with a folder browser.
                Assert.IsType<FolderBrowserEditor>(TypeDescriptor.GetProperties(typeof(ImportSettings.FileSettings))["ImportPath"].GetEditor(typeof(UITypeEditor)));
            }
        }

        [Fact]
        public void ExcludedDayRangeStaysInOrder()
        {
            // The two day settings keep From no later than To by moving the other value. From 10
            // over To 5 pulls To up to 10. To 15 under From 20 pulls From down to 15. To 0 pulls
            // From down to 0.
            var settings = new ImportSettings.Settings { ExcludeServiceToDay = 5 };
            settings.ExcludeServiceFromDay = 10;
            Assert.Equal((10, 10), (settings.ExcludeServiceFromDay, settings.ExcludeServiceToDay));
            settings.ExcludeServiceToDay = 40;
            settings.ExcludeServiceFromDay = 20;
            settings.ExcludeServiceToDay = 15;
            Assert.Equal((15, 15), (settings.ExcludeServiceFromDay, settings.ExcludeServiceToDay));
            settings.ExcludeServiceToDay = 0;
            Assert.Equal((0, 0), (settings.ExcludeServiceFromDay, settings.ExcludeServiceToDay));
        }

        [Fact]
        public void ServiceNotInstalledWarnsAndLeavesSettingsEditable()
        {
            // With serviceState null, the service counts as not installed.
            Desktop.Prepare(new List<ImportSettings.Import> { Desktop.NewImport("Beta", "NPG", ScriptB) }, serviceState: null);
            Main? main = null;
            // The warning appears while the main window opens, so ShowMain runs inside Modal and
            // main is set within the action.
            var seen = Desktop.Modal(() => main = Desktop.ShowMain());
            using (main)
            {
                Assert.Equal(new[] { "Service Not Installed: The Elravik API Connect Service is not installed. Please install it before using this application." }, seen);
                // The start/stop button is disabled, but the settings stay editable.
                Assert.False(Desktop.Get<ToolStripButton>(main!, "toolStripButtonStartStopService").Enabled);
                Assert.True(Desktop.Get<PropertyGrid>(main!, "propertyGridSettings").Enabled);
            }
        }

        [Fact]
        public void StartAndStopTheService()
        {
            Desktop.Prepare(new List<ImportSettings.Import> { Desktop.NewImport("Beta", "NPG", ScriptB) });
            // Puts the test output folder first on PATH, so programs the application starts are
            // looked up there before anywhere else.
            Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // Like a person reading the message, the answer waits for sc.exe to have done its work.
            Func<Form, DialogResult> WaitFor(string state) => dialog =>
            {
                // Tries at most 100 times with 50 ms between tries, about five seconds, looking
                // for a tab followed by the state.
                for (int i = 0; i < 100 && !File.ReadAllText(Desktop.ServiceFile).Contains("\t" + state); i++)
                    Thread.Sleep(50);
                return DialogResult.OK;
            };
            using (var main = Desktop.ShowMain())
            {
                var toggle = Desktop.Get<ToolStripButton>(main, "toolStripButtonStartStopService");
                Assert.Equal(new[] { "Service Status: Service started successfully." }, Desktop.Modal(() => Click(main, "toolStripButtonStartStopService_Click"), WaitFor("Running")));
                // While the service runs, the button offers Stop Service and the settings grid is
                // locked; stopping reverses both.
                Assert.Equal("Stop Service", toggle.Text);
                Assert.False(Desktop.Get<PropertyGrid>(main, "propertyGridSettings").Enabled);

                Assert.Equal(new[] { "Service Status: Service stopped successfully." }, Desktop.Modal(() => Click(main, "toolStripButtonStartStopService_Click"), WaitFor("Stopped")));
                Assert.Equal("Start Service", toggle.Text);
                Assert.True(Desktop.Get<PropertyGrid>(main, "propertyGridSettings").Enabled);
            }
        }

        [Fact]
        public void ServiceLogsListSearchRefreshAndDelete()
        {
            // No imports are needed, and the service reads as Running, so deleting logs is refused
            // at first.
            Desktop.Prepare(new List<ImportSettings.Import>(), serviceState: "Running");
            string older = Path.Combine(Desktop.DataFolder, "ServiceLog20261201.txt"), newer = Path.Combine(Desktop.DataFolder, "ServiceLog20261202.txt");
            File.WriteAllText(older, "old day\n");
            // The older log's write time is set a day back. The combo box is expected to list the
            // logs newest first and show the newest file's text.
            File.SetLastWriteTime(older, DateTime.Now.AddDays(-1));
            File.WriteAllText(newer, "Error one\nok\nerror two\n");

            using (var logs = new ViewServiceLogs())
            {
                logs.Show();
                var combo = Desktop.Get<ToolStripComboBox>(logs, "toolStripComboBoxLogs");
                var text = Desktop.Get<TextBox>(logs, "textBoxLogs");
                Assert.Equal(new[] { "20261202", "20261201" }, combo.Items.Cast<string>());
                Assert.Equal("Error one\nok\nerror two\n", text.Text);

                var search = Desktop.Get<ToolStripTextBox>(logs, "toolStripTextBoxSearch");
                // The search box is expected to be 200 pixels wide.
                Assert.Equal(200, search.TextBox.Width);
                search.Text = "error";
                var starts = new List<int>();
                var seen = new List<string>();
                // Three searches for "error". The first finds "Error" at 0, so matching ignores
                // case. The second finds "error two" at 13, after "Error one\n" (10 characters)
                // and "ok\n" (3). The third finds nothing further, shows the no-more-matches
                // message once, and starts again at 0.
                for (int i = 0; i < 3; i++)
                {
                    seen.AddRange(Desktop.Modal(() => Desktop.Call(logs, "toolStripButtonSearch_Click", null, EventArgs.Empty)));
                    starts.Add(text.SelectionStart);
                }
                Assert.Equal(new[] { 0, 13, 0 }, starts);
                Assert.Equal(new[] { ": No more matches found. The search will start again from the beginning." }, seen);

                File.AppendAllText(newer, "later\n");
                // Refresh reads the file again, so the appended line shows.
                Desktop.Call(logs, "toolStripButtonRefreshLog_Click", null, EventArgs.Empty);
                Assert.EndsWith("later\n", text.Text);

                // While the service runs, deleting is refused with a Service Running message and
                // the log stays.
                Assert.Single(Desktop.Modal(() => Desktop.Call(logs, "toolStripButtonDeleteLogs_Click", null, EventArgs.Empty)), m => m.StartsWith("Service Running"));
                Assert.True(File.Exists(newer));

                // Rewrites the service file so the service reads as Stopped. Deleting then asks
                // for confirmation, and Yes removes every log file.
                File.WriteAllText(Desktop.ServiceFile, Desktop.ServiceName + "\tStopped\n");
                Desktop.Modal(() => Desktop.Call(logs, "toolStripButtonDeleteLogs_Click", null, EventArgs.Empty), DialogResult.Yes);
                Assert.Empty(Directory.GetFiles(Desktop.DataFolder, "ServiceLog*.txt"));
                Assert.Equal("No log files found.", text.Text);
            }
        }
    }
}
