/*
 * Shows the service log files from the application's common data folder in a read-only text box,
 * one file at a time. LoadLogs lists the files newest first and fills the drop-down. Setting the
 * drop-down's selection raises SelectedIndexChanged, which reads the chosen file, so the combo
 * positions and the _logFilesPath entries must stay in the same order. The search box and search
 * button both call SearchText, which remembers the last term and where its last match ended, so
 * repeated presses step through the matches. Refresh re-reads the current file, and Delete Logs
 * removes every listed file and then rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DalteRia
{
    public class ViewServiceLogs : Form
    {
        /// <summary>
        /// Position in textBoxLogs.Text where the next search starts. It is just past the end of
        /// the last match, or zero after a new term or a wrap.
        /// </summary>
        private int _lastSearchIndex;
        /// <summary>
        /// Full paths kept in the same order as the drop-down items, so SelectedIndex indexes this
        /// list directly.
        /// </summary>
        private List<string> _logFilesPath = [];
        private string _lastSearchTerm = "";
        private System.ComponentModel.IContainer components = null;
        private Button buttonOK;
        private System.Windows.Forms.TextBox textBoxLogs;
        private SplitContainer splitContainer1;
        private ToolStrip toolStripLogs;
        private ToolStripLabel toolStripLabelChooseLog;
        private ToolStripComboBox toolStripComboBoxLogs;
        private ToolStripButton toolStripButtonSearch;
        private ToolStripTextBox toolStripTextBoxSearch;
        private ToolStripButton toolStripButtonRefreshLog;
        private ToolStripButton toolStripButtonDeleteLogs;

        public ViewServiceLogs()
        {
            InitializeComponent();
            // Mono does not keep the designer's Size of the search box (it lays it out 1 px wide), only a minimum width; Windows looks the same either way.
            toolStripTextBoxSearch.TextBox.MinimumSize = new Size(200, 0);

            // LoadLogs runs before the text box settings below. Selecting the first item already
            // fills the text, and the lines that follow move the caret back to the top.
            LoadLogs();

            textBoxLogs.SelectionStart = 0;
            textBoxLogs.SelectionLength = 0;
            textBoxLogs.Multiline = true;
            textBoxLogs.ScrollBars = ScrollBars.Both;
            textBoxLogs.WordWrap = false;
            textBoxLogs.AcceptsReturn = true;
            textBoxLogs.AcceptsTab = true;
            textBoxLogs.Font = new Font("Consolas", 10);
            textBoxLogs.MaxLength = 1000000;
            textBoxLogs.BackColor = Color.White;
        }

        private void LoadLogs()
        {
            toolStripComboBoxLogs.Items.Clear();
            var logsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                AppSettings.ApplicationDataFolder);
            _logFilesPath =
                Directory.GetFiles(logsPath, "ServiceLog*.txt").ToList();
            // The comparison takes b before a, so the most recently written file comes first and
            // becomes the default selection at index 0.
            _logFilesPath.Sort((a, b) =>
                File.GetLastWriteTime(b).CompareTo(File.GetLastWriteTime(a)));

            // With no files the toolbar is disabled, so search, refresh and delete stay
            // unavailable while the form is open.
            if (_logFilesPath.Count == 0)
            {
                textBoxLogs.Text = "No log files found.";
                toolStripLogs.Enabled = false;
                return;
            }

            toolStripComboBoxLogs.Items.AddRange(_logFilesPath
                .Select(path => Path.GetFileName(path))
                .Select(fileName =>
                {
                    // A name of ServiceLog plus exactly eight digits plus .txt is shown as just
                    // the digits. Any other name that matched the pattern, such as ServiceLog.txt,
                    // is shown whole.
                    var match = Regex.Match(fileName, @"ServiceLog(\d{8})\.txt");
                    return match.Success ? match.Groups[1].Value : fileName;
                })
                .ToArray());
            // Setting the index raises SelectedIndexChanged, which loads the newest file into the
            // text box.
            toolStripComboBoxLogs.SelectedIndex = 0;
        }

        private void toolStripComboBoxLogs_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selected = toolStripComboBoxLogs.SelectedIndex;
            if (selected >= 0 && selected < _logFilesPath.Count)
            {
                // FileShare.ReadWrite lets the file be opened even while another process holds it
                // open for writing.
                using var fs = new FileStream(_logFilesPath[selected], FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite);
                using var sr = new StreamReader(fs);
                var logContent = sr.ReadToEnd();
                textBoxLogs.Text = logContent;
            }
            else
            {
                textBoxLogs.Text = "No log file selected.";
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void toolStripTextBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking the key as handled and suppressing it stops Enter from reaching the text
            // box's default key handling.
            if (e is { KeyCode: Keys.Enter })
            {
                SearchText();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void toolStripButtonSearch_Click(object sender, EventArgs e)
        {
            SearchText();
        }

        private void SearchText()
        {
            var searchTerm = toolStripTextBoxSearch.Text;
            if (!string.IsNullOrEmpty(searchTerm))
            {
                if (_lastSearchTerm != searchTerm)
                {
                    _lastSearchIndex = 0;
                    _lastSearchTerm = searchTerm;
                }

                // This guard protects IndexOf, which throws when the start index is past the end
                // of the text. That can happen after a shorter file is loaded or after a refresh.
                if (_lastSearchIndex > textBoxLogs.Text.Length)
                {
                    _lastSearchIndex = 0;
                }

                // Example: text "abcabc" and term "BC". The first press matches at 1 and stores 3,
                // and the second matches at 4 and stores 6. The third finds nothing from 6, so it
                // shows the message and wraps back to the match at 1.
                var index = textBoxLogs.Text.IndexOf(searchTerm, _lastSearchIndex, StringComparison.OrdinalIgnoreCase);
                if (index >= 0)
                {
                    textBoxLogs.SelectionStart = index;
                    textBoxLogs.SelectionLength = searchTerm.Length;
                    textBoxLogs.ScrollToCaret();
                    textBoxLogs.Focus();
                    _lastSearchIndex = index + searchTerm.Length;
                }
                else
                {
                    MessageBox.Show("No more matches found. The search will start again from the beginning.", "",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    _lastSearchIndex = 0;
                    // If the term is not in the text at all, nothing is selected and the index
                    // stays at zero.
                    index = textBoxLogs.Text.IndexOf(searchTerm, _lastSearchIndex, StringComparison.OrdinalIgnoreCase);
                    if (index >= 0)
                    {
                        textBoxLogs.SelectionStart = index;
                        textBoxLogs.SelectionLength = searchTerm.Length;
                        textBoxLogs.ScrollToCaret();
                        textBoxLogs.Focus();
                        _lastSearchIndex = index + searchTerm.Length;
                    }
                }
            }
        }

        private void toolStripButtonRefreshLog_Click(object sender, EventArgs e)
        {
            var selected = toolStripComboBoxLogs.SelectedIndex;
            if (selected >= 0 && selected < _logFilesPath.Count)
            {
                using var fs = new FileStream(_logFilesPath[selected], FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite);
                using var sr = new StreamReader(fs);
                var logContent = sr.ReadToEnd();
                textBoxLogs.Text = logContent;
                // Puts the caret at the end so the view scrolls to the last lines after the
                // reload. _lastSearchIndex is kept, so a later search continues from the old
                // position unless that position is now past the end.
                textBoxLogs.SelectionStart = textBoxLogs.Text.Length;
                textBoxLogs.SelectionLength = 0;
                textBoxLogs.ScrollToCaret();
            }
            else
            {
                textBoxLogs.Text = "No log file selected.";
            }
        }

        private void toolStripButtonDeleteLogs_Click(object sender, EventArgs e)
        {
            // Deleting is refused while ServiceHandler reports the named service as running.
            if (ServiceHandler.IsServiceRunning("Elravik API Connect Service"))
            {
                MessageBox.Show("The service is currently running. It must be stopped before deleting log files.",
                    "Service Running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var result = MessageBox.Show("Are you sure you want to delete all log files?", "Confirm Delete",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result == DialogResult.Yes)
            {
                // A failed delete is reported and the loop moves on, so one locked file does not
                // stop the rest.
                foreach (var filePath in _logFilesPath)
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Failed to delete log file {filePath}. Error: {ex.Message}", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                // Rebuilds the list from disk, so files that failed to delete stay listed. If
                // nothing is left, the toolbar is disabled.
                LoadLogs();
            }
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components is not null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The toolbar sits in the top panel of a split container fixed at 25 px, and the log text
        /// box fills the lower panel. The event handlers above are wired up here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewServiceLogs));
            buttonOK = new Button();
            textBoxLogs = new System.Windows.Forms.TextBox();
            splitContainer1 = new SplitContainer();
            toolStripLogs = new ToolStrip();
            toolStripLabelChooseLog = new ToolStripLabel();
            toolStripComboBoxLogs = new ToolStripComboBox();
            toolStripButtonSearch = new ToolStripButton();
            toolStripTextBoxSearch = new ToolStripTextBox();
            toolStripButtonRefreshLog = new ToolStripButton();
            toolStripButtonDeleteLogs = new ToolStripButton();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            toolStripLogs.SuspendLayout();
            SuspendLayout();
            // 
            // buttonOK
            // 
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.Location = new Point(713, 417);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 23);
            buttonOK.TabIndex = 3;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += buttonOK_Click;
            // 
            // textBoxLogs
            // 
            textBoxLogs.Dock = DockStyle.Fill;
            textBoxLogs.Location = new Point(0, 0);
            textBoxLogs.Multiline = true;
            textBoxLogs.Name = "textBoxLogs";
            textBoxLogs.ReadOnly = true;
            textBoxLogs.Size = new Size(776, 370);
            textBoxLogs.TabIndex = 2;
            // 
            // splitContainer1
            // 
            splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.IsSplitterFixed = true;
            splitContainer1.Location = new Point(12, 12);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(toolStripLogs);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(textBoxLogs);
            splitContainer1.Size = new Size(776, 399);
            splitContainer1.SplitterDistance = 25;
            splitContainer1.TabIndex = 4;
            // 
            // toolStripLogs
            // 
            toolStripLogs.BackColor = SystemColors.Control;
            toolStripLogs.GripStyle = ToolStripGripStyle.Hidden;
            toolStripLogs.Items.AddRange(new ToolStripItem[]
            {
                toolStripLabelChooseLog, toolStripComboBoxLogs, toolStripButtonSearch, toolStripTextBoxSearch,
                toolStripButtonRefreshLog, toolStripButtonDeleteLogs
            });
            toolStripLogs.Location = new Point(0, 0);
            toolStripLogs.Name = "toolStripLogs";
            toolStripLogs.Size = new Size(776, 25);
            toolStripLogs.TabIndex = 0;
            toolStripLogs.Text = "toolStripLogs";
            // 
            // toolStripLabelChooseLog
            // 
            toolStripLabelChooseLog.Name = "toolStripLabelChooseLog";
            toolStripLabelChooseLog.Size = new Size(67, 22);
            toolStripLabelChooseLog.Text = "Choose log";
            // 
            // toolStripComboBoxLogs
            // 
            toolStripComboBoxLogs.DropDownStyle = ComboBoxStyle.DropDownList;
            toolStripComboBoxLogs.Name = "toolStripComboBoxLogs";
            toolStripComboBoxLogs.Size = new Size(150, 25);
            toolStripComboBoxLogs.SelectedIndexChanged += toolStripComboBoxLogs_SelectedIndexChanged;
            // 
            // toolStripButtonSearch
            // 
            toolStripButtonSearch.Alignment = ToolStripItemAlignment.Right;
            toolStripButtonSearch.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonSearch.Image = (Image)resources.GetObject("toolStripButtonSearch.Image");
            toolStripButtonSearch.ImageTransparentColor = Color.Magenta;
            toolStripButtonSearch.Name = "toolStripButtonSearch";
            toolStripButtonSearch.Size = new Size(23, 22);
            toolStripButtonSearch.Text = "toolStripButtonS";
            toolStripButtonSearch.Click += toolStripButtonSearch_Click;
            // 
            // toolStripTextBoxSearch
            // 
            toolStripTextBoxSearch.Alignment = ToolStripItemAlignment.Right;
            toolStripTextBoxSearch.Name = "toolStripTextBoxSearch";
            toolStripTextBoxSearch.Size = new Size(200, 25);
            toolStripTextBoxSearch.KeyDown += toolStripTextBoxSearch_KeyDown;
            // 
            // toolStripButtonRefreshLog
            // 
            toolStripButtonRefreshLog.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonRefreshLog.Image = (Image)resources.GetObject("toolStripButtonRefreshLog.Image");
            toolStripButtonRefreshLog.ImageTransparentColor = Color.Magenta;
            toolStripButtonRefreshLog.Margin = new Padding(0, 1, 20, 2);
            toolStripButtonRefreshLog.Name = "toolStripButtonRefreshLog";
            toolStripButtonRefreshLog.Size = new Size(23, 22);
            toolStripButtonRefreshLog.Text = "Refresh";
            toolStripButtonRefreshLog.Click += toolStripButtonRefreshLog_Click;
            // 
            // toolStripButtonDeleteLogs
            // 
            toolStripButtonDeleteLogs.Image = (Image)resources.GetObject("toolStripButtonDeleteLogs.Image");
            toolStripButtonDeleteLogs.ImageTransparentColor = Color.Magenta;
            toolStripButtonDeleteLogs.Name = "toolStripButtonDeleteLogs";
            toolStripButtonDeleteLogs.Size = new Size(88, 22);
            toolStripButtonDeleteLogs.Text = "Delete Logs";
            toolStripButtonDeleteLogs.Click += toolStripButtonDeleteLogs_Click;
            // 
            // ViewServiceLogs
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Controls.Add(splitContainer1);
            Controls.Add(buttonOK);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MinimumSize = new Size(768, 486);
            Name = "ViewServiceLogs";
            StartPosition = FormStartPosition.CenterParent;
            Text = "ViewServiceLogs";
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            toolStripLogs.ResumeLayout(false);
            toolStripLogs.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
