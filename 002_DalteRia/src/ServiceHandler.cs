/*
 * Checks whether the current user is in the Administrators role, and whether a Windows service
 * exists and is running. It also creates, deletes, starts or stops a service by launching sc.exe
 * with an elevation request. The four sc.exe methods share one pattern: build an argument string
 * from quote-stripped values, then start sc.exe through the shell with the runas verb. They return
 * once the process has started, without waiting for it to finish or reading its exit code. A call
 * to IsServiceInstalled or IsServiceRunning right after one of them can therefore still see the
 * old state.
 */
using System.Diagnostics;
using System.Security.Principal;
using System.ServiceProcess;

namespace DalteRia {
    class ServiceHandler {
        public static bool IsUserAdministrator() {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        public static bool IsServiceInstalled(string serviceName) {
            // Enumerates the local machine's services and matches on service name ignoring case,
            // so "spooler" finds "Spooler"; display names are not compared.
            return ServiceController.GetServices().Any(s => s.ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase));
        }
        public static bool IsServiceRunning(string serviceName) {
            // Any exception, such as the one raised when no service has this name, yields false,
            // so false does not tell a stopped service from a missing one; paused or pending
            // states also give false.
            try {
                using (ServiceController sc = new ServiceController(serviceName)) {
                    return sc.Status == ServiceControllerStatus.Running;
                }
            } catch {
                // Service might not exist
                return false;
            }
        }
        /// <summary>
        /// Removes every double quote and turns null into an empty string, so the value cannot end
        /// the quoted argument it is placed in; a"b becomes ab.
        /// </summary>
        private static string SanitizeArgument(string value) {
            return (value ?? "").Replace("\"", "");
        }
        public static void InstallService(string serviceName, string exePath) {
            // sc.exe requires the space after binPath= and start=; start= auto sets the service to
            // start automatically with Windows.
            string arguments = $"create \"{SanitizeArgument(serviceName)}\" binPath= \"{SanitizeArgument(exePath)}\" start= auto";

            // runas only takes effect because UseShellExecute is true; it raises the UAC prompt,
            // and declining it makes Start throw a Win32Exception.
            ProcessStartInfo psi = new ProcessStartInfo {
                FileName = "sc.exe",
                Arguments = arguments,
                Verb = "runas", // Ensure the process runs as administrator
                CreateNoWindow = true,
                UseShellExecute = true
            };

            using Process process = new Process { StartInfo = psi };
            // Returns as soon as sc.exe is launched; disposing the Process releases only this
            // handle and does not stop sc.exe.
            process.Start();
        }
        public static void UninstallService(string serviceName) {
            // Same launch pattern as InstallService, with only the service name passed.
            string arguments = $"delete \"{SanitizeArgument(serviceName)}\"";

            ProcessStartInfo psi = new ProcessStartInfo {
                FileName = "sc.exe",
                Arguments = arguments,
                Verb = "runas", // Ensure the process runs as administrator
                CreateNoWindow = true,
                UseShellExecute = true
            };

            using Process process = new Process { StartInfo = psi };
            process.Start();
        }
        public static void StartService(string serviceName) {
            // Same launch pattern; sc.exe start only asks the service to start and does not report
            // whether it reached Running.
            string arguments = $"start \"{SanitizeArgument(serviceName)}\"";

            ProcessStartInfo psi = new ProcessStartInfo {
                FileName = "sc.exe",
                Arguments = arguments,
                Verb = "runas", // Ensure the process runs as administrator
                CreateNoWindow = true,
                UseShellExecute = true
            };

            using Process process = new Process { StartInfo = psi };
            process.Start();
        }
        public static void StopService(string serviceName) {
            // Same launch pattern; the stop request is not awaited here either.
            string arguments = $"stop \"{SanitizeArgument(serviceName)}\"";

            ProcessStartInfo psi = new ProcessStartInfo {
                FileName = "sc.exe",
                Arguments = arguments,
                Verb = "runas", // Ensure the process runs as administrator
                CreateNoWindow = true,
                UseShellExecute = true
            };

            using Process process = new Process { StartInfo = psi };
            process.Start();
        }
    }
}
