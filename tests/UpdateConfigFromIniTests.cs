/*
 * Runs UpdateConfigFromIni.exe under mono as a separate process and checks its exit code, its
 * console output and the config file it rewrites. One test gives it a small Setup.ini and exe
 * config. It checks which values are copied from the ini, which are forced to fixed values and
 * which are kept. The other test checks the messages for bad arguments.
 */
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace Tests
{
    public class UpdateConfigFromIniTests
    {
        static int Run(string arguments, out string output)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "UpdateConfigFromIni.exe " + arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit, so the child cannot stall
                // on a full output pipe while the test waits.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        static string Setting(XmlDocument config, string key)
        {
            // If the key is absent, SelectSingleNode returns null and this throws
            // NullReferenceException.
            return config.SelectSingleNode("/configuration/appSettings/add[@key='" + key + "']/@value").Value;
        }

        [Fact]
        public void CopiesIniValuesAndForcedValuesIntoTheConfig()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string ini = Path.Combine(dir, "Setup.ini"), config = Path.Combine(dir, "PrintMessengerPlus.exe.config");
            // The ini mixes "key = value" and "key=value" forms, and has a quoted value under a
            // key with a space. That value must land on WindowTitle without its quotes.
            File.WriteAllText(ini, "[launcher]\r\nversion = 2.1.0.0\r\nEndPointURL=http://localhost/svc.asmx\r\n[Branding]\r\nWindow Title=\"My Title\"\r\n");
            File.WriteAllText(config, "<configuration><!-- settings --><appSettings><clear /><!-- paths -->" +
                "<add key=\"Version\" value=\"1.0\" /><add key=\"EndPointURL\" value=\"x\" /><add key=\"UseSSL\" value=\"1\" />" +
                "<add key=\"WindowTitle\" value=\"x\" /><add key=\"EncryptPDF\" value=\"1\" /><add key=\"SaveLogin\" value=\"1\" />" +
                "<add key=\"BrandingImgPath\" value=\"/branding/banner.bmp\" /><add key=\"Culture\" value=\"da-DK\" />" +
                "<!-- BELOW LIMITS # OF LINES IN THE ERROR LOG FILE --><add key=\"ErrorLogLength\" value=\"5\" />" +
                "</appSettings></configuration>");

            string output;
            // Exit code 1 is expected on success; each wrong-argument case below ends with 0.
            Assert.Equal(1, Run("\"" + ini + "\" \"" + config + "\"", out output));

            XmlDocument saved = new XmlDocument();
            saved.Load(config);
            Assert.Equal("2.1.0.0", Setting(saved, "Version"));
            Assert.Equal("http://localhost/svc.asmx", Setting(saved, "EndPointURL"));
            // Besides the values copied from the ini, several are forced: UseSSL blank, EncryptPDF
            // and SaveLogin 0, ErrorLogLength 2000, and BrandingImgPath with backslashes. Culture
            // keeps its value because the ini has none.
            Assert.Equal("", Setting(saved, "UseSSL"));
            Assert.Equal("My Title", Setting(saved, "WindowTitle"));
            Assert.Equal("0", Setting(saved, "EncryptPDF"));
            Assert.Equal("0", Setting(saved, "SaveLogin"));
            Assert.Equal("\\branding\\banner.bmp", Setting(saved, "BrandingImgPath"));
            Assert.Equal("da-DK", Setting(saved, "Culture"));
            Assert.Equal("2000", Setting(saved, "ErrorLogLength"));
            // Comments in the config must survive the rewrite.
            Assert.NotNull(saved.SelectSingleNode("//comment()"));
        }

        [Fact]
        public void RefusesWrongArguments()
        {
            string output;
            // Each call breaks one rule. There must be two arguments, the first an .ini and the
            // second a .config, and the ini file must exist.
            Assert.Equal(0, Run("Setup.ini", out output));
            Assert.Contains("expects 2 parameters", output);

            Assert.Equal(0, Run("Setup.txt App.config", out output));
            Assert.Contains("PARAMETER:1=> Invalid file type", output);

            Assert.Equal(0, Run("Setup.ini App.xml", out output));
            Assert.Contains("PARAMETER:2=> Invalid file type", output);

            Assert.Equal(0, Run("Missing.ini Tests.dll.config", out output));
            Assert.Contains("PARAMETER:1=> Ini file does not exists", output);
        }
    }
}
