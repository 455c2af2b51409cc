using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace MyOEM
{
    /// <summary>
    /// Shared flags and helpers for running system programs.
    /// </summary>
    class Utils
    {
        /// <summary>命令行中 /ru 出现的次数</summary>
        public static int IS_REPLACE_UNATTEND = 0;

        /// <summary>需要写注册表的命令个数</summary>
        public static int IS_UPDATE_REGISTRY = 0;

        //Windows 系统程序
        public const string SC = "sc.exe";
        public const string NET = "net.exe";
        public const string POWERCFG = "powercfg.exe";
        public const string GPUPDATE = "gpupdate.exe";
        public const string REG = "reg.exe";
        public const string NETSH = "netsh.exe";
        public const string DISM = "dism.exe";
        public const string ATTRIB = "attrib.exe";
        public const string WMIC = "wmic.exe";
        public const string EXPLORER = "explorer.exe";
        public static readonly string SYSPREP = Path.Combine(Environment.SystemDirectory, "Sysprep", "sysprep.exe");

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>本程序名称（不含扩展名）</summary>
        public static string AppName()
        {
            return Assembly.GetExecutingAssembly().GetName().Name;
        }

        /// <summary>运行外部程序并等待结束，返回退出码；无法启动时返回 -1</summary>
        public static int StartProcess(string file, string[] args, bool showOutput)
        {
            string output;
            // With showOutput false the output is captured and discarded, so it never reaches the
            // console.
            return Run(file, args, !showOutput, out output);
        }

        /// <summary>运行外部程序并返回其标准输出</summary>
        public static string StartProcess_str(string file, string[] args)
        {
            string output;
            Run(file, args, true, out output);
            return output;
        }

        private static int Run(string file, string[] args, bool capture, out string output)
        {
            output = string.Empty;
            try
            {
                // Arguments are joined with spaces without quoting; callers quote values that may
                // contain spaces.
                ProcessStartInfo info = new ProcessStartInfo(file, string.Join(" ", args));
                // Shell execute must be off for output redirection.
                info.UseShellExecute = false;
                info.RedirectStandardOutput = capture;
                using (Process process = Process.Start(info))
                {
                    // Output is read to the end before WaitForExit, because waiting first can
                    // block forever once the child fills the pipe.
                    if (capture) { output = process.StandardOutput.ReadToEnd(); }
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                Program.ShowConsoleInfo("StartProcess " + file, ex);
                // A program that itself exits with -1 cannot be told apart from a launch failure.
                return -1;
            }
        }

        /// <summary>系统是否处于审核模式</summary>
        public static bool IsAuditMode()
        {
            // Only the string "1" counts as audit mode.
            return RegistryControl.GetRegistryKeyValue(Registry.LocalMachine, "SYSTEM\\Setup", "AuditInProgress").ToString() == "1";
        }

        /// <summary>把本程序所在目录加入系统环境变量 Path</summary>
        public static void SetSysPath()
        {
            try
            {
                string key = "SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment";
                // The trailing slash is removed so the entry compares equal to an existing
                // "C:\Tools" entry.
                string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
                // 按原样读取，保留 %SystemRoot% 等变量
                string path = (string)Registry.LocalMachine.CreateSubKey(key).GetValue("Path", string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);
                // Entries are compared without case; a match leaves Path untouched.
                if (path.Split(';').Contains(dir, StringComparer.OrdinalIgnoreCase)) { return; }
                // Written back as an expandable string so the kept variables still expand: "a;b;"
                // becomes "a;b;C:\Tools".
                RegistryControl.SetRegistryExpand(Registry.LocalMachine, key, "Path", path.Length > 0 ? path.TrimEnd(';') + ";" + dir : dir);
                RegistryControl.UpdateRegistry();
            }
            catch (Exception ex)
            {
                Program.ShowConsoleInfo("SetSysPath", ex);
            }
        }
    }
}
