using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Ke.Tests
{
    public class ProgramTests
    {
        const string MachinePath = "SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment";
        const string Backup = "C:\\Recovery\\OEM\\Backup\\Unattend.xml";
        const string Panther = "C:\\Windows\\Panther\\Unattend.xml";

        [Fact]
        public void NoArgumentPrintsNothing()
        {
            using (Machine machine = new Machine())
            { Assert.Equal("", machine.Run()); }
        }

        [Fact]
        public void HelpComesFromTheResourceSet()
        {
            using (Machine machine = new Machine())
            {
                string ke = machine.Run("/ke");
                string factory = machine.Run("/0514");
                Assert.Contains("Ke /命令:参数", ke);
                Assert.Contains("/gfx:", factory);
                Assert.DoesNotContain("/gfx:", ke);
            }
        }

        [Fact]
        public void AuthorIsWrittenAndTheFolderAddedToPathOnce()
        {
            using (Machine machine = new Machine())
            {
                machine.SetValue("HKLM", MachinePath, "Path", "expand", "%SystemRoot%\\system32");
                machine.Run("/me:Alice,Acme Ltd");
                machine.Run("/me:Alice,Acme Ltd");
                Assert.Equal("Alice", machine.Value("HKLM", "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "RegisteredOwner"));
                Assert.Equal("Acme Ltd", machine.Value("HKLM", "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "RegisteredOrganization"));
                string folder = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
                Assert.Equal("%SystemRoot%\\system32;" + folder, machine.Value("HKLM", MachinePath, "Path"));
            }
        }

        [Fact]
        public void OemInformationIsWritten()
        {
            using (Machine machine = new Machine())
            {
                machine.Run("/i:Maker,,logo.bmp", "/csup:400-100,9-18,http://support.example");
                string key = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\OEMInformation";
                Assert.Equal("Maker", machine.Value("HKLM", key, "Manufacturer"));
                Assert.Null(machine.Value("HKLM", key, "Model"));
                Assert.Equal("logo.bmp", machine.Value("HKLM", key, "Logo"));
                Assert.Equal("http://support.example", machine.Value("HKLM", key, "SupportURL"));
            }
        }

        [Fact]
        public void SelfcheckBacksUpTheAnswerFileAndKeepsTheOsId()
        {
            using (Machine machine = new Machine())
            {
                File.WriteAllText(machine.InWork(Panther), "answers");
                string first = Regex.Match(machine.Run("/sc"), "OSID: (\\S+)").Groups[1].Value;
                Assert.Equal("answers", File.ReadAllText(machine.InWork(Backup)));
                File.WriteAllText(machine.InWork(Panther), "changed");
                Assert.Contains("OSID: " + first, machine.Run("/sc"));
                Assert.Equal("answers", File.ReadAllText(machine.InWork(Backup)));
            }
        }

        [Theory]
        [InlineData("1", "backup")]
        [InlineData("0", "current")]
        public void AnswerFileIsReplacedOnlyInAuditMode(string auditInProgress, string expected)
        {
            using (Machine machine = new Machine())
            {
                machine.SetValue("HKLM", "SYSTEM\\Setup", "AuditInProgress", "int", auditInProgress);
                File.WriteAllText(machine.InWork(Backup), "backup");
                File.WriteAllText(machine.InWork(Panther), "current");
                machine.Run("/ru");
                Assert.Equal(expected, File.ReadAllText(machine.InWork(Panther)));
            }
        }

        [Fact]
        public void SecondaryStartPagesAreCollectedFromTheWholeLine()
        {
            using (Machine machine = new Machine())
            {
                machine.Run("/ies:http://a,http://b", "/ieh:http://home", "/ies:http://c");
                string key = "SOFTWARE\\Microsoft\\Internet Explorer\\Main";
                Assert.Equal("http://a,http://b,http://c", machine.Value("HKCU", key, "Secondary Start Pages"));
                Assert.Equal("http://a,http://b,http://c", machine.Value("HKLM", key, "Default_Secondary_Page_URL"));
                Assert.Equal("http://home", machine.Value("HKCU", key, "Start Page"));
            }
        }

        [Fact]
        public void ServiceModeInstallsAndStartsMyOemOnce()
        {
            using (Machine machine = new Machine())
            {
                machine.Run("-s");
                Assert.Equal("running", File.ReadAllText(Path.Combine(machine.State, "services", "myoem")).Trim());
                string calls = machine.Calls;
                Assert.Contains("net START MyOEM", calls);
                machine.Run("-s");
                Assert.Equal(calls, machine.Calls);
            }
        }

        [Fact]
        public void ServiceOptionConfiguresAndActs()
        {
            using (Machine machine = new Machine())
            {
                machine.Run("/s:Spooler,demand,stop", "/s:WSearch,disabled", "/s:nosuch,sometimes");
                Assert.Contains("sc config Spooler start= demand\nnet stop Spooler\n", machine.Calls);
                Assert.Contains("sc config WSearch start= disabled\n", machine.Calls);
                Assert.DoesNotContain("nosuch", machine.Calls);
                Assert.Contains("/s:nosuch,sometimes", machine.ErrorLog);
            }
        }

        [Theory]
        [InlineData("/pic", ".png", new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' })]
        [InlineData("/cpic", ".jpg", new byte[] { 0xFF, 0xD8, 0xFF })]
        public void ScreenIsCaptured(string option, string extension, byte[] magic)
        {
            using (Machine machine = new Machine())
            {
                string file = machine.Run(option).Trim().Split('\n').Last().Trim();
                Assert.Equal(machine.Work, Path.GetDirectoryName(file));
                Assert.EndsWith(extension, file);
                Assert.Equal(magic, File.ReadAllBytes(file).Take(magic.Length));
            }
        }

        [Fact]
        public void ExternalProgramRunsWithItsArgument()
        {
            using (Machine machine = new Machine())
            {
                machine.Run("/run:touch,made-by-run");
                Assert.True(File.Exists(machine.InWork("made-by-run")));
            }
        }
    }
}
