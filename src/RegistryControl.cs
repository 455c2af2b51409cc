/*
 * Wraps Windows registry access, service management and power-plan switching for a console tool.
 * The static RegistryControl helpers take a root key and a subkey path and open the subkey on
 * every call. Setters call IsExistRegistryKey first to choose between opening the key writable and
 * creating it. Readers return values as objects, with binary and multi-string data flattened into
 * strings. ServiceControl and PowerScheme run external commands through Utils.StartProcess and
 * treat a zero return as success. PowerScheme also parses Utils.StartProcess_str text output to
 * pull out GUIDs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Security.Principal;


namespace MyOEM
{
    class RegistryControl
    {

        /// <summary>
        /// Broadcasting to HWND_BROADCAST delivers the message to every top-level window.
        /// </summary>
        const int WM_SETTINGCHANGE = 0x1A;
        const int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Standard SystemParametersInfo action code and flag bits, used only by SetWallpaper.
        /// </summary>
        const int SetDesktopWallpaper = 20;
        const int UpdateIniFile = 0x01;
        const int SendWinIniChange = 0x02;

        /// <summary>
        /// Flags can be combined, but only SMTO_ABORTIFHUNG is used here.
        /// </summary>
        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }
        /// <summary>
        /// lParam is declared as a string, so the text passed in is marshalled as a pointer to that
        /// string.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessageTimeout(IntPtr windowHandle, uint Msg, IntPtr wParam, string lParam, SendMessageTimeoutFlags flags, uint timeout, out IntPtr result);
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

        /// <summary>
        /// Despite its name this writes nothing. It tells windows that environment settings changed
        /// by broadcasting WM_SETTINGCHANGE with "Environment". SMTO_ABORTIFHUNG with a 200 ms
        /// timeout keeps a hung window from blocking the caller. The return value and result are
        /// ignored.
        /// </summary>
        public static void UpdateRegistry()
        {
            IntPtr result;
            SendMessageTimeout(new IntPtr(HWND_BROADCAST), WM_SETTINGCHANGE, IntPtr.Zero, "Environment", SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 200, out result);
        }

        /// <summary>
        /// This is an instance method, unlike the static helpers, so callers need a RegistryControl
        /// object. A nonzero return from Utils.StartProcess only produces a console message and is
        /// not reported to the caller.
        /// </summary>
        public void UpdateGroupPolicy()
        {
            string[] commandParam = { "/force", "/wait:1" };
            if (Utils.StartProcess(Utils.GPUPDATE, commandParam, false) != 0)
            {
                Program.ShowConsoleInfo("gpupdateReg", null, "Fail to reload regedit");
            }

        }

        public static void SetWallpaper(string path)
        {
            // Both flags are set, so the change is saved to the user profile and broadcast to
            // other windows. The return value is not checked.
            SystemParametersInfo(SetDesktopWallpaper, 0, path, SendWinIniChange | UpdateIniFile);
        }

        /// <summary>
        /// A null or empty subkey lists the children of root itself. A subkey that does not exist
        /// gives an empty list rather than null.
        /// </summary>
        public static List<string> ListRegistrySubkey(RegistryKey root, string subkey = null)
        {
            List<string> keyList = new List<string>();
            string[] names = root.GetSubKeyNames();

            if (!string.IsNullOrEmpty(subkey))
            {
                RegistryKey rk = root.OpenSubKey(subkey);
                names = rk == null ? new string[0] : rk.GetSubKeyNames();

            }
            foreach (string keyname in names)
                keyList.Add(keyname);

            return keyList;
        }

        /// <summary>
        /// The subkey must exist, because there is no null check on rk before GetValueNames.
        /// Callers can test first with IsExistRegistrySubkey.
        /// </summary>
        public static List<string> ListRegistryKeyName(RegistryKey root, string subkey)
        {
            List<string> kName = new List<string>();
            RegistryKey rk = root.OpenSubKey(subkey);
            foreach (string name in rk.GetValueNames())
                kName.Add(name);

            return kName;
        }

        /// <summary>
        /// The key is opened read-only and the result only depends on whether OpenSubKey returns
        /// null.
        /// </summary>
        public static bool IsExistRegistrySubkey(RegistryKey root, string subkey)
        {
            bool isExist = false;
            RegistryKey rk = root.OpenSubKey(subkey);
            if (rk != null)
                isExist = true;

            return isExist;
        }

        /// <summary>
        /// GetRegistryKeyValue and every Set* method call this to decide how the key is opened.
        /// </summary>
        public static bool IsExistRegistryKey(RegistryKey root, string subkey, string name)
        {
            // Exact, case-sensitive name comparison. A missing subkey gives false.
            bool isExist = false;
            RegistryKey rk = root.OpenSubKey(subkey);
            if (rk == null)
                return isExist;
            foreach (string keyname in rk.GetValueNames())
            {
                if (keyname == name)
                    isExist = true;
            }
            return isExist;
        }

        /// <summary>
        /// Grants the current user a FullControl allow rule on the subkey and returns whether
        /// SetAccessControl succeeded. InheritanceFlags.None limits the rule to this key, so it
        /// does not reach its subkeys.
        /// </summary>
        public static bool ChangeRegistrySecurity(RegistryKey root, string subkey)
        {
            bool isSuccess = false;
            try
            {
                // Environment.UserDomainName holds the machine name when the account is local, so
                // the result names either a domain or a local account.
                string windowsAccountName = Environment.UserDomainName + "\\" + Environment.UserName;
                RegistrySecurity registrySecurity = new RegistrySecurity();
                registrySecurity.AddAccessRule(new RegistryAccessRule(windowsAccountName, RegistryRights.FullControl, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
                // Only UnauthorizedAccessException is caught, so a missing subkey or other failures
                // propagate to the caller.
                RegistryKey key = root.OpenSubKey(subkey, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions);
                key.SetAccessControl(registrySecurity);
                key.Close();
                isSuccess = true;
            }
            catch (UnauthorizedAccessException e)
            {
                Console.WriteLine("ChangeRegistrySecurity:{0}", e.Message);
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Returns string.Empty when the subkey or the value is missing, and "Unknown" for kinds
        /// not listed below. Otherwise it returns a boxed int for DWord, a boxed long for QWord,
        /// and a string for the other kinds.
        /// </summary>
        public static object GetRegistryKeyValue(RegistryKey root, string subkey, string name)
        {
            object value = string.Empty;

            RegistryKey rk = root.OpenSubKey(subkey);
            if (rk != null)
            {
                // GetValueKind throws IOException for a value name that does not exist, so
                // existence is checked first.
                if (!IsExistRegistryKey(root, subkey, name))
                    return value;

                switch (rk.GetValueKind(name))
                {
                    // Each byte becomes two lowercase hex digits followed by a comma, so {0x0A,
                    // 0xFF} becomes "0a,ff," with a trailing comma.
                    case RegistryValueKind.Binary:
                        string binvalue = "";
                        byte[] b = (byte[])rk.GetValue(name);
                        foreach (byte bt in b)
                        {
                            binvalue = binvalue + bt.ToString("x2") + ",";
                        }

                        value = binvalue;
                        break;
                    case RegistryValueKind.DWord:
                        value = rk.GetValue(name);

                        break;
                    case RegistryValueKind.QWord:
                        value = rk.GetValue(name);
                        break;
                    case RegistryValueKind.String:
                        value = rk.GetValue(name);

                        break;
                    // Elements are joined with no separator, so {"ab", "cd"} gives "abcd". value
                    // starts as string.Empty, which makes += string concatenation.
                    case RegistryValueKind.MultiString:
                        string[] multi = (string[])rk.GetValue(name);
                        for (int i = 0; i < multi.Count<string>(); i++)
                        {
                            value += multi[i];
                        }
                        break;
                    // GetValue without options expands environment variables in the stored text,
                    // so the result is the expanded string.
                    case RegistryValueKind.ExpandString:
                        value = rk.GetValue(name);
                        break;
                    default:
                        value = "Unknown";
                        break;

                }
            }

            return value;

        }

        public static void CreateRegistrySubkey(RegistryKey root, string subkey)
        {
            // CreateSubKey also creates any missing intermediate keys and opens the key if it
            // already exists.
            RegistryKey rKey = root.CreateSubKey(subkey);
            rKey.Close();
        }

        public static void SetRegistryString(RegistryKey root, string subkey, string name, string value)
        {
            // When the value already exists the key is opened writable. Otherwise CreateSubKey
            // creates the key or opens the existing one for writing.
            RegistryKey rk = IsExistRegistryKey(root, subkey, name) ? root.OpenSubKey(subkey, true) : root.CreateSubKey(subkey);
            rk.SetValue(name, value, RegistryValueKind.String);
        }

        public static void SetRegistryMString(RegistryKey root, string subkey, string name, string[] value)
        {
            RegistryKey rk = IsExistRegistryKey(root, subkey, name) ? root.OpenSubKey(subkey, true) : root.CreateSubKey(subkey);
            rk.SetValue(name, value, RegistryValueKind.MultiString);
        }

        /// <summary>
        /// The value keeps the int's bit pattern, so -1 is stored as 0xFFFFFFFF.
        /// </summary>
        public static void SetRegistryDWord(RegistryKey root, string subkey, string name, int value)
        {
            RegistryKey rk = IsExistRegistryKey(root, subkey, name) ? root.OpenSubKey(subkey, true) : root.CreateSubKey(subkey);
            rk.SetValue(name, value, RegistryValueKind.DWord);
        }
        public static void SetRegistryQWord(RegistryKey root, string subkey, string name, long value)
        {
            RegistryKey rk = IsExistRegistryKey(root, subkey, name) ? root.OpenSubKey(subkey, true) : root.CreateSubKey(subkey);
            rk.SetValue(name, value, RegistryValueKind.QWord);
        }

        /// <summary>
        /// Expects comma-separated hex bytes such as "0a,ff", which gives {0x0A, 0xFF}. Every
        /// element must parse, so the trailing comma in GetRegistryKeyValue's binary output must be
        /// stripped first. Any element above ff makes Convert.ToByte throw OverflowException.
        /// </summary>
        public static void SetRegistryHexBin(RegistryKey root, string subkey, string name, string value)
        {
            string[] cvtValue = value.Split(',');
            byte[] x = new byte[cvtValue.Count<string>()];
            for (int i = 0; i < x.Count<byte>(); i++)
            {
                x[i] = Convert.ToByte(cvtValue[i], 16);
            }
            RegistryKey rk = IsExistRegistryKey(root, subkey, name) ? root.OpenSubKey(subkey, true) : root.CreateSubKey(subkey);
            rk.SetValue(name, x, RegistryValueKind.Binary);

        }
        public static void SetRegistryExpand(RegistryKey root, string subkey, string name, string value)
        {
            RegistryKey rk = IsExistRegistryKey(root, subkey, name) ? root.OpenSubKey(subkey, true) : root.CreateSubKey(subkey);
            rk.SetValue(name, value, RegistryValueKind.ExpandString);
        }

        /// <summary>
        /// Deletes the child key called name, with its whole subtree, from beneath subkey. Nothing
        /// happens when subkey is missing. The name match is exact and case-sensitive, so "Foo"
        /// does not match a key shown as "foo".
        /// </summary>
        public static void DeleteRegistrySubkey(RegistryKey root, string subkey, string name)
        {
            RegistryKey rk = root.OpenSubKey(subkey, true);
            if (rk == null)
                return;
            // GetSubKeyNames returns an array copy, so deleting inside the loop does not disturb
            // the iteration.
            foreach (string keyname in rk.GetSubKeyNames())
            {
                if (keyname == name)
                    rk.DeleteSubKeyTree(name);
            }
        }

        /// <summary>
        /// Same pattern as DeleteRegistrySubkey, but it removes a value rather than a key. The
        /// match is case-sensitive, and a missing subkey does nothing.
        /// </summary>
        public static void DeleteRegistryKey(RegistryKey root, string subkey, string name)
        {
            RegistryKey rk = root.OpenSubKey(subkey, true);
            if (rk == null)
                return;
            foreach (string keyname in rk.GetValueNames())
            {
                if (keyname == name)
                    rk.DeleteValue(name);
            }
        }
    }

    //ServiceControl 
    class ServiceControl
    {

        //Install Service
        public static bool InstallService(string servicePath, string serviceName, string startType)
        {
            // sc.exe needs the space after each option's "=". Quotes keep a path containing spaces
            // as one argument.
            string[] commandParam = { "Create", serviceName, "binpath= \"" + servicePath + "\"", "displayName= " + serviceName, "start= " + startType };
            // Any nonzero return from Utils.StartProcess, including one for an already existing
            // service, gives false.
            if (Utils.StartProcess(Utils.SC, commandParam, false) == 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Sets the service start type with Utils.SC config first. The Utils.NET action runs only
        /// if that step returned zero, so a failed config skips the action silently.
        /// </summary>
        public static void OperationService(string serviceName, string actionType, string action)
        {
            string[] commandParamEn = { "config", serviceName, "start= " + actionType };
            //Enable service
            if (Utils.StartProcess(Utils.SC, commandParamEn, false) == 0)
            {

                //Start service
                string[] commandParam = { action, serviceName };
                if (Utils.StartProcess(Utils.NET, commandParam, false) != 0)
                {
                    // The failure message stays on screen for three seconds. The colour is then
                    // set to white instead of being restored to the previous colour.
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("Fail to " + action + " Services!");
                    System.Threading.Thread.Sleep(3000);
                    Console.ForegroundColor = ConsoleColor.White;
                }
            }

        }

        /// <summary>
        /// Matches on the service key name, not the display name, with ToLower on both sides, so
        /// the check ignores case.
        /// </summary>
        public static bool IsExistService(string serviceName)
        {
            // GetServices is outside the try, so its exceptions reach the caller unchanged.
            ServiceController[] existService = ServiceController.GetServices();
            try
            {
                foreach (ServiceController ser in existService)
                {
                    if (ser.ServiceName.ToLower().Equals(serviceName.ToLower()))
                        return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Callers get a plain Exception holding only the original message, without the
                // original type or stack trace.
                throw new Exception(e.Message);
            }
        }
        public static bool IsServiceRunning(string serviceName)
        {

            // The constructor does not check the name. An unknown service only fails when Status
            // is read, and that error is rewrapped below.
            ServiceController sc = new ServiceController(serviceName);

            try
            {
                // Only Running counts, so StartPending, Paused and the other states all return
                // false.
                if (sc.Status.Equals(ServiceControllerStatus.Running))
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            finally
            {
                sc.Close();
            }
        }

        /// <summary>
        /// Unlike the other Utils.SC calls, this passes true as the third StartProcess argument.
        /// </summary>
        public static bool UnInstallService(string serviceName)
        {

            string[] commandParam = { "delete", serviceName };
            if (Utils.StartProcess(Utils.SC, commandParam, true) == 0)
                return true;
            else
                return false;
        }
    }

    public class PowerScheme
    {

        public struct Powercfg_Guid
        {
            public string targetSolution;
            public string subGuid;
            public string powerSetting;
        }

        public List<string> listPowerScheme()
        {
            List<string> lGUID = new List<string>();
            string val = String.Empty;

            string[] commandParam = { "/list" };
            // Splitting on both '\r' and '\n' leaves empty entries between CRLF pairs. Those
            // entries fail the Contains checks and are skipped.
            foreach (string line in Utils.StartProcess_str(Utils.POWERCFG, commandParam).Split(new char[] { '\r', '\n' }))
            {
                if (line.Contains("GUID") && line.Contains(":") && line.Contains("("))
                {
                    // Takes the trimmed text between the first ':' and the first '(' on the line.
                    // For example, "Power Scheme GUID: <guid>  (Name)" yields "<guid>".
                    val = line.Substring((line.IndexOf(":")) + 1, line.IndexOf("(") - line.IndexOf(":") - 1).Trim();
                    lGUID.Add(val);
                }
            }

            return lGUID;
        }
        public string getCurrentPowerScheme()
        {
            string val = String.Empty;
            string[] commandParam = { "/getactivescheme" };
            string result = Utils.StartProcess_str(Utils.POWERCFG, commandParam);
            // Parses the whole output at once using its first ':' and first '(' and returns an
            // empty string when either is absent.
            if (result.Contains(":") && result.Contains("("))
            {
                val = result.Substring((result.IndexOf(":")) + 1, result.IndexOf("(") - result.IndexOf(":") - 1).Trim();
            }

            return val;
        }

        public bool setCurrentPowerScheme(string guid)
        {
            bool isSuccess = false;
            string[] commandParam = { "/setactive", guid };
            // Only a zero return from Utils.StartProcess counts as success.
            if (Utils.StartProcess(Utils.POWERCFG, commandParam, false) == 0)
                isSuccess = true;

            return isSuccess;
        }
    }
}
