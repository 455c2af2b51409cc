using System;
using System.IO;
using Microsoft.Win32;

namespace MyOEM
{
    /// <summary>
    /// Can run on every start, since both steps act only the first time.
    /// </summary>
    class MyCheckUtil
    {
        /// <summary>系统自身完整性检测：备份应答文件，生成当前操作系统ＩＤ</summary>
        public static void Selfcheck()
        {
            try
            {
                string source = "C:\\Windows\\Panther\\Unattend.xml";
                string backup = "C:\\Recovery\\OEM\\Backup\\Unattend.xml";
                // 供 /ru 还原的备份，已有则不覆盖
                if (File.Exists(source) && !File.Exists(backup))
                {
                    Directory.CreateDirectory("C:\\Recovery\\OEM\\Backup");
                    File.Copy(source, backup);
                }

                // The OSID is generated once and kept, so later runs print the same ID.
                string key = "SOFTWARE\\MyOEM";
                string osid = RegistryControl.GetRegistryKeyValue(Registry.LocalMachine, key, "OSID").ToString();
                if (string.IsNullOrEmpty(osid))
                {
                    osid = Guid.NewGuid().ToString();
                    RegistryControl.SetRegistryString(Registry.LocalMachine, key, "OSID", osid);
                }
                Console.WriteLine("OSID: " + osid);
            }
            catch (Exception ex)
            {
                Program.ShowConsoleInfo("Selfcheck", ex);
            }
        }
    }
}
