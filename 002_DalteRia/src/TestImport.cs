/*
 * Form that tests one import setting: it runs the import engine for a file, SQL or API setting,
 * shows the resulting rows in a grid, and can then post them to an API. An Import click goes
 * through RunImport to ImportFile or ImportSQLAndAPI. Each of these replaces the shared _imported
 * table and runs the engine on a worker task. Meanwhile the UI thread stays in a polling loop that
 * updates a WaitForm and pumps messages until the task ends. Only after that loop is _imported
 * formatted and bound to the grid. The send button reads the same table and is enabled only after
 * a run that left rows.
 */
using static DalteRia.ImportSettings;
using Elravik.Import;
using System.Data;
using System.Diagnostics;
using System.Text;


namespace DalteRia {
    public partial class TestImport : Form {
        /// <summary>
        /// The setting under test, fixed at construction; SetupForm and every import read it, and a
        /// null one makes SetupForm throw.
        /// </summary>
        private ImportSettings.Import _importSetting;
        /// <summary>
        /// Rows of the last run: each import replaces it, the worker task fills it, and the send
        /// button posts it.
        /// </summary>
        private DataTable _imported = new DataTable();

        public TestImport(ImportSettings.Import importSetting) {
            InitializeComponent();

            _importSetting = importSetting;

            // Must follow InitializeComponent, because it configures the controls that call
            // creates.
            SetupForm();
        }
        private void SetupForm() {
            this.Text = "Test Import: " + _importSetting.Name;

            dataGridViewResult.DoubleBuffered(true);

            toolStripStatusLabelImportInfo.Text = "";

            // Stays off until a run leaves rows in _imported.
            toolStripButtonSendToAPI.Enabled = false;

            // File imports use no period or entity, so both pickers are hidden.
            if (_importSetting.ImportType == ImportType.File) {
                toolStripLabelPeriod.Visible = false;
                toolStripComboBoxPeriod.Visible = false;

                toolStripLabelEntity.Visible = false;
                toolStripComboBoxEntities.Visible = false;
            } else {
                // Entities fill the picker with the first one preselected; with none the picker is
                // hidden and left empty, which ImportSQLAndAPI takes as no entity parameter.
                if (_importSetting.Settings.Entities.Count > 0) {
                    foreach (string entity in _importSetting.Settings.Entities) {
                        toolStripComboBoxEntities.Items.Add(entity);
                    }

                    toolStripComboBoxEntities.SelectedIndex = 0;
                } else {
                    toolStripLabelEntity.Visible = false;
                    toolStripComboBoxEntities.Visible = false;
                }

                // Lists the current month and the eleven before it as yyyyMM, newest first; in a
                // March the list runs from this year's 03 down to last year's 04, with AddMonths
                // crossing the year boundary.
                for (int i = 0; i < 12; i++) {
                    DateTime tempDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    tempDate = tempDate.AddMonths(-i);
                    string period = tempDate.Year.ToString() + tempDate.Month.ToString().PadLeft(2, '0');
                    toolStripComboBoxPeriod.Items.Add(period);
                }

                // Preselects the current month.
                toolStripComboBoxPeriod.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Dispatches on ImportType, then sets the send button from the row count the run left.
        /// </summary>
        private void RunImport() {
            toolStripStatusLabelImportInfo.Text = "Importing transactions...";

            // SQL and API share one path; any other type shows an error and returns before the
            // send button is touched.
            if (_importSetting.ImportType == ImportType.File) {
                ImportFile();
            }
            else if (_importSetting.ImportType == ImportType.SQL || _importSetting.ImportType == ImportType.API) {
                ImportSQLAndAPI();
            } else {
                MessageBox.Show("Unknown import type: " + _importSetting.ImportType.ToString() , "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //Enable 'Send transactions to API button if data was imported
            if (_imported.Rows.Count > 0) {
                toolStripButtonSendToAPI.Enabled = true;
            } else {
                toolStripButtonSendToAPI.Enabled = false;
            }
            
        }
        private void ImportFile() {
            // Starts empty; each file's rows are merged into it in turn.
            _imported = new DataTable();
            string importPath = _importSetting.FileSettings.ImportPath;
            string fileFilter = _importSetting.FileSettings.FileFilter;
            string archivePath = _importSetting.FileSettings.ArchiveImportPath;

            var import = new Elravik.Import.Import();

            string[] files;
            try {
                // A bad path or filter throws here and ends the run with the exception's message.
                files = Directory.GetFiles(importPath, fileFilter);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // No matching files ends the run with a notice; _imported is already empty here.
            if (files.Count() == 0) {
                MessageBox.Show("No files found in the import path: " + importPath, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try {
                using (WaitForm wait = new WaitForm("Importing files...")) {
                    wait.Show();

                    foreach (var filePath in files) {
                        // Each file gets its own ImportResult, so one file's error does not carry
                        // over to the next.
                        var importResult = new ImportResult();
                        // Each file is read fully into memory and passed to the engine
                        // base64-encoded, together with its path.
                        byte[] fileContent = File.ReadAllBytes(filePath);
                        string fileContentBase64 = Convert.ToBase64String(fileContent);

                        // The worker both runs the engine and merges into _imported; the UI thread
                        // leaves _imported alone until the loop below sees the task complete.
                        var importTask = Task.Run(() => {
                            import.ExecuteImport(importResult, _importSetting.Script, filePath, fileContentBase64, true);
                            _imported.Merge(importResult.Result);
                        });

                        // Polls the task while pumping messages, so the WaitForm repaints and its
                        // cancel request is noticed; Processed is read live while the worker runs.
                        while (!importTask.IsCompleted) {
                            if (wait.CancelRequested) {
                                wait.UpdateInfo("Cancelling import...");
                                Application.DoEvents();

                                // Cancellation is cooperative: the flag asks the engine to stop,
                                // and the loop goes on until the task has ended.
                                importResult.CancelImportProcess = true;
                                continue;
                            }

                            wait.UpdateInfo("Processing file: " + Path.GetFileName(filePath) + "\r\n\r\nImported: " + importResult.Processed.ToString());
                            Application.DoEvents();
                        }

                        // A cancelled import starts no further files.
                        if (wait.CancelRequested)
                            break;

                        //If Import error, show error message, but continue with next file
                        if (importResult.ExceptionType != ImportResult.Exception.None) {
                            string msg = GetImportEngineErrorMessage(importResult);

                            // Errors are reported per file, and the loop then moves on to the next
                            // file.
                            MessageBox.Show("Error: check import script or import file:\r\n" + msg, "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            } catch (Exception ex) {
                // An exception here, such as a file that cannot be read, ends the run before
                // formatting and binding, so the grid keeps its earlier data source.
                MessageBox.Show(ex.Message, "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // FixDataTableColumnFormat returns the table to keep, so it is assigned back before
            // binding.
            _imported = DataUtility.FixDataTableColumnFormat(_imported);

            dataGridViewResult.DataSource = _imported;
            
            toolStripStatusLabelImportInfo.Text = "Imported transactions: " + _imported.Rows.Count;
        }
        private void ImportSQLAndAPI() {
            // A fresh table per run, so a failed run leaves no rows of an earlier one to send.
            _imported = new DataTable();
            var import = new Elravik.Import.Import();
            var importResult = new ImportResult();

            //Replace @Period in script with period value
            string period = toolStripComboBoxPeriod.Text;
            // Every @Period becomes the selected yyyyMM text in single quotes, so the script
            // receives a string literal.
            string scriptWithValues = _importSetting.Script.Replace("@Period", "'" + period + "'");

            //Replace entities parameter
            if (toolStripComboBoxEntities.Items.Count > 0) {
                string entity = toolStripComboBoxEntities.Text;
                if (_importSetting.ImportType == ImportType.SQL) {
                    // For SQL each quote is doubled, so the value stays one literal: a'b becomes
                    // 'a''b'; API scripts get it unchanged.
                    entity = entity.Replace("'", "''");
                }
                // Plain text replacement of every occurrence of the configured parameter name.
                scriptWithValues = scriptWithValues.Replace(_importSetting.Settings.EntitiesParameterName, "'" + entity + "'");
            }

            // Started before the wait form opens, so both the live and the final time cover the
            // whole run.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            try {
                 using (WaitForm wait = new WaitForm("Importing files...")) {
                    wait.Show();

                    var importTask = Task.Run(() => {
                        import.ExecuteImport(importResult, scriptWithValues, "", "", true);
                        // Replaces _imported wholesale, unlike the per-file merge used for file
                        // imports. An import that failed before making a table leaves it empty.
                        _imported = importResult.Result ?? new DataTable();
                    });

                    // Same polling pattern as ImportFile, with the elapsed time added to the
                    // progress text.
                    while (!importTask.IsCompleted) {
                        if (wait.CancelRequested) {
                            wait.UpdateInfo("Cancelling import...");
                            Application.DoEvents();

                            // The loop goes on until the task has ended, so _imported is not
                            // read while the worker still writes it.
                            importResult.CancelImportProcess = true;
                            continue;
                        }

                        //Show time in minutes and seconds
                        string time = "Time: " + ((int)stopwatch.Elapsed.TotalMinutes).ToString().PadLeft(2, '0') + ":" + stopwatch.Elapsed.Seconds.ToString().PadLeft(2, '0');

                        //Show info depending on import type
                        if (_importSetting.ImportType == ImportType.API) {
                            // API runs show the requested date range and the retrieved count from
                            // APIProcessingInfo, read on each pass while the worker runs.
                            var sb = new StringBuilder();
                            sb.Append(time);
                            sb.Append("\r\nFetching date ");
                            sb.Append(importResult.APIProcessingInfo.RequestDateFrom.ToShortDateString());
                            sb.Append(" - ");
                            sb.Append(importResult.APIProcessingInfo.RequestDateTo.ToShortDateString());
                            sb.Append("\r\nRetrieved transactions: ");
                            sb.Append(importResult.APIProcessingInfo.ProcessedTransactions.ToString());

                            wait.UpdateInfo(sb.ToString());
                        } else {
                            // The SQL path shows only the elapsed time and the Processed counter.
                            wait.UpdateInfo(time + ", Processing: " + importResult.Processed.ToString());
                        }

                        Application.DoEvents();
                    }

                    //Show import error message to user
                    if (importResult.ExceptionType != ImportResult.Exception.None) {
                        string msg = GetImportEngineErrorMessage(importResult);

                        MessageBox.Show("Error: check import script or import file:\r\n" + msg, "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            } catch (Exception ex) {
                // As in ImportFile, an exception here skips formatting and binding.
                MessageBox.Show(ex.Message, "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            _imported = DataUtility.FixDataTableColumnFormat(_imported);

            // Stopped only after formatting, so the reported time includes that step.
            stopwatch.Stop();

            dataGridViewResult.DataSource = _imported;

            // Whole minutes, so a run of 1h05m03s shows as 65:03.
            string importDuration = " | Time: " + ((int)stopwatch.Elapsed.TotalMinutes).ToString().PadLeft(2, '0') + ":" + stopwatch.Elapsed.Seconds.ToString().PadLeft(2, '0');
            toolStripStatusLabelImportInfo.Text = "Imported transactions: " + _imported.Rows.Count.ToString() + importDuration;
        }
        /// <summary>
        /// Builds text for General and Method failures only; any other exception type gives an
        /// empty string, and the message box then shows just its heading.
        /// </summary>
        private static string GetImportEngineErrorMessage(ImportResult importResult) {
            var sb = new StringBuilder();

            if (importResult.ExceptionType == ImportResult.Exception.General) {
                sb.AppendLine("General exception: " + importResult.GeneralException.ExceptionMessage);
                sb.AppendLine("General exception info: " + importResult.GeneralException.Info);
                sb.AppendLine();
            }

            if (importResult.ExceptionType == ImportResult.Exception.Method) {
                sb.AppendLine("Method exception: " + importResult.MethodException.ExceptionMessage);
                sb.AppendLine("Method type: " + importResult.MethodException.MethodType);
                // An ErrorRow of 0 is shown as Row: 1.
                sb.AppendLine("Row: " + (importResult.MethodException.ErrorRow + 1)); //+1 so that it is correct for the user
                sb.AppendLine("Column: " + importResult.MethodException.Column);
                sb.AppendLine("Content: '" + importResult.MethodException.Content + "'");
                sb.AppendLine();
            }

            return sb.ToString();
        }
        private void buttonClose_Click(object sender, EventArgs e) {
            this.Close();
        }
        private void toolStripButtonImport_Click(object sender, EventArgs e) {
            RunImport();
        }
        /// <summary>
        /// Posts the current _imported rows with the setting's API client credentials; the secret
        /// is decrypted only for this call.
        /// </summary>
        private void toolStripButtonSendToAPI_Click(object sender, EventArgs e) {
            var postApi = new PostApiHandler();

            try {
                string tokenUrl = _importSetting.APISettings.TokenUrl;
                string apiUrl = _importSetting.APISettings.ApiUrl;
                string clientId = _importSetting.APISettings.ClientId;
                // A decryption failure lands in the same catch as a send failure, and nothing is
                // posted.
                string clientSecret = SecretEncryptionHandler.Decrypt(_importSetting.APISettings.EncryptedClientSecret);

                Cursor.Current = Cursors.WaitCursor;

                // Runs on the UI thread, so the form does not respond until Execute returns; its
                // returned text is shown in the success message.
                string sent = postApi.Execute(_imported, tokenUrl, apiUrl, clientId, clientSecret);

                Cursor.Current = Cursors.Default;

                MessageBox.Show("Data sent successfully: " + sent, "API Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "API Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
