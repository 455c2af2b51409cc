using Xunit;

namespace Ke.Tests
{
    public class RegistryCommandTests
    {
        const string Explorer = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer";
        const string Advanced = Explorer + "\\Advanced";
        const string Desktop = "Control Panel\\Desktop";
        const string AutoRotation = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\AutoRotation";
        const string Icons = Explorer + "\\HideDesktopIcons\\NewStartPanel";
        const string WindowsUpdate = "SOFTWARE\\Policies\\Microsoft\\Windows\\WindowsUpdate";
        const string Render = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\MMDevices\\Audio\\Render";
        const string Uac = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Policies\\System";
        const string Office = "Software\\Microsoft\\Office\\16.0\\Common\\LanguageResources";
        const string Edge = "SOFTWARE\\Policies\\Microsoft\\Edge";

        [Theory]
        [InlineData("/mss", "HKCU", "Software\\Microsoft\\TabletTip\\1.7", "EnableSpellchecking", "0")]
        [InlineData("/cro", "HKCU", Explorer, "ShowFrequent", "0")]
        [InlineData("/ci", "HKCU", Advanced, "AutoCheckSelect", "0")]
        [InlineData("/d:Computer,-recycle", "HKCU", Icons, "{20D04FE0-3AEA-1069-A2D8-08002B30309D}", "0")]
        [InlineData("/d:Computer,-recycle", "HKCU", Icons, "{645FF040-5081-101B-9F08-00AA002F954E}", "1")]
        [InlineData("/rl", "HKLM", AutoRotation, "Enable", "0")]
        [InlineData("/rl:0", "HKLM", AutoRotation, "Enable", "1")]
        [InlineData("/ddo:270", "HKLM", AutoRotation, "LastOrientation", "3")]
        [InlineData("/m:C:\\lock.jpg", "HKLM", "SOFTWARE\\Policies\\Microsoft\\Windows\\Personalization", "LockScreenImage", "C:\\lock.jpg")]
        [InlineData("/ss:300", "HKCU", Desktop, "ScreenSaveTimeOut", "300")]
        [InlineData("/t", "HKCU", Advanced, "ShowTaskViewButton", "0")]
        [InlineData("/t:1", "HKCU", Advanced, "ShowTaskViewButton", "1")]
        [InlineData("/sd:2", "HKCU", "Software\\Microsoft\\Windows\\CurrentVersion\\Search", "SearchboxTaskbarMode", "2")]
        [InlineData("/z:150", "HKCU", Desktop, "LogPixels", "144")]
        [InlineData("/ve:2", "HKCU", Explorer + "\\VisualEffects", "VisualFXSetting", "2")]
        [InlineData("/tb:0", "HKCU", Explorer, "EnableAutoTray", "0")]
        [InlineData("/ief", "HKLM", "SOFTWARE\\Policies\\Microsoft\\Internet Explorer\\Main", "DisableFirstRunCustomize", "1")]
        [InlineData("/edge:http://a,http://b", "HKLM", Edge + "\\RestoreOnStartupURLs", "2", "http://b")]
        [InlineData("/n:Contoso", "HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Store", "OEMID", "Contoso")]
        [InlineData("/mn:KE-PC", "HKLM", "SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters", "NV Hostname", "KE-PC")]
        [InlineData("/spb:Hibernate,1", "HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FlyoutMenuSettings", "ShowHibernateOption", "1")]
        [InlineData("/uac", "HKLM", Uac, "ConsentPromptBehaviorAdmin", "0")]
        [InlineData("/uac:5", "HKLM", Uac, "ConsentPromptBehaviorAdmin", "5")]
        [InlineData("/office:ZH-CN", "HKCU", Office, "UILanguageTag", "zh-cn")]
        [InlineData("/office:", "HKCU", Office, "UILanguageTag", "en-us")]
        [InlineData("/wu:1", "HKLM", WindowsUpdate + "\\AU", "NoAutoUpdate", "1")]
        [InlineData("/wu:3", "HKLM", WindowsUpdate + "\\AU", "AUOptions", "3")]
        [InlineData("/pdu:1", "HKLM", "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\DriverSearching", "SearchOrderConfig", "0")]
        public void OptionWritesItsValue(string option, string hive, string key, string name, string expected)
        {
            using (Machine machine = new Machine())
            {
                machine.Run(option);
                Assert.Equal(expected, machine.Value(hive, key, name));
            }
        }

        [Fact]
        public void WallpaperIsWrittenAndApplied()
        {
            using (Machine machine = new Machine())
            {
                machine.Run("/sp:C:\\wall.jpg");
                Assert.Equal("C:\\wall.jpg", machine.Value("HKCU", Desktop, "Wallpaper"));
                Assert.Contains("SystemParametersInfo 20 C:\\wall.jpg 3", machine.Calls);
            }
        }

        [Fact]
        public void PolicyChangesReloadGroupPolicy()
        {
            using (Machine machine = new Machine())
            {
                machine.Run("/pdu:0", "/wu:2");
                Assert.Equal("0", machine.Value("HKLM", WindowsUpdate, "ExcludeWUDriversInQualityUpdate"));
                Assert.Equal("0", machine.Value("HKLM", WindowsUpdate + "\\AU", "NoAutoUpdate"));
                Assert.Equal(2, machine.Calls.Split('\n').Length - 1);
                Assert.StartsWith("gpupdate /force /wait:1\n", machine.Calls);
            }
        }

        [Fact]
        public void AudioEffectsAreSetOnEveryRenderEndpoint()
        {
            using (Machine machine = new Machine())
            {
                string[] endpoints = { "{0.0.0.00000000}.{aaaa}", "{0.0.0.00000000}.{bbbb}" };
                foreach (string endpoint in endpoints) { machine.SetValue("HKLM", Render + "\\" + endpoint, "DeviceState", "int", "1"); }
                machine.Run("/wdm:0");
                foreach (string endpoint in endpoints)
                { Assert.Equal("1", machine.Value("HKLM", Render + "\\" + endpoint + "\\FxProperties", "{1da5d803-d492-4edd-8c23-e0c0ffee7f0e},5")); }
            }
        }

        [Theory]
        [InlineData("/d:computer,nosuchicon", "HKCU", Icons)]
        [InlineData("/ddo:45", "HKLM", AutoRotation)]
        public void RefusedValueWritesNothing(string option, string hive, string key)
        {
            using (Machine machine = new Machine())
            {
                machine.Run(option);
                Assert.False(System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(machine.ValuesFile(hive, key))));
                Assert.Contains(option, machine.ErrorLog);
            }
        }
    }
}
