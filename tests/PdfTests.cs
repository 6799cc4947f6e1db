/*
 * Checks PDF work end to end. TornadoConverter.CreatePdf turns PostScript written by Convert into
 * PDFs, and CycloneInterface merges folders of PDFs and removes watermarks. Input and output sit
 * in per-user folders under the PSFileDir and PDFFileDir settings. GUID names from NewName keep
 * each run clear of files left by earlier runs. Page counts from PMPlusUtils.GetNoOfPagesPDF
 * confirm what the converter produced.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using ELVENO.VALVIVIO.PrintMessengerPlus.Cyclone;
using ELVENO.VALVIVIO.PrintMessengerPlus.Tornado;
using ELVENO.VALVIVIO.PrintMessengerPlus.Utils;
using Xunit;

namespace Tests
{
    public class PdfTests
    {
        static string UserFolder(string setting)
        {
            // Creates the folder if needed and returns its full path; the subfolder is named after
            // the current account name.
            return Directory.CreateDirectory(Path.Combine(ConfigurationManager.AppSettings[setting], Environment.UserName)).FullName;
        }

        /// <summary>Writes a PostScript file of the given pages into PSFileDir\&lt;user&gt;\ and has CreatePdf convert it.</summary>
        static string Convert(string name, int pages)
        {
            // Makes sure the user's PDF folder exists before CreatePdf writes into it.
            UserFolder("PDFFileDir");
            // Each copy of this line is one page ending in showpage, so pages copies give a PDF
            // with that many pages.
            string page = "/Helvetica findfont 24 scalefont setfont 72 700 moveto (Page) show showpage\n";
            File.WriteAllText(Path.Combine(UserFolder("PSFileDir"), name + ".ps"), "%!PS\n" + string.Concat(System.Linq.Enumerable.Repeat(page, pages)));
            return new TornadoConverter().CreatePdf(name + ".ps");
        }

        static string NewName()
        {
            return Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void PostScriptBecomesAPdfWithAnIndexedNameWhenTaken()
        {
            string name = NewName(), folder = UserFolder("PDFFileDir");
            // CreatePdf returns the output path: the PDFFileDir setting with the user name
            // appended, then the name plus ".pdf".
            Assert.Equal(PMPlusUtils.AppendUserNameToPath(ConfigurationManager.AppSettings["PDFFileDir"]) + name + ".pdf", Convert(name, 2));
            Assert.Equal(2, PMPlusUtils.GetNoOfPagesPDF(Path.Combine(folder, name + ".pdf")));

            // Converting the same name again keeps the first PDF and writes name_1.pdf. Its page
            // count of 1 shows that it is the new file.
            Convert(name, 1);
            Assert.Equal(1, PMPlusUtils.GetNoOfPagesPDF(Path.Combine(folder, name + "_1.pdf")));
        }

        [Fact]
        public void EncryptionSettingsAreWrittenForTheConverterOnlyWhenAskedFor()
        {
            ConfigEditor tornado = new ConfigEditor(Path.Combine(Application.StartupPath, "Tornado.cfg"));
            ConfigEditor watermark = new ConfigEditor(Path.Combine(Application.StartupPath, "watermark.cfg"));

            Settings.With("EncryptPDF", "1", () => Convert(NewName(), 1));
            // With EncryptPDF at 1, Tornado.cfg gets these ENCRYPTPARMS and a WATERMARK entry
            // pointing at watermark.cfg. The lowercase section name in the next lookup expects
            // sections to match regardless of case.
            Assert.Equal("[0()()5]", tornado.ConfigReadValue("TORNADO CONFIG", "ENCRYPTPARMS"));
            Assert.EndsWith("watermark.cfg", tornado.ConfigReadValue("tornado config", "WATERMARK"));
            Assert.StartsWith("This mark will be removed", watermark.ConfigReadValue("WATERMARK CONFIG", "TEXT"));

            Settings.With("EncryptPDF", "0", () => Convert(NewName(), 1));
            // With EncryptPDF at 0, both entries are left empty.
            Assert.Equal("", tornado.ConfigReadValue("TORNADO CONFIG", "ENCRYPTPARMS"));
            Assert.Equal("", tornado.ConfigReadValue("TORNADO CONFIG", "WATERMARK"));
        }

        [Fact]
        public void FolderOfPdfsIsMergedIntoOneFile()
        {
            string name = NewName(), folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name)).FullName;
            string pdfs = UserFolder("PDFFileDir");
            Convert(name + "a", 2);
            Convert(name + "b", 1);
            // The two PDFs are moved into a folder of their own, because MergePDFDocuments takes a
            // folder rather than a list of files.
            File.Move(Path.Combine(pdfs, name + "a.pdf"), Path.Combine(folder, "a.pdf"));
            File.Move(Path.Combine(pdfs, name + "b.pdf"), Path.Combine(folder, "b.pdf"));

            string merged = Path.Combine(Path.GetTempPath(), name + ".pdf");
            // A status of 0 means success and the merged file holds 2 + 1 = 3 pages. A folder that
            // does not exist gives a non-zero status.
            Assert.Equal(0, CycloneInterface.MergePDFDocuments(1, folder, merged, string.Empty));
            Assert.Equal(3, PMPlusUtils.GetNoOfPagesPDF(merged));
            Assert.NotEqual(0, CycloneInterface.MergePDFDocuments(1, folder + "missing", merged, string.Empty));
        }

        [Fact]
        public void RemovingTheWatermarkWritesThePdfIntoTheFolder()
        {
            string name = NewName(), folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name)).FullName;
            Convert(name, 1);
            string pdf = Path.Combine(UserFolder("PDFFileDir"), name + ".pdf");

            Assert.Equal(0, CycloneInterface.RemovePDFWatermark(2, pdf, folder + "\\"));
            // The file written into the folder keeps the input's name and is expected to match the
            // input byte for byte.
            Assert.Equal(File.ReadAllBytes(pdf), File.ReadAllBytes(Path.Combine(folder, name + ".pdf")));
            Assert.NotEqual(0, CycloneInterface.RemovePDFWatermark(2, pdf + ".missing", folder + "\\"));
        }
    }
}
