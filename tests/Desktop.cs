using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DalteRia;
using Xunit;

namespace Elravik.Tests
{
    /// <summary>
    /// The desktop tests share settings.json, the stand-in service file and the forms' thread, so
    /// they run one at a time.
    /// </summary>
    [CollectionDefinition("Desktop", DisableParallelization = true)]
    public class DesktopCollection : ICollectionFixture<DesktopCollection.UserFiles>
    {
        /// <summary>
        /// Moves the user's settings.json and ServiceLog*.txt out of the program's data folder before
        /// the desktop tests and puts them back, unchanged, after them.
        /// </summary>
        public sealed class UserFiles : IDisposable
        {
            readonly string aside = Path.Combine(Path.GetTempPath(), "elravik-tests-aside-" + Guid.NewGuid().ToString("N"));

            public UserFiles() => Move(Desktop.DataFolder, aside);

            public void Dispose()
            {
                Move(aside, Desktop.DataFolder);
                Directory.Delete(aside);
            }

            static IEnumerable<string> Files(string folder) => Directory.Exists(folder)
                ? Directory.GetFiles(folder, "ServiceLog*.txt").Append(Path.Combine(folder, "settings.json")).Where(File.Exists)
                : Enumerable.Empty<string>();

            /// <summary>Replaces the files in to by those in from.</summary>
            static void Move(string from, string to)
            {
                Directory.CreateDirectory(to);
                foreach (string file in Files(to))
                    File.Delete(file);
                foreach (string file in Files(from))
                    File.Move(file, Path.Combine(to, Path.GetFileName(file)));
            }
        }
    }

    internal static class Desktop
    {
        public const string ServiceName = "Elravik API Connect Service";
        public static readonly string ServiceFile = Path.Combine(Path.GetTempPath(), "elravik-tests-services.txt");
        public static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppSettings.ApplicationDataFolder);
        public static readonly string SettingsFile = Path.Combine(DataFolder, "settings.json");

        /// <summary>Writes settings.json and the stand-in SCM file ("Stopped", "Running", or null for not installed).</summary>
        public static void Prepare(List<ImportSettings.Import> imports, string? serviceState = "Stopped")
        {
            Environment.SetEnvironmentVariable("SERVICE_CONTROL_FILE", ServiceFile);
            File.WriteAllText(ServiceFile, serviceState == null ? "" : ServiceName + "\t" + serviceState + "\n");
            ImportSettingsHandler.SaveSettings(imports);
        }

        /// <summary>The main window as Program starts it, shown so that its list selects the first row.</summary>
        public static Main ShowMain()
        {
            var main = new Main();
            main.Show();
            Application.DoEvents();
            return main;
        }

        /// <summary>All controls of a form, nested ones too.</summary>
        public static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public static ImportSettings.Import NewImport(string name, string type, string script = "") => new ImportSettings.Import { Name = name, Type = type, Script = script };

        public static T Get<T>(object form, string field) => (T)form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(form)!;

        public static void Call(object form, string method, params object?[] args) =>
            form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, args.Length == 0 ? null : args);

        /// <summary>
        /// Runs the action; each modal window it opens is handed to answer, which may fill it in and
        /// returns the result it is closed with. Returns each window's caption and message.
        /// </summary>
        public static List<string> Modal(Action action, Func<Form, DialogResult> answer)
        {
            var seen = new List<string>();
            var handled = new HashSet<Form>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !handled.Contains(f)).ToList())
                    {
                        handled.Add(form);
                        string message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) as string ?? "";
                        seen.Add(form.Text + ": " + message);
                        DialogResult result = answer(form);
                        if (result != DialogResult.None)
                            form.DialogResult = result;
                    }
                };
                timer.Start();
                action();
            }
            return seen;
        }

        public static List<string> Modal(Action action, DialogResult answer = DialogResult.OK) => Modal(action, form => answer);
    }
}
