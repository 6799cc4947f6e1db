/*
 * Checks PMPlusUtils helpers and SecurityProtocolSettings against real files: the exe config, temp
 * folders and the error log beside the test executable. Tests that change a setting either go
 * through Settings.With or write the values back in a finally block. That way later tests read the
 * values they started with. Each file-system test gets its own random folder under the temp path
 * from NewFolder, and that folder is not deleted afterwards.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ELVENO.VALVIVIO.PrintMessengerPlus.Constants;
using ELVENO.VALVIVIO.PrintMessengerPlus.Utils;
using SecurityProtocolConfig;
using Xunit;

namespace Tests
{
    public class PMPlusUtilsTests
    {
        static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void EncryptedTextDecryptsWithTheSamePassphraseOnly()
        {
            string secret = PMPlusUtils.EncryptData("demo user", PMConstants.USERNAME_PASSPHRASE);
            Assert.NotEqual("demo user", secret);
            Assert.Equal("demo user", PMPlusUtils.DecryptString(secret, PMConstants.USERNAME_PASSPHRASE));
            // The second passphrase only has to fail; any exception type passes.
            Assert.ThrowsAny<Exception>(() => PMPlusUtils.DecryptString(secret, PMConstants.PWD_PASSPHRASE));
        }

        [Fact]
        public void LoginAndSettingsAreSavedInTheExeConfig()
        {
            // The encrypted originals are kept so the finally block can write them back. SaveLogin
            // and UpdateURL are reset to fixed values instead.
            string userName = ConfigurationManager.AppSettings["UserName"], password = ConfigurationManager.AppSettings["Password"];
            string configPath = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            try
            {
                PMPlusUtils.UpdateLoginConfig(1, "someone", "secret");
                // With a first argument of 1, the name and password are stored encrypted, each
                // under its own passphrase, so they are read back through DecryptString.
                Assert.Equal("1", ConfigurationManager.AppSettings["SaveLogin"]);
                Assert.Equal("someone", PMPlusUtils.DecryptString(ConfigurationManager.AppSettings["UserName"], PMConstants.USERNAME_PASSPHRASE));
                Assert.Equal("secret", PMPlusUtils.DecryptString(ConfigurationManager.AppSettings["Password"], PMConstants.PWD_PASSPHRASE));

                PMPlusUtils.UpdateLoginConfig(0, "someone", "secret");
                // With 0, both entries are set to empty strings rather than removed.
                Assert.Equal("", ConfigurationManager.AppSettings["UserName"]);
                Assert.Equal("", ConfigurationManager.AppSettings["Password"]);

                PMPlusUtils.UpdateConfig("UpdateURL", "http://127.0.0.1/new.msi");
                Assert.Equal("http://127.0.0.1/new.msi", ConfigurationManager.AppSettings["UpdateURL"]);
                // Reading the file on disk as well as AppSettings checks that UpdateConfig both
                // saves the config and refreshes the cached section.
                Assert.Contains("http://127.0.0.1/new.msi", File.ReadAllText(configPath));
            }
            finally
            {
                PMPlusUtils.UpdateConfig("SaveLogin", "1");
                PMPlusUtils.UpdateConfig("UserName", userName);
                PMPlusUtils.UpdateConfig("Password", password);
                PMPlusUtils.UpdateConfig("UpdateURL", "");
            }
        }

        [Fact]
        public void FileNamesLoseTheirSuffixAndApplicationText()
        {
            // Expected results: the "Microsoft Word - " prefix and the "_1234.pdf" ending are
            // dropped. Without such a prefix the inner extension goes too, so "Budget.xlsx_9.pdf"
            // gives "Budget".
            Assert.Equal("Report.docx", PMPlusUtils.FormatFileName("Microsoft Word - Report.docx_1234.pdf"));
            Assert.Equal("Budget", PMPlusUtils.FormatFileName("Budget.xlsx_9.pdf"));
            Assert.Equal("Plain", PMPlusUtils.FormatFileName("Plain.pdf"));
        }

        [Fact]
        public void UnsupportedCulturesFallBackToEnglish()
        {
            Assert.Equal("de-DE", PMPlusUtils.GetCultureName("de-DE"));
            // A culture outside the supported set, here ru-RU, comes back as en-US.
            Assert.Equal("en-US", PMPlusUtils.GetCultureName("ru-RU"));
        }

        [Fact]
        public void PdfAndPsFilesAreCountedThroughTheFolderTree()
        {
            string dir = NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            foreach (string name in new[] { "a.pdf", "sub/b.PDF", "sub/c.ps", "d.PS", "e.txt" })
                File.WriteAllText(Path.Combine(dir, name), "");

            // Of the five files, a.pdf and sub/b.PDF count as PDFs and sub/c.ps and d.PS as
            // PostScript. So both counts search the subfolder and ignore extension case, and e.txt
            // counts for neither.
            Assert.Equal(2, PMPlusUtils.GetDirectoryFileCount(dir));
            Assert.Equal(2, PMPlusUtils.GetDirectoryPSFileCount(dir));
        }

        [Fact]
        public void PagesAreCountedButNotThePageTree()
        {
            string pdf = Path.Combine(NewFolder(), "two.pdf");
            // The file has one /Pages node with /Count 2 and two /Page objects, one written
            // without spaces. The expected 2 means /Pages is not counted as a page, while
            // "/Type/Page" is.
            File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj << /Type /Pages /Count 2 >> endobj\n2 0 obj << /Type /Page /Parent 1 0 R >> endobj\n3 0 obj << /Type/Page/Parent 1 0 R >> endobj\n");

            Assert.Equal(2, PMPlusUtils.GetNoOfPagesPDF(pdf));
        }

        [Fact]
        public void RenameHandlesCaseOnlyChangesAndRefusesToOverwrite()
        {
            string dir = NewFolder();
            string old = Path.Combine(dir, "report.pdf");
            File.WriteAllText(old, "1");
            File.WriteAllText(Path.Combine(dir, "other.pdf"), "2");

            PMPlusUtils.RenameFile(old, "Report.pdf");
            // Report.pdf differs from report.pdf only in case. The ordinal-sorted listing checks
            // that the new casing is on disk and that other.pdf is untouched.
            Assert.Equal(new[] { "Report.pdf", "other.pdf" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));

            // A name that is already taken gives IOException instead of replacing other.pdf. An
            // empty new name gives ArgumentNullException.
            Assert.Throws<IOException>(() => PMPlusUtils.RenameFile(Path.Combine(dir, "Report.pdf"), "other.pdf"));
            Assert.Throws<ArgumentNullException>(() => PMPlusUtils.RenameFile(old, ""));
        }

        [Fact]
        public void ErrorLogKeepsOnlyTheNewestLines()
        {
            // The log is deleted first so that only the five new entries count.
            string log = Path.Combine(Application.StartupPath, "ErrorLog.txt");
            File.Delete(log);
            Settings.With("ErrorLogLength", "3", () =>
            {
                for (int i = 1; i <= 5; i++)
                    PMPlusUtils.LogException(new Exception("failure " + i));
            });
            string[] lines = File.ReadAllLines(log);
            // An exception that was never thrown has no stack trace, so each entry is one line.
            // With ErrorLogLength 3, the two oldest entries are dropped, leaving failures 3, 4 and
            // 5.
            Assert.Equal(3, lines.Length);
            Assert.Contains("failure 3", lines[0]);
            Assert.Contains("failure 5", lines[2]);

            File.Delete(log);
            Settings.With("EnableErrorLogging", "0", () => PMPlusUtils.LogException(new Exception("not logged")));
            // With EnableErrorLogging at 0, LogException must not even create the file.
            Assert.False(File.Exists(log));
        }

        [Fact]
        public void SecureProtocolsComeFromTheConfiguredList()
        {
            Settings.With("SupportedSecureProtocols", "Tls11, tls12", () =>
            {
                SecurityProtocolSettings.SetSecureProtocols();
                // "Tls11, tls12" shows that names are trimmed and matched regardless of case, and
                // that the matches are combined with OR.
                Assert.Equal(SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12, ServicePointManager.SecurityProtocol);
            });
            Settings.With("SupportedSecureProtocols", "Tls12,Ssl9", () =>
                Assert.Contains("SSL9", Assert.Throws<Exception>(() => SecurityProtocolSettings.SetSecureProtocols()).Message));
        }
    }
}
