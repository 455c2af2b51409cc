using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MyOEM
{
    /// <summary>
    /// One handler per command-line switch. Each takes the raw switch text, validates it and
    /// reports errors to the console instead of throwing, so one bad switch does not stop the
    /// others.
    /// </summary>
    class Cmd
    {
        const string EXPLORER_KEY = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer";
        const string ADVANCED_KEY = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Advanced";
        const string DESKTOP_KEY = "Control Panel\\Desktop";
        const string AUTOROTATION_KEY = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\AutoRotation";
        const string WINDOWSUPDATE_KEY = "SOFTWARE\\Policies\\Microsoft\\Windows\\WindowsUpdate";
        static readonly RegistryKey HKCU = Registry.CurrentUser;
        static readonly RegistryKey HKLM = Registry.LocalMachine;
        /// <summary>与 RunMainThreadCode 相同的键名</summary>
        const string IE_MAIN_KEY = "SOFTWARE\\\\Microsoft\\\\Internet Explorer\\\\Main";

        /// <summary>
        /// Sends synthetic key presses; SetDefaultVolume uses it with the volume keys.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>桌面图标名称与 CLSID</summary>
        private static readonly Dictionary<string, string> DESKTOP_ICONS = new Dictionary<string, string>
        {
            { "computer", "{20D04FE0-3AEA-1069-A2D8-08002B30309D}" },
            { "user", "{59031a47-3f72-44a7-89c5-5595fe6b30ee}" },
            { "network", "{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}" },
            { "recycle", "{645FF040-5081-101B-9F08-00AA002F954E}" },
            { "control", "{5399E694-6CE5-4D6C-8FCE-1D8870FDCBA0}" },
        };

        /// <summary>第一个':'之后的参数</summary>
        private static string Value(string item)
        {
            // Only the first colon splits, so later colons stay in the value: "/x:C:\a" gives
            // "C:\a". With no colon the value is empty.
            int index = item.IndexOf(':');
            return index < 0 ? string.Empty : item.Substring(index + 1);
        }

        /// <summary>
        /// Split always yields at least one element, so values[0] can always be read; an empty
        /// value gives one empty string.
        /// </summary>
        private static string[] Values(string item)
        {
            return Value(item).Split(',');
        }

        /// <summary>参数为 min 到 max 之间的整数时返回该数，否则返回 -1</summary>
        private static int Number(string value, int min, int max)
        {
            int number;
            // -1 works as the failure marker only because every caller passes min >= 0.
            return int.TryParse(value, out number) && number >= min && number <= max ? number : -1;
        }

        /// <summary>写入注册表值（int 为 DWord，其余为 String）</summary>
        private static void SetValue(RegistryKey root, string subkey, string name, object value)
        {
            // Any value that is neither int nor string throws InvalidCastException here, which the
            // calling handler catches and reports.
            if (value is int) { RegistryControl.SetRegistryDWord(root, subkey, name, (int)value); }
            else { RegistryControl.SetRegistryString(root, subkey, name, (string)value); }
        }

        /// <summary>运行 Windows 程序，退出码非 0 时报告</summary>
        private static void Run(string functionName, string file, params string[] args)
        {
            // StartProcess returns -1 when the program cannot start, so launch failures are
            // reported here as well as non-zero exit codes. Output is captured and not shown.
            if (Utils.StartProcess(file, args, false) != 0)
            { Program.ShowConsoleInfo(functionName, null, "Fail to run " + file + " " + string.Join(" ", args)); }
        }

        private static void Invalid(string functionName, string item)
        {
            Program.ShowConsoleInfo(functionName, null, "Invalid argument: " + item);
        }

        /// <summary>OEM作者：注册的所有者与组织</summary>
        public static void OSAuthor(string item)
        {
            try
            {
                string[] values = Values(item);
                // The owner is required; the organization is optional and anything after the
                // second value is ignored.
                if (values[0].Length == 0) { Invalid("OSAuthor", item); return; }
                string key = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";
                SetValue(HKLM, key, "RegisteredOwner", values[0]);
                if (values.Length > 1 && values[1].Length > 0) { SetValue(HKLM, key, "RegisteredOrganization", values[1]); }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("OSAuthor", ex); }
        }

        /// <summary>OEM信息：制造商、型号、徽标 或 支持电话、时间、网址</summary>
        public static void CreateOSInfo(string item)
        {
            try
            {
                string[] values = Values(item);
                // Only the "/i:" prefix selects the manufacturer fields; every other prefix writes
                // the support fields.
                string[] names = item.ToLower().StartsWith("/i:") ? new[] { "Manufacturer", "Model", "Logo" } : new[] { "SupportPhone", "SupportHours", "SupportURL" };
                // Values are positional and empty slots are skipped, so ",,url" sets only
                // SupportURL. More than three values is rejected.
                if (values.All(value => value.Length == 0) || values.Length > names.Length) { Invalid("CreateOSInfo", item); return; }
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i].Length > 0) { SetValue(HKLM, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\OEMInformation", names[i], values[i]); }
                }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("CreateOSInfo", ex); }
        }

        /// <summary>Windows服务：启动类型、启动、停止、删除</summary>
        public static void ManagementWindowsService(string[] args)
        {
            try
            {
                foreach (string item in args)
                {
                    string myItem = item.ToLower();
                    // Items that are not service switches are skipped, so the whole argument list
                    // can be passed in.
                    if (!myItem.StartsWith("/s:") && !myItem.StartsWith("/service:")) { continue; }
                    // Start type and action come from the lowercased text so they match in any
                    // case, while the name on the next line keeps its original case.
                    string[] values = Value(myItem).Split(',');
                    string name = Values(item)[0];
                    string action = values.Length > 2 ? values[2] : string.Empty;
                    // Expected form is name,starttype[,action]; the start type is required even
                    // for stop or delete.
                    if (name.Length == 0 || values.Length < 2 || values.Length > 3 || !new[] { "auto", "demand", "disabled" }.Contains(values[1]) || !new[] { "", "start", "stop", "delete" }.Contains(action))
                    { Invalid("ManagementWindowsService", item); continue; }

                    // Delete ignores the start type. With no action only the start type changes,
                    // through sc config, which expects the space after "start=".
                    if (action == "delete")
                    {
                        if (!ServiceControl.UnInstallService(name)) { Program.ShowConsoleInfo("ManagementWindowsService", null, "Fail to delete " + name); }
                    }
                    else if (action.Length > 0) { ServiceControl.OperationService(name, values[1], action); }
                    else { Run("ManagementWindowsService", Utils.SC, "config", name, "start= " + values[1]); }
                }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ManagementWindowsService", ex); }
        }

        /// <summary>关闭微软在线拼写检查</summary>
        public static void ConfigMSSignature()
        {
            try { SetValue(HKCU, "Software\\Microsoft\\TabletTip\\1.7", "EnableSpellchecking", 0); }
            catch (Exception ex) { Program.ShowConsoleInfo("ConfigMSSignature", ex); }
        }

        /// <summary>关闭最近打开的文件与常用文件夹</summary>
        public static void CloseRecentOpen()
        {
            try
            {
                SetValue(HKCU, ADVANCED_KEY, "Start_TrackDocs", 0);
                SetValue(HKCU, EXPLORER_KEY, "ShowRecent", 0);
                SetValue(HKCU, EXPLORER_KEY, "ShowFrequent", 0);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("CloseRecentOpen", ex); }
        }

        /// <summary>不使用项目复选框</summary>
        public static void ClickItemOption()
        {
            try { SetValue(HKCU, ADVANCED_KEY, "AutoCheckSelect", 0); }
            catch (Exception ex) { Program.ShowConsoleInfo("ClickItemOption", ex); }
        }

        /// <summary>截取主屏幕，/pic 保存为 PNG，/cpic 保存为 JPG</summary>
        public static void ScreenShot(string item)
        {
            try
            {
                // Only the exact "/cpic" gives JPEG; anything else routed here saves PNG.
                bool jpeg = item.ToLower().Equals("/cpic");
                // Only the primary screen is captured, at its pixel bounds.
                Rectangle bounds = Screen.PrimaryScreen.Bounds;
                using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    { graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size); }
                    // The name has one-second resolution, so two shots in the same second write
                    // the same file.
                    string file = Path.Combine(Environment.CurrentDirectory, Environment.MachineName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + (jpeg ? ".jpg" : ".png"));
                    bitmap.Save(file, jpeg ? ImageFormat.Jpeg : ImageFormat.Png);
                    Console.WriteLine(file);
                }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ScreenShot", ex); }
        }

        /// <summary>运行外部程序</summary>
        public static void RunExternalExe(string item)
        {
            try
            {
                string[] values = Values(item);
                if (values[0].Length == 0) { Invalid("RunExternalExe", item); return; }
                // Comma-separated values after the program become its arguments, joined with
                // spaces without extra quoting.
                Run("RunExternalExe", values[0], values.Skip(1).ToArray());
            }
            catch (Exception ex) { Program.ShowConsoleInfo("RunExternalExe", ex); }
        }

        /// <summary>显示桌面图标，名称前加 - 为隐藏</summary>
        public static void ShowDesktopIcon(string item)
        {
            try
            {
                string[] names = Value(item).ToLower().Split(',');
                // All names are checked before any write, so one unknown name leaves every icon
                // unchanged. A leading "-" writes 1 (hide), otherwise 0 (show).
                if (names.Any(name => !DESKTOP_ICONS.ContainsKey(name.TrimStart('-')))) { Invalid("ShowDesktopIcon", item); return; }
                foreach (string name in names)
                {
                    SetValue(HKCU, EXPLORER_KEY + "\\HideDesktopIcons\\NewStartPanel", DESKTOP_ICONS[name.TrimStart('-')], name.StartsWith("-") ? 1 : 0);
                }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ShowDesktopIcon", ex); }
        }

        /// <summary>设置文件夹为系统隐藏属性，默认 C:\Recovery</summary>
        public static void AttribFolders(string item)
        {
            try
            {
                // Without a colon the default folder is used; "/x:" with nothing after it gives
                // one empty name and is rejected.
                string[] folders = item.Contains(":") ? Values(item) : new[] { "C:\\Recovery" };
                if (folders.Any(folder => folder.Length == 0)) { Invalid("AttribFolders", item); return; }
                // Quoted so folders with spaces reach attrib as one argument.
                foreach (string folder in folders) { Run("AttribFolders", Utils.ATTRIB, "+s", "+h", "\"" + folder + "\""); }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("AttribFolders", ex); }
        }

        /// <summary>屏幕自动旋转锁定：/rl 或 /rl:1 锁定，/rl:0 解锁</summary>
        public static void AutoRotationLock(string item)
        {
            try
            {
                // A bare switch means lock. The registry stores the opposite, so Enable is 1 -
                // locked: /rl:1 writes 0.
                int locked = Number(item.Contains(":") ? Value(item) : "1", 0, 1);
                if (locked < 0) { Invalid("AutoRotationLock", item); return; }
                SetValue(HKLM, AUTOROTATION_KEY, "Enable", 1 - locked);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("AutoRotationLock", ex); }
        }

        /// <summary>导入注册表文件，默认为程序目录下所有 .reg 文件</summary>
        public static void ImportRegFile(string item)
        {
            try
            {
                // With no colon and no .reg files in the program folder, nothing is imported and
                // nothing is reported.
                string[] files = item.Contains(":") ? Values(item) : Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.reg");
                if (files.Any(file => file.Length == 0)) { Invalid("ImportRegFile", item); return; }
                foreach (string file in files) { Run("ImportRegFile", Utils.REG, "import", "\"" + file + "\""); }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ImportRegFile", ex); }
        }

        /// <summary>导入开始菜单布局到默认用户，默认为程序目录下的 LayoutModification.xml</summary>
        public static void ImportStartlayouts(string item)
        {
            try
            {
                string source = item.Contains(":") ? Value(item) : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LayoutModification.xml");
                string folder = "C:\\Users\\Default\\AppData\\Local\\Microsoft\\Windows\\Shell";
                // The layout goes into the Default profile. An existing file is overwritten; a
                // missing source throws and is reported.
                Directory.CreateDirectory(folder);
                File.Copy(source, folder + "\\LayoutModification.xml", true);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ImportStartlayouts", ex); }
        }

        /// <summary>锁屏界面图片</summary>
        public static void SignInMode(string item)
        {
            try
            {
                if (Value(item).Length == 0) { Invalid("SignInMode", item); return; }
                SetValue(HKLM, "SOFTWARE\\Policies\\Microsoft\\Windows\\Personalization", "LockScreenImage", Value(item));
            }
            catch (Exception ex) { Program.ShowConsoleInfo("SignInMode", ex); }
        }

        /// <summary>使用习惯：屏幕保护时间、任务视图按钮、搜索框、桌面壁纸</summary>
        public static void WinSetting(string item)
        {
            try
            {
                string myItem = item.ToLower();
                // /t 不带参数时为 0
                string value = myItem.Equals("/t") ? "0" : Value(item);
                // Branches are chosen by prefix; "/t" matches any switch starting with it, such as
                // "/t:1". A value outside its range falls through to Invalid.
                if (myItem.StartsWith("/ss:") && Number(value, 0, int.MaxValue) >= 0)
                {
                    int seconds = Number(value, 0, int.MaxValue);
                    // The timeout is written as a string, not a DWord; 0 also turns the screen
                    // saver off.
                    SetValue(HKCU, DESKTOP_KEY, "ScreenSaveTimeOut", seconds.ToString());
                    SetValue(HKCU, DESKTOP_KEY, "ScreenSaveActive", seconds == 0 ? "0" : "1");
                }
                else if (myItem.StartsWith("/t") && Number(value, 0, 1) >= 0)
                { SetValue(HKCU, ADVANCED_KEY, "ShowTaskViewButton", Number(value, 0, 1)); }
                else if (myItem.StartsWith("/sd:") && Number(value, 0, 2) >= 0)
                { SetValue(HKCU, "Software\\Microsoft\\Windows\\CurrentVersion\\Search", "SearchboxTaskbarMode", Number(value, 0, 2)); }
                else if (myItem.StartsWith("/sp:") && value.Length > 0)
                {
                    SetValue(HKCU, DESKTOP_KEY, "Wallpaper", value);
                    RegistryControl.SetWallpaper(value);
                }
                else { Invalid("WinSetting", item); }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("WinSetting", ex); }
        }

        /// <summary>默认音量：先降到 0，再按每步 2% 升到指定值</summary>
        public static void SetDefaultVolume(string item)
        {
            try
            {
                int percent = Number(Value(item), 0, 100);
                if (percent < 0) { Invalid("SetDefaultVolume", item); return; }
                // 50 volume-down presses reach 0 from any level, then percent / 2 volume-up
                // presses follow. 37 gives 50 + 18 = 68 presses and ends at 36, because odd
                // percents round down.
                for (int i = 0; i < 50 + percent / 2; i++)
                {
                    // 0xAE and 0xAF are the volume-down and volume-up virtual keys.
                    byte key = (byte)(i < 50 ? 0xAE : 0xAF);
                    keybd_event(key, 0, 0, UIntPtr.Zero);
                    // Flag 2 is key-up; each press needs a down and an up event.
                    keybd_event(key, 0, 2, UIntPtr.Zero);
                }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("SetDefaultVolume", ex); }
        }

        /// <summary>音频设备增强效果：/wdm:0 关闭，/wdm:1 打开</summary>
        public static void SSTAudioDeviceEffects(string item)
        {
            try
            {
                // The stored property is the inverse of the switch: /wdm:1 writes 0 and /wdm:0
                // writes 1.
                int enable = Number(Value(item), 0, 1);
                if (enable < 0) { Invalid("SSTAudioDeviceEffects", item); return; }
                string render = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\MMDevices\\Audio\\Render";
                // Applied to every render endpoint listed under the key, not only the default
                // device.
                foreach (string endpoint in RegistryControl.ListRegistrySubkey(HKLM, render))
                {
                    SetValue(HKLM, render + "\\" + endpoint + "\\FxProperties", "{1da5d803-d492-4edd-8c23-e0c0ffee7f0e},5", 1 - enable);
                }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("SSTAudioDeviceEffects", ex); }
        }

        /// <summary>切换电源方案</summary>
        public static void ConfigPowercfg(string item)
        {
            try
            {
                PowerScheme scheme = new PowerScheme();
                string guid = Value(item);
                // Only GUIDs from the installed scheme list are accepted, compared without case;
                // an unknown GUID changes nothing.
                if (!scheme.listPowerScheme().Contains(guid, StringComparer.OrdinalIgnoreCase)) { Invalid("ConfigPowercfg", item); return; }
                // The current scheme is printed after setting it, as confirmation.
                if (scheme.setCurrentPowerScheme(guid)) { Console.WriteLine(scheme.getCurrentPowerScheme()); }
                else { Program.ShowConsoleInfo("ConfigPowercfg", null, "Fail to set power scheme " + guid); }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ConfigPowercfg", ex); }
        }

        /// <summary>显示缩放百分比</summary>
        public static void DisplayZoom(string item)
        {
            try
            {
                int percent = Number(Value(item), 100, 500);
                if (percent < 0) { Invalid("DisplayZoom", item); return; }
                // LogPixels is DPI at 96 per 100%: 150 gives 96 * 150 / 100 = 144, and 125 gives
                // 120. The range 100-500 maps to 96-480.
                SetValue(HKCU, DESKTOP_KEY, "LogPixels", 96 * percent / 100);
                SetValue(HKCU, DESKTOP_KEY, "Win8DpiScaling", 1);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("DisplayZoom", ex); }
        }

        /// <summary>默认显示方向：0、90、180、270 度</summary>
        public static void DefaultDisplayOrientation(string item)
        {
            try
            {
                int degrees = Number(Value(item), 0, 270);
                if (degrees < 0 || degrees % 90 != 0) { Invalid("DefaultDisplayOrientation", item); return; }
                // Stored as quarter turns, so 270 degrees becomes 3. A value like 45 passes the
                // range but fails the multiple-of-90 check.
                SetValue(HKLM, AUTOROTATION_KEY, "LastOrientation", degrees / 90);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("DefaultDisplayOrientation", ex); }
        }

        /// <summary>IE主页 /ieh:，第二主页 /ies:，关闭首次运行向导 /ief</summary>
        public static void IEBrowser(string item)
        {
            try
            {
                string myItem = item.ToLower();
                // URLs are checked for both /ieh and /ies. /ieh stores the whole value, commas
                // included, as one start page. /ies only collects URLs in the Program list and
                // writes nothing to the registry here.
                string[] urls = Values(item);
                // "/ief" must match exactly and takes no value.
                if (myItem.Equals("/ief"))
                { SetValue(HKLM, "SOFTWARE\\Policies\\Microsoft\\Internet Explorer\\Main", "DisableFirstRunCustomize", 1); }
                else if (urls.Any(url => url.Length == 0) || !(myItem.StartsWith("/ieh:") || myItem.StartsWith("/ies:")))
                { Invalid("IEBrowser", item); }
                else if (myItem.StartsWith("/ieh:"))
                { SetValue(HKCU, IE_MAIN_KEY, "Start Page", Value(item)); }
                else
                { Program.IEBROWSER_SECOND_HOMEPAGE.AddRange(urls); }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("IEBrowser", ex); }
        }

        /// <summary>Edge浏览器主页与启动页</summary>
        public static void EdgeBrowser(string item)
        {
            try
            {
                string[] urls = Values(item);
                if (urls.Any(url => url.Length == 0)) { Invalid("EdgeBrowser", item); return; }
                string key = "SOFTWARE\\Policies\\Microsoft\\Edge";
                // The first URL is also the home page.
                SetValue(HKLM, key, "HomepageLocation", urls[0]);
                // 4 makes Edge open the RestoreOnStartupURLs list at startup.
                SetValue(HKLM, key, "RestoreOnStartup", 4);
                // Entries are named "1", "2", ... in the order given.
                for (int i = 0; i < urls.Length; i++)
                { SetValue(HKLM, key + "\\RestoreOnStartupURLs", (i + 1).ToString(), urls[i]); }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("EdgeBrowser", ex); }
        }

        /// <summary>启用或禁用网络设备</summary>
        public static void NetWorkDevice(string item)
        {
            try
            {
                string[] values = Values(item);
                // Expected form is exactly name,enable|disable. The action is lowercased before it
                // goes to netsh.
                if (values.Length != 2 || values[0].Length == 0 || !new[] { "enable", "disable" }.Contains(values[1].ToLower())) { Invalid("NetWorkDevice", item); return; }
                // The name is quoted so interface names with spaces stay one argument.
                Run("NetWorkDevice", Utils.NETSH, "interface", "set", "interface", "name=\"" + values[0] + "\"", "admin=" + values[1].ToLower());
            }
            catch (Exception ex) { Program.ShowConsoleInfo("NetWorkDevice", ex); }
        }

        /// <summary>应用商店 OEM 名称</summary>
        public static void OemStoreName(string item)
        {
            try
            {
                if (Value(item).Length == 0) { Invalid("OemStoreName", item); return; }
                SetValue(HKLM, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Store", "OEMID", Value(item));
            }
            catch (Exception ex) { Program.ShowConsoleInfo("OemStoreName", ex); }
        }

        /// <summary>替换驱动 INF 文件中的设备ID，保持原编码</summary>
        public static void ModifyDriverConfigFile(string item)
        {
            try
            {
                string[] values = Values(item);
                if (values.Length != 3 || values.Any(value => value.Length == 0)) { Invalid("ModifyDriverConfigFile", item); return; }
                string text;
                Encoding encoding;
                // Encoding.Default is only the fallback; a byte order mark overrides it.
                using (StreamReader reader = new StreamReader(values[0], Encoding.Default, true))
                {
                    text = reader.ReadToEnd();
                    // CurrentEncoding is read after ReadToEnd because detection from the byte
                    // order mark happens on the first read.
                    encoding = reader.CurrentEncoding;
                }
                // Nothing is written when the old ID is absent, so the file stays untouched.
                if (!text.Contains(values[1])) { Program.ShowConsoleInfo("ModifyDriverConfigFile", null, values[1] + " not found in " + values[0]); return; }
                // Every occurrence is replaced, matching case exactly, and the file is written
                // back in the detected encoding.
                File.WriteAllText(values[0], text.Replace(values[1], values[2]), encoding);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ModifyDriverConfigFile", ex); }
        }

        /// <summary>任务栏通知区域图标自动隐藏</summary>
        public static void ShowTaskBarIcons(string item)
        {
            try
            {
                int enable = Number(Value(item), 0, 1);
                if (enable < 0) { Invalid("ShowTaskBarIcons", item); return; }
                // 1 turns auto-hide on; 0 shows all icons.
                SetValue(HKCU, EXPLORER_KEY, "EnableAutoTray", enable);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ShowTaskBarIcons", ex); }
        }

        /// <summary>Windows防火墙开关，默认打开</summary>
        public static void WinFirewall(string item)
        {
            try
            {
                // A bare switch turns the firewall on; an empty value after the colon is rejected.
                string state = item.Contains(":") ? Value(item).ToLower() : "on";
                if (!new[] { "on", "off" }.Contains(state)) { Invalid("WinFirewall", item); return; }
                Run("WinFirewall", Utils.NETSH, "advfirewall", "set", "allprofiles", "state", state);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("WinFirewall", ex); }
        }

        /// <summary>UAC 级别 0-5，默认 0</summary>
        public static void UACControl(string item)
        {
            try
            {
                // A bare switch sets level 0; an out-of-range level writes nothing.
                int level = Number(item.Contains(":") ? Value(item) : "0", 0, 5);
                if (level < 0) { Invalid("UACControl", item); return; }
                SetValue(HKLM, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Policies\\System", "ConsentPromptBehaviorAdmin", level);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("UACControl", ex); }
        }

        /// <summary>视觉效果 0-3</summary>
        public static void VisualEffects(string item)
        {
            try
            {
                int setting = Number(Value(item), 0, 3);
                if (setting < 0) { Invalid("VisualEffects", item); return; }
                SetValue(HKCU, EXPLORER_KEY + "\\VisualEffects", "VisualFXSetting", setting);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("VisualEffects", ex); }
        }

        /// <summary>休眠开关</summary>
        public static void HibernateState(string item)
        {
            try
            {
                string state = Value(item).ToLower();
                if (!new[] { "on", "off" }.Contains(state)) { Invalid("HibernateState", item); return; }
                Run("HibernateState", Utils.POWERCFG, "/hibernate", state);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("HibernateState", ex); }
        }

        /// <summary>修改计算机名</summary>
        public static void ModifyComputerName(string item)
        {
            try
            {
                string name = Value(item);
                if (name.Length == 0) { Invalid("ModifyComputerName", item); return; }
                // Both values get the same name so the computer name and host name stay equal.
                SetValue(HKLM, "SYSTEM\\CurrentControlSet\\Control\\ComputerName\\ComputerName", "ComputerName", name);
                SetValue(HKLM, "SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters", "NV Hostname", name);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ModifyComputerName", ex); }
        }

        /// <summary>电源按钮菜单中的睡眠、休眠、锁定项</summary>
        public static void ShowPowerButtonItem(string item)
        {
            try
            {
                string[] values = Value(item).ToLower().Split(',');
                Dictionary<string, string> names = new Dictionary<string, string> { { "sleep", "ShowSleepOption" }, { "hibernate", "ShowHibernateOption" }, { "lock", "ShowLockOption" } };
                // Expected form is item,0|1, where item is sleep, hibernate or lock in any case.
                if (values.Length != 2 || !names.ContainsKey(values[0]) || Number(values[1], 0, 1) < 0) { Invalid("ShowPowerButtonItem", item); return; }
                SetValue(HKLM, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FlyoutMenuSettings", names[values[0]], Number(values[1], 0, 1));
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ShowPowerButtonItem", ex); }
        }

        /// <summary>Office 界面语言，默认为系统界面语言</summary>
        public static void OfficeLayoutModification(string item)
        {
            try
            {
                string language = Value(item);
                // An empty value falls back to the user's UI language, stored lowercased, for
                // example "en-us".
                if (language.Length == 0) { language = new CultureInfo(SystemLanguage.UserDefaultUILanguage).Name; }
                SetValue(HKCU, "Software\\Microsoft\\Office\\16.0\\Common\\LanguageResources", "UILanguageTag", language.ToLower());
            }
            catch (Exception ex) { Program.ShowConsoleInfo("OfficeLayoutModification", ex); }
        }

        /// <summary>审核模式下完成部署：进入 OOBE 并重启、关机或退出</summary>
        public static void UpdateForAudit(string item)
        {
            try
            {
                string mode = Value(item).ToLower();
                // The mode is checked before audit mode, so a bad mode is reported even outside
                // audit mode. It is then passed to sysprep as a switch, such as "/reboot".
                if (!new[] { "reboot", "shutdown", "quit" }.Contains(mode)) { Invalid("UpdateForAudit", item); return; }
                if (!Utils.IsAuditMode()) { Program.ShowConsoleInfo("UpdateForAudit", null, "The system is not in audit mode"); return; }
                Run("UpdateForAudit", Utils.SYSPREP, "/oobe", "/" + mode);
            }
            catch (Exception ex) { Program.ShowConsoleInfo("UpdateForAudit", ex); }
        }

        /// <summary>启用或禁用 Windows 功能</summary>
        public static void ManagementWindowsFeatures(string item)
        {
            try
            {
                string[] values = Values(item);
                if (values.Length != 2 || values[0].Length == 0 || !new[] { "enable", "disable" }.Contains(values[1].ToLower())) { Invalid("ManagementWindowsFeatures", item); return; }
                // "NetFx3,enable" runs dism /online /enable-feature /featurename:NetFx3
                // /norestart, so no restart is triggered here.
                Run("ManagementWindowsFeatures", Utils.DISM, "/online", "/" + values[1].ToLower() + "-feature", "/featurename:" + values[0], "/norestart");
            }
            catch (Exception ex) { Program.ShowConsoleInfo("ManagementWindowsFeatures", ex); }
        }

        /// <summary>禁止 Windows 更新驱动：/pdu:1 禁止，/pdu:0 允许</summary>
        public static void PreventDriversUpdate(string item)
        {
            try
            {
                int prevent = Number(Value(item), 0, 1);
                if (prevent < 0) { Invalid("PreventDriversUpdate", item); return; }
                // The two values are inverse: /pdu:1 writes 1 here and 0 for SearchOrderConfig.
                SetValue(HKLM, WINDOWSUPDATE_KEY, "ExcludeWUDriversInQualityUpdate", prevent);
                SetValue(HKLM, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\DriverSearching", "SearchOrderConfig", 1 - prevent);
                new RegistryControl().UpdateGroupPolicy();
            }
            catch (Exception ex) { Program.ShowConsoleInfo("PreventDriversUpdate", ex); }
        }

        /// <summary>打开 UWP 应用，默认打开应用列表</summary>
        public static void OpenMetroApps(string item)
        {
            try
            {
                // Without a colon the apps folder itself opens; with one, the value is appended as
                // the app entry. The whole path is quoted as one explorer argument.
                Run("OpenMetroApps", Utils.EXPLORER, "\"shell:AppsFolder" + (item.Contains(":") ? "\\" + Value(item) : "") + "\"");
            }
            catch (Exception ex) { Program.ShowConsoleInfo("OpenMetroApps", ex); }
        }

        /// <summary>用户密码永不过期</summary>
        public static void UserAccountPasswordExpires(string item)
        {
            try
            {
                if (Value(item).Length == 0) { Invalid("UserAccountPasswordExpires", item); return; }
                // The account name goes inside single quotes in the wmic where clause.
                Run("UserAccountPasswordExpires", Utils.WMIC, "useraccount", "where", "name='" + Value(item) + "'", "set", "PasswordExpires=false");
            }
            catch (Exception ex) { Program.ShowConsoleInfo("UserAccountPasswordExpires", ex); }
        }

        /// <summary>自动更新：1 关闭，2-5 为 AUOptions</summary>
        public static void WindowsUpdate(string item)
        {
            try
            {
                int option = Number(Value(item), 1, 5);
                if (option < 0) { Invalid("WindowsUpdate", item); return; }
                string key = WINDOWSUPDATE_KEY + "\\AU";
                // Option 1 sets only NoAutoUpdate and leaves AUOptions as it was. Options 2-5
                // clear NoAutoUpdate and store the option.
                SetValue(HKLM, key, "NoAutoUpdate", option == 1 ? 1 : 0);
                if (option > 1) { SetValue(HKLM, key, "AUOptions", option); }
                new RegistryControl().UpdateGroupPolicy();
            }
            catch (Exception ex) { Program.ShowConsoleInfo("WindowsUpdate", ex); }
        }

        /// <summary>删除文件或文件夹、复制文件、结束进程</summary>
        public static void OperationSysApp(string item)
        {
            try
            {
                string[] values = Values(item);
                string operation = values[0].ToLower();
                // Directories are checked before files, and the directory delete is recursive. A
                // path that does not exist falls through to Invalid. Copy overwrites an existing
                // target.
                if (operation == "del" && values.Length == 2 && Directory.Exists(values[1])) { Directory.Delete(values[1], true); }
                else if (operation == "del" && values.Length == 2 && File.Exists(values[1])) { File.Delete(values[1]); }
                else if (operation == "copy" && values.Length == 3) { File.Copy(values[1], values[2], true); }
                else if (operation == "kill" && values.Length == 2)
                {
                    // The process name is given without ".exe"; no match kills nothing and reports
                    // nothing.
                    foreach (Process process in Process.GetProcessesByName(values[1])) { process.Kill(); }
                }
                else { Invalid("OperationSysApp", item); }
            }
            catch (Exception ex) { Program.ShowConsoleInfo("OperationSysApp", ex); }
        }

        /// <summary>替换核心显卡服务的程序文件</summary>
        public static void GFXDriverPatch(string item)
        {
            try
            {
                string[] values = Values(item);
                if (values.Length != 2 || values.Any(value => value.Length == 0)) { Invalid("GFXDriverPatch", item); return; }
                // ImagePath may be quoted and carry arguments: "\"C:\a b\svc.exe\" -x" gives C:\a
                // b\svc.exe. An unquoted path is cut at the first space.
                string imagePath = RegistryControl.GetRegistryKeyValue(HKLM, "SYSTEM\\CurrentControlSet\\Services\\" + values[0], "ImagePath").ToString().Trim();
                // 去掉引号与参数
                string program = imagePath.StartsWith("\"") ? imagePath.Split('"')[1] : imagePath.Split(' ')[0];
                if (program.Length == 0) { Invalid("GFXDriverPatch", item); return; }
                // The service is stopped before the copy because its running executable cannot be
                // overwritten. Afterwards it is set back to automatic start and started.
                ServiceControl.OperationService(values[0], "demand", "stop");
                File.Copy(values[1], program, true);
                ServiceControl.OperationService(values[0], "auto", "start");
            }
            catch (Exception ex) { Program.ShowConsoleInfo("GFXDriverPatch", ex); }
        }
    }
}
