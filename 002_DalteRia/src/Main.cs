/*
 * Holds the main window, which lists the saved imports and edits them while the named Windows
 * service is stopped. The constructor loads the import list from ImportSettingsHandler, and
 * LoadImports sorts that list by name before filling the ListView, so each row's index also
 * indexes _imports. Selecting a row puts the import's settings objects into the two PropertyGrids.
 * Every change from a grid, the entities list, add, delete or edit is followed by SaveSettings on
 * the whole list and then LoadImports. CheckService reads the service state and turns the editing
 * controls off while the service runs and on while it is stopped.
 */
using static DalteRia.ImportSettings;
using Elravik.Import;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Import = DalteRia.ImportSettings.Import;

namespace DalteRia
{
    public partial class Main : Form
    {
        /// <summary>
        /// All imports in memory, kept in the same order as the ListView rows, because LoadImports
        /// sorts this list before adding rows; handlers index it with a row index.
        /// </summary>
        private List<Import>? _imports;
        /// <summary>
        /// The single Entities list whose ListChanged event is currently hooked; it is swapped on
        /// each selection so that only the shown import's list triggers saves.
        /// </summary>
        private BindingList<string>? _currentEntitiesList;
        /// <summary>
        /// Static, so it is shared by every Main instance; CheckService sets it from the real
        /// service state and the toggle handler flips it after a successful call.
        /// </summary>
        private static bool _isServiceRunning = false;
        /// <summary>
        /// Row index of the last selection, or -1 when nothing has been selected; MouseUp uses it
        /// to select that row again.
        /// </summary>
        private int _lastSelectedIndex = -1;

        /// <summary>
        /// Order matters: the data directory must exist before settings are loaded, and SetupForm
        /// adds the columns and owner drawing before LoadImports adds rows.
        /// </summary>
        public Main()
        {
            InitializeComponent();
            ImportSettingsHandler.EnsureApplicationDataDirectoryExists();
            _imports = ImportSettingsHandler.LoadSettings();

            SetupForm();
            CheckService();
            LoadImports();
        }

        private void SetupForm()
        {
            var productAttribute = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>();
            // Takes the text inside the first pair of parentheses in the product name, e.g.
            // "DalteRia (Test)" gives "Test"; with no parentheses the title carries an empty string
            // there.
            var match = Regex.Match(productAttribute?.Product ?? "Unknown Product", @"\(([^)]*)\)");
            string productVersion = match.Success ? match.Groups[1].Value : string.Empty;
            // Falls back to a fixed placeholder when the assembly has no version.
            string? version = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "UnknownVersion";
            this.Text = $"DalteRia {version} {productVersion}";

            // Configure ListView
            listViewImports.OwnerDraw = true;
            // Keeps the selected row highlighted while focus is in a PropertyGrid.
            listViewImports.HideSelection = false;
            listViewImports.FullRowSelect = true;
            listViewImports.ShowItemToolTips = true;
            // The two fixed widths only last until SizeChanged runs AdjustColumnWidths, which
            // rescales them to 70/30 of the client width.
            listViewImports.Columns.Add("Import", 240, HorizontalAlignment.Left);
            listViewImports.Columns.Add("Type", 100, HorizontalAlignment.Left);
            toolStripImports.Renderer = new CustomToolStripRenderer();

            // Configure PropertyGrids for categorized view
            propertyGridSettings.PropertySort = PropertySort.Categorized;
            // Categorized sorting groups properties by the Category attribute on the settings
            // classes.
            propertyGridAPISetting.PropertySort = PropertySort.Categorized;
        }

