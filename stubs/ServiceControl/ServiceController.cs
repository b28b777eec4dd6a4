// Stand-in for the Windows Service Control Manager, which these machines lack (under Mono the
// framework's ServiceController.GetServices() throws NotImplementedException). Only what DalteRia
// calls: GetServices(), the (string) constructor, ServiceName, Status and Dispose, read from one
// plain text file of installed services and their states ("name<TAB>state" per line) that the
// sc.exe script beside this file writes. The file is $SERVICE_CONTROL_FILE, by default
// servicecontrol.txt in the temp folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController : IDisposable
    {
        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; }

        /// <summary>Read from the file each time; throws when the service is not installed.</summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (!ReadServices().TryGetValue(ServiceName, out var state))
                    throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
                return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), state, true);
            }
        }

        public static ServiceController[] GetServices()
        {
            return ReadServices().Keys.Select(name => new ServiceController(name)).ToArray();
        }

        public void Dispose()
        {
        }

        private static Dictionary<string, string> ReadServices()
        {
            string file = Environment.GetEnvironmentVariable("SERVICE_CONTROL_FILE");
            if (string.IsNullOrEmpty(file))
                file = Path.Combine(Path.GetTempPath(), "servicecontrol.txt");
            var services = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(file))
                foreach (string[] fields in File.ReadAllLines(file).Select(line => line.Split('\t')).Where(fields => fields.Length == 2))
                    services[fields[0]] = fields[1];
            return services;
        }
    }
}
