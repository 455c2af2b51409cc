// Stands in for Windows: System.ServiceProcess.ServiceController, whose Mono version throws
// NotImplementedException. Compiled into Ke.exe only off Windows. It reads the services that the
// sc/net stand-in (stubs/windows-program) keeps in $KE_STATE/services, one file a service
// holding "running" or "stopped".
using System.IO;
using System.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

    public class ServiceController
    {
        private static readonly string Folder = Path.Combine(Environment.GetEnvironmentVariable("KE_STATE") ?? ".", "services");

        public ServiceController(string name) { ServiceName = name; }

        public string ServiceName { get; private set; }

        public void Close() { }

        public ServiceControllerStatus Status
        {
            get
            {
                string file = Path.Combine(Folder, ServiceName.ToLower());
                if (!File.Exists(file)) { throw new InvalidOperationException("Service " + ServiceName + " was not found."); }
                return File.ReadAllText(file).Trim() == "running" ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public static ServiceController[] GetServices()
        {
            if (!Directory.Exists(Folder)) { return new ServiceController[0]; }
            return Directory.GetFiles(Folder).Select(file => new ServiceController(Path.GetFileName(file))).ToArray();
        }
    }
}