        /// <summary>
        /// Sets the toggle button and the editing controls to match the service's actual state, so
        /// it is also called after every start or stop attempt.
        /// </summary>
        private void CheckService()
        {
            if (!ServiceHandler.IsServiceInstalled("Elravik API Connect Service"))
            {
                // When the service is missing, only the toggle is disabled; the return skips
                // EnableUISettings, so the editing controls keep their current state.
                MessageBox.Show("The Elravik API Connect Service is not installed. Please install it before using this application."
                    , "Service Not Installed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                toolStripButtonStartStopService.Enabled = false;
                return;
            }

            // A stopped service allows editing, because the settings are only changed while the
            // service is not using them.
            if (!ServiceHandler.IsServiceRunning("Elravik API Connect Service"))
            {
                _isServiceRunning = false;
                toolStripButtonStartStopService.Text = "Start Service";
                toolStripButtonStartStopService.Checked = false;
                EnableUISettings(true);
            }
            else
            {
                _isServiceRunning = true;
                toolStripButtonStartStopService.Text = "Stop Service";
                toolStripButtonStartStopService.Checked = true;
                EnableUISettings(false);
            }
        }

        /// <summary>
        /// Enables or disables every control that can change imports, all together, so they never
        /// drift apart.
        /// </summary>
        private void EnableUISettings(bool enable)
        {
            toolStripButtonDeleteImport.Enabled = enable;
            toolStripButtonEditImport.Enabled = enable;
            toolStripButtonTestImport.Enabled = enable;
            propertyGridSettings.Enabled = enable;
            propertyGridAPISetting.Enabled = enable;
            toolStripDropDownButtonAddImport.Enabled = enable;
            listViewImports.Enabled = enable;
        }

        /// <summary>
        /// Rebuilds every row from _imports, sorting the list itself so row indices stay equal to
        /// list indices, then restores the selection by its old position.
        /// </summary>
        private void LoadImports()
        {
            // Save selected item index
            int selectedIndex = -1;
            // The row position is captured before Items.Clear drops the selection.
            if (listViewImports.SelectedItems.Count > 0)
                selectedIndex = listViewImports.SelectedItems[0].Index;

            // With no imports, the grids are emptied as well, so they never show an import that no
            // longer has a row.
            if (_imports == null || _imports.Count == 0)
            {
                listViewImports.Items.Clear();
                propertyGridSettings.SelectedObject = null;
                propertyGridAPISetting.SelectedObject = null;
                return;
            }
            // Sorting replaces _imports with a new sorted list, which keeps it aligned with the
            // rows added below.
            _imports = _imports.OrderBy(i => i.Name).ToList(); // Sort by name
            listViewImports.Items.Clear();

            foreach (var import in _imports)
            {
                ListViewItem item;
                if (!IsImportEnabled(import))
                {
                    item = new ListViewItem(import.Name, 1); // Use stop-3-16.png (index 1) for disabled imports
                    item.SubItems.Add(import.Type);
                    item.ToolTipText = "This import is disabled.";
                }
                else if (import.ImportType == ImportType.File)
                {
                    // Check if both import and archive directories exist
                    if (!System.IO.Directory.Exists(import.FileSettings.ImportPath) || !System.IO.Directory.Exists(import.FileSettings.ArchiveImportPath))
                    {
                        // A file import whose import or archive folder is missing still gets a
                        // row, marked with the error icon and a tooltip, so it stays editable.
                        item = new ListViewItem(import.Name, 0); // Use error-7-16.png (index 0) for invalid paths
                        item.SubItems.Add(import.Type);
                        item.ToolTipText = "Error: The import path or archive import path does not exist for this import.";
                    }
                    else
                    {
                        item = new ListViewItem(import.Name);
                        item.SubItems.Add(import.Type);
                    }
                }
                else
                {
                    // SQL and API imports that are enabled get a plain row with no icon.
                    item = new ListViewItem(import.Name);
                    item.SubItems.Add(import.Type);
                }
                listViewImports.Items.Add(item);
            }
            // Restore selected item based on index
            if (selectedIndex >= 0 && selectedIndex < listViewImports.Items.Count)
            {
                // Restoring is by position, so after a rename that moves an import in the sort
                // order, this selects whatever import now sits at that index.
                listViewImports.Items[selectedIndex].Selected = true;
                listViewImports.Items[selectedIndex].Focused = true;
            }
            else if (listViewImports.Items.Count > 0)
            {
                // If the old index is past the end, for example after deleting the last row, the
                // first row is selected instead.
                listViewImports.Items[0].Selected = true;
                listViewImports.Items[0].Focused = true;
            }
        }

        /// <summary>
        /// Helper method to determine if an import is enabled based on its type.
        /// </summary>
        private bool IsImportEnabled(Import import)
        {
            // SQL and API imports keep Enable in Settings, file imports in FileSettings.
            if (import.ImportType == ImportType.SQL || import.ImportType == ImportType.API)
            {
                return import.Settings.Enable;
            }
            else if (import.ImportType == ImportType.File)
            {
                return import.FileSettings.Enable;
            }
            // Any other import type counts as disabled and shows the stop icon.
            return false;
        }

        /// <summary>
        /// Runs once the form is visible, when the grids have real sizes for AutoSizePropertyGrid
        /// to work with.
        /// </summary>
        private void Main_Shown(object? sender, EventArgs e)
        {
            AutoSizePropertyGrid(propertyGridSettings);
            AutoSizePropertyGrid(propertyGridAPISetting);

            Focus(); // form otherwise not focus correctly
            // Selecting the first row raises SelectedIndexChanged, which fills the grids.
            if (listViewImports.Items.Count > 0)
            {
                listViewImports.Focus();
                listViewImports.Items[0].Selected = true;
                listViewImports.Items[0].Focused = true;
            }
        }

        private void listViewImports_SizeChanged(object sender, EventArgs e)
        {
            AdjustColumnWidths();
        }

        /// <summary>
        /// Splits the client width 70/30, truncating each part: a width of 309 gives 216 and 92,
        /// leaving one pixel spare so no horizontal scrollbar appears.
        /// </summary>
        private void AdjustColumnWidths()
        {
            int totalWidth = listViewImports.ClientSize.Width;
            int column1Width = (int)(totalWidth * 0.7);
            int column2Width = (int)(totalWidth * 0.3);

            // Ensure there are at least 2 columns before setting widths
            if (listViewImports.Columns.Count >= 2)
            {
                listViewImports.Columns[0].Width = column1Width;
                listViewImports.Columns[1].Width = column2Width;
            }
        }

        /// <summary>
        /// Because OwnerDraw is on, only the headers are custom drawn here, in a pink fill with a
        /// matching border and bold white text; rows are left to the two handlers below.
        /// </summary>
        private void listViewImports_DrawColumnHeader(object? sender, DrawListViewColumnHeaderEventArgs e)
        {
            if (e.Font != null && e.Header != null)
            {
                using (Font headerFont = new Font(e.Font, FontStyle.Bold))
                using (Brush headerBackgroundBrush = new SolidBrush(Color.FromArgb(255, 192, 203))) // Pink color (custom)
                using (Pen headerBorderPen = new Pen(Color.FromArgb(255, 192, 203))) // Pink color (custom)
                {
                    // Set the background color of the header column
                    e.Graphics.FillRectangle(headerBackgroundBrush, e.Bounds);

                    // Draw a border around the header
                    e.Graphics.DrawRectangle(headerBorderPen, e.Bounds);

                    // Draw the header text with bold font and white color
                    TextRenderer.DrawText(e.Graphics, e.Header.Text, headerFont, e.Bounds, Color.White, TextFormatFlags.VerticalCenter);
                }
            }
        }

        private void listViewImports_DrawItem(object? sender, DrawListViewItemEventArgs e)
        {
            // Rows use the system's default drawing, which keeps the icons, selection highlight
            // and tooltips unchanged.
            e.DrawDefault = true;
        }

        private void listViewImports_DrawSubItem(object? sender, DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Deletes after confirmation, finding the import by the row's name and type text instead
        /// of its index, then saves and reloads the rows.
        /// </summary>
        private void toolStripButtonDeleteImport_Click(object sender, EventArgs e)
        {
            if (listViewImports.SelectedItems.Count > 0)
            {
                var selectedItem = listViewImports.SelectedItems[0];
                string? importName = selectedItem.Text;
                // Column 1 holds import.Type, as set by LoadImports.
                string? importType = selectedItem.SubItems[1].Text; // Assuming Type is the second column

                if (MessageBox.Show($"Are you sure you want to delete \"{importName}\"?",
                    "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // The first import whose Name and Type equal the row's text is removed; if
                    // none matches, nothing is saved.
                    var importToRemove = _imports?.FirstOrDefault(i => i.Name == importName && i.Type == importType);
                    if (importToRemove != null)
                    {
                        _imports?.Remove(importToRemove);
                        ImportSettingsHandler.SaveSettings(_imports);
                        LoadImports();
                    }
                }
            }
            else
            {
                MessageBox.Show("Please select an import to delete.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Grid edits go straight to the selected import's settings object, so the whole list is
        /// saved and the rows rebuilt to refresh icons and tooltips such as Enable or the folder
        /// paths.
        /// </summary>
        private void propertyGridSettings_PropertyValueChanged(object? s, PropertyValueChangedEventArgs e)
        {
            ImportSettingsHandler.SaveSettings(_imports);
            LoadImports();
        }

        /// <summary>
        /// Shows the selected import in the grids, relying on the row index being the same as its
        /// index in _imports.
        /// </summary>
        private void listViewImports_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listViewImports.SelectedItems.Count > 0)
            {
                _lastSelectedIndex = listViewImports.SelectedIndices[0];

                var import = _imports[listViewImports.SelectedItems[0].Index];

                // SQL and API imports show Settings in the upper grid; file imports show
                // FileSettings; the lower grid always gets APISettings.
                if (import.ImportType == ImportType.SQL || import.ImportType == ImportType.API)
                {
                    propertyGridSettings.SelectedObject = import.Settings;

                    // Unsubscribe from previous BindingList
                    if (_currentEntitiesList != null)
                        _currentEntitiesList.ListChanged -= Entities_ListChanged;
                    // Subscribe to the new BindingList
                    if (import.Settings.Entities != null)
                    {
                        _currentEntitiesList = import.Settings.Entities;
                        _currentEntitiesList.ListChanged += Entities_ListChanged;
                    }
                }
                else if (import.ImportType == ImportType.File)
                {
                    // File import type
                    propertyGridSettings.SelectedObject = import.FileSettings;
                }
                else
                {
                    // No import type selected
                    propertyGridSettings.SelectedObject = null;
                }

                // API Entity Setting
                propertyGridAPISetting.SelectedObject = import.APISettings;
            }
            else
            {
                // With no selection only the upper grid is cleared; the lower grid keeps its last
                // object.
                propertyGridSettings.SelectedObject = null;
            }

            // Adjust SplitterDistance of the PropertyGrid to fit the label text
            AutoSizePropertyGrid(propertyGridSettings);
            AutoSizePropertyGrid(propertyGridAPISetting);
        }

        /// <summary>
        /// A click on empty space in the ListView removes the selection; this selects the last row
        /// again so the grids keep showing an import.
        /// </summary>
        private void listViewImports_MouseUp(object sender, MouseEventArgs e)
        {
            // If no items selected, reselect last known item
            if (listViewImports.HitTest(e.Location).Item == null
                && _lastSelectedIndex >= 0 && _lastSelectedIndex < listViewImports.Items.Count)
            {
                var lastItem = listViewImports.Items[_lastSelectedIndex];
                lastItem.Selected = true;
                lastItem.Focused = true;

                // Ensure focus + scroll into view
                listViewImports.Focus();
                lastItem.EnsureVisible();
            }
        }

        /// <summary>
        /// Changes to the hooked Entities list are saved and shown the same way as other grid
        /// edits.
        /// </summary>
        private void Entities_ListChanged(object? sender, ListChangedEventArgs e)
        {
            ImportSettingsHandler.SaveSettings(_imports);
            LoadImports();
        }

        private void propertyGridAPISetting_PropertyValueChanged(object? s, PropertyValueChangedEventArgs e)
        {
            ImportSettingsHandler.SaveSettings(_imports);
            LoadImports();
        }

        /// <summary>
        /// Stops the service when it is marked running and starts it otherwise, then always calls
        /// CheckService so the button and the editing controls match the real state, even after a
        /// failure.
        /// </summary>
        private void toolStripButtonStartStopService_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isServiceRunning)
                {
                    // The flag and the button are updated only when this call returns; an
                    // exception jumps to the handlers below and leaves them as they were.
                    ServiceHandler.StopService("Elravik API Connect Service");
                    _isServiceRunning = false;
                    toolStripButtonStartStopService.Text = "Start Service";
                    toolStripButtonStartStopService.Checked = false;
                    MessageBox.Show("Service stopped successfully.",
                        "Service Status", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    ServiceHandler.StartService("Elravik API Connect Service");
                    _isServiceRunning = true;
                    toolStripButtonStartStopService.Text = "Stop Service";
                    toolStripButtonStartStopService.Checked = true;
                    MessageBox.Show("Service started successfully.",
                        "Service Status", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (System.ComponentModel.Win32Exception eex)
            {
                // Raised when the elevation prompt for service control is refused.
                if (eex.NativeErrorCode == 1223) // ERROR_CANCELLED
                {
                    MessageBox.Show("Operation cancelled by the user (UAC prompt was denied).",
                        "Service Control", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show("Failed to control service: " + eex.Message,
                        "Service Control Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unexpected error: " + ex.Message,
                    "Service Control Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            CheckService();
        }

        /// <summary>
        /// Opens the test dialog modally for the import at the selected row; nothing happens
        /// without a selection.
        /// </summary>
        private void toolStripButtonTestImport_Click(object sender, EventArgs e)
        {
            if (listViewImports.SelectedItems.Count > 0)
            {
                var selectedImport = _imports.ElementAt(listViewImports.SelectedItems[0].Index);
                var testImportForm = new TestImport(selectedImport);
                testImportForm.ShowDialog();
            }

        }

        /// <summary>
        /// Adds an import from script text on the clipboard: the script is parsed for its name and
        /// type, rejected when the name is already used, then stored, saved and shown.
        /// </summary>
        private void scriptFromClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                string clipboardText = Clipboard.GetText();
                Elravik.Import.Import iImport = new Elravik.Import.Import();
                Elravik.Import.ScriptInfo scriptInfo;
                try
                {
                    // A script that cannot be parsed raises an exception; its message is shown and
                    // nothing is added.
                    scriptInfo = iImport.GetScriptInfo(clipboardText);

                }
                catch (Exception ex)
                {

                    MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // controleer of Name al bestaat
                foreach (var i in _imports)
                {
                    // Names are compared trimmed and lowercase, so " Orders " and "orders" count
                    // as the same.
                    if (scriptInfo.Name.Trim().ToLower() == i.Name.Trim().ToLower())
                    {
                        MessageBox.Show($"An import '{scriptInfo.Name.Trim()}' with the same name already exists. Please rename the import in the script and try again.",
                            "Duplicate Import Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                // Only Name, Type and the full script text are set here from the parsed script.
                var newImport = new Import
                {
                    Name = scriptInfo.Name,
                    Type = scriptInfo.Type,
                    Script = clipboardText
                };
                _imports.Add(newImport);
                ImportSettingsHandler.SaveSettings(_imports);
                LoadImports();
            }
            else
            {
                MessageBox.Show("No text found in clipboard.", "Clipboard Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Adds an import from a chosen file in the same way as from the clipboard, with the whole
        /// file read as the script text.
        /// </summary>
        private void addScriptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = "Select script file";
                openFileDialog.Filter = "All files (*.*)|*.*";

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string scriptText = System.IO.File.ReadAllText(openFileDialog.FileName);

                    Elravik.Import.Import iImport = new Elravik.Import.Import();
                    Elravik.Import.ScriptInfo scriptInfo;
                    try
                    {
                        scriptInfo = iImport.GetScriptInfo(scriptText);

                    }
                    catch (Exception ex)
                    {

                        MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    foreach (var i in _imports)
                    {
                        if (scriptInfo.Name.Trim().ToLower() == i.Name.Trim().ToLower())
                        {
                            MessageBox.Show($"An import '{scriptInfo.Name.Trim()}' with the same name already exists. Please rename the import in the script and try again.",
                                "Duplicate Import Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }

                    var newImport = new Import
                    {
                        Name = scriptInfo.Name,
                        Type = scriptInfo.Type,
                        Script = scriptText
                    };
                    _imports.Add(newImport);
                    ImportSettingsHandler.SaveSettings(_imports);
                    LoadImports();
                }
            }
        }

        /// <summary>
        /// Moves a PropertyGrid's label column to fit the widest property name; it reaches the
        /// internal PropertyGridView child by its type name and calls its non-public MoveSplitterTo
        /// through reflection.
        /// </summary>
        private void AutoSizePropertyGrid(PropertyGrid propertyGrid)
        {
            var gridView = propertyGrid.Controls.OfType<Control>().FirstOrDefault(c => c.GetType().Name == "PropertyGridView");
            // If the internal control or method is not found, the grid keeps its default splitter.
            if (gridView == null) return;

            var moveSplitterTo = gridView.GetType().GetMethod("MoveSplitterTo", BindingFlags.Instance | BindingFlags.NonPublic);
            if (moveSplitterTo == null) return;

            if (propertyGrid.SelectedObject == null) return;

            // Get the longest property name in pixels
            int maxLabelWidth = 0;
            // TypeDescriptor returns the same properties the grid shows, so DisplayName matches
            // each label.
            var properties = TypeDescriptor.GetProperties(propertyGrid.SelectedObject);
            foreach (PropertyDescriptor prop in properties)
            {
                int labelWidth = TextRenderer.MeasureText(prop.DisplayName, propertyGrid.Font).Width;
                if (labelWidth > maxLabelWidth)
                    maxLabelWidth = labelWidth;
            }

            // Add some padding for UI aesthetics
            maxLabelWidth += 30;

            // Move the splitter to fit the label width
            moveSplitterTo.Invoke(gridView, new object[] { maxLabelWidth });
        }

        private void toolStripButtonEditImport_Click(object sender, EventArgs e)
        {
            EditScript();
        }

        private void listViewImports_DoubleClick(object? sender, EventArgs e)
        {
            EditScript();
        }

        /// <summary>
        /// Opens the script editor for the selected import; on OK the new script must parse and
        /// must not take another import's name, and only then are Script, Name and Type replaced.
        /// </summary>
        private void EditScript()
        {
            if (listViewImports.SelectedItems.Count > 0)
            {
                var selectedItem = listViewImports.SelectedItems[0];
                var selectedImport = _imports[selectedItem.Index];
                using (var editScriptForm = new EditScript(selectedImport.Script))
                {
                    if (editScriptForm.ShowDialog() == DialogResult.OK)
                    {
                        // check for duplicate Name
                        for (int i = 0; i < _imports.Count; i++)
                        {
                            // The edited import's own index is skipped, so keeping the same name
                            // is allowed.
                            if (i != selectedItem.Index && editScriptForm.Script != null)
                            {
                                Elravik.Import.Import iImport = new Elravik.Import.Import();
                                ScriptInfo scriptInfo;
                                try
                                {
                                    // The new script is parsed on each pass; a parse failure shows
                                    // its message and leaves the import unchanged.
                                    scriptInfo = iImport.GetScriptInfo(editScriptForm.Script);

                                }
                                catch (Exception ex)
                                {

                                    MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return;
                                }
                                if (scriptInfo.Name.Trim().ToLower() == _imports[i].Name.Trim().ToLower())
                                {
                                    MessageBox.Show($"An import '{scriptInfo.Name.Trim()}' with the same name already exists. Please rename the import in the script and try again.",
                                        "Duplicate Import Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                        }
                        // Update the script and maybe the name/type from script, once it reads
                        try
                        {
                            Elravik.Import.Import iImport = new Elravik.Import.Import();
                            // Parsing happens before any assignment, so if it fails, Script, Name
                            // and Type all keep their old values.
                            ScriptInfo scriptInfo = iImport.GetScriptInfo(editScriptForm.Script ?? string.Empty);
                            selectedImport.Script = editScriptForm.Script ?? string.Empty;
                            selectedImport.Name = scriptInfo.Name;
                            selectedImport.Type = scriptInfo.Type;
                        }
                        catch (Exception ex)
                        {

                            MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        // After saving, LoadImports sorts again, so a renamed import may move to
                        // another row.
                        ImportSettingsHandler.SaveSettings(_imports);
                        // Refresh the ListView to reflect any changes
                        LoadImports();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the service log viewer as a modal dialog.
        /// </summary>
        private void toolStripButtonViewServiceLogs_Click(object sender, EventArgs e)
        {
            var form = new ViewServiceLogs();
            form.ShowDialog();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Closing the form leads to Dispose, which disposes the components container with the
            // image list.
            Close();
        }
    }
}
