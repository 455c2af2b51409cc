using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Ke.Tests
{
    /// <summary>
    /// One test's machine: its own HKCU (HOME), HKLM (MONO_REGISTRY_PATH), stand-in state
    /// (KE_STATE) and current folder, in which Ke.exe runs under mono.
    /// </summary>
    public sealed class Machine : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ke-" + Guid.NewGuid().ToString("N"));
        public string Work { get { return Path.Combine(Root, "work"); } }
        public string State { get { return Path.Combine(Root, "state"); } }

        public Machine()
        {
            Directory.CreateDirectory(Work);
            Directory.CreateDirectory(State);
        }

        public string Run(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ke.exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = Work;
            info.EnvironmentVariables["HOME"] = Root;
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            info.EnvironmentVariables["KE_STATE"] = State;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(State, "registry");
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        /// <summary>The stand-ins' log, "NAME ARGS" a line.</summary>
        public string Calls { get { return File.Exists(Path.Combine(State, "calls.log")) ? File.ReadAllText(Path.Combine(State, "calls.log")) : ""; } }

        public string ErrorLog { get { return File.ReadAllText(Work + "\\MyOEMError.log"); } }

        /// <summary>A file in the current folder, where a Windows path is one name under Mono.</summary>
        public string InWork(string name) { return Path.Combine(Work, name); }

        public string ValuesFile(string hive, string key)
        {
            string root = hive == "HKCU" ? Path.Combine(Root, ".mono", "registry", "CurrentUser") : Path.Combine(State, "registry", "LocalMachine");
            return Path.Combine(root, key.ToLower().Replace('\\', '/'), "values.xml");
        }

        /// <summary>A registry value as Mono keeps it, a multi-string joined by ','; null when absent.</summary>
        public string Value(string hive, string key, string name)
        {
            string file = ValuesFile(hive, key);
            XElement value = File.Exists(file) ? XDocument.Load(file).Root.Elements().FirstOrDefault(v => (string)v.Attribute("name") == name) : null;
            return value == null ? null : value.HasElements ? string.Join(",", value.Elements().Select(e => e.Value)) : value.Value;
        }

        public void SetValue(string hive, string key, string name, string type, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ValuesFile(hive, key)));
            new XElement("values", new XElement("value", new XAttribute("name", name), new XAttribute("type", type), text)).Save(ValuesFile(hive, key));
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
