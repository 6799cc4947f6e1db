/*
 * Converts a PostScript file from the current user's PS folder into a PDF in the user's PDF folder
 * by running an external converter exe. CreatePdf first rewrites the converter's Tornado.cfg
 * through ConfigEditor, plus watermark.cfg in secured mode. It then chooses a non-clashing target
 * name with IndexedFilename and runs the converter into a fixed pdfout.pdf beside the input.
 * Finally MovePDF renames that file to the target. The OEM and EncryptPDF app settings decide, in
 * two separate checks that must agree, whether the secured config and a random CustomData argument
 * are used.
 */
using System;
using System.Diagnostics;
using System.Configuration;
using System.Security.Cryptography;
using System.Windows.Forms;

using ELVENO.VALVIVIO.PrintMessengerPlus.Utils;

namespace ELVENO.VALVIVIO.PrintMessengerPlus.Tornado
{
    internal class TornadoConverter
    {
        /// <summary>
        /// Functions use to generate pdf from ps
        /// </summary>
        public string CreatePdf(string outputFile)
        {
            Process psProcess = new Process();

            try
            {
                // The config files must be rewritten before the converter starts, because it reads
                // Tornado.cfg through -Q. Secured mode applies when either setting is exactly "1".
                if (ConfigurationManager.AppSettings["OEM"] == "1" || ConfigurationManager.AppSettings["EncryptPDF"] == "1")
                {
                    SecureTornadoConfigFiles(true);
                }
                else
                {
                    SecureTornadoConfigFiles(false);
                }

                // The PS name is reduced to a display name. For Budget.xlsx_42.ps, dropping ".ps"
                // gives Budget.xlsx_42; FormatFileName then cuts at the last underscore and
                // removes .xlsx, giving Budget.pdf. If that file exists, IndexedFilename tries
                // Budget_1.pdf, Budget_2.pdf and so on.
                string outFile = string.Empty;

                //check if pdf of this name already exist
                if (System.IO.File.Exists(PMPlusUtils.AppendUserNameToPath(ConfigurationManager.AppSettings["PDFFileDir"]) + PMPlusUtils.FormatFileName(outputFile.Replace(".ps", string.Empty).Replace(".PS", string.Empty)) + ".pdf"))
                    outFile = IndexedFilename(System.IO.Path.Combine(PMPlusUtils.AppendUserNameToPath(ConfigurationManager.AppSettings["PDFFileDir"]), PMPlusUtils.FormatFileName(outputFile.Replace(".PS", string.Empty).Replace(".ps", string.Empty)) + "_"), "pdf");
                else
                    outFile = PMPlusUtils.AppendUserNameToPath(ConfigurationManager.AppSettings["PDFFileDir"]) + PMPlusUtils.FormatFileName(outputFile.Replace(".ps", string.Empty).Replace(".PS", string.Empty)) + ".pdf";


                // The input is the user's PS folder plus the original file name, shortened to an
                // 8.3 path where Windows can; if GetShortPathName returns 0, the long path is
                // kept.
                string inFile = PMPlusUtils.ConvertToShortPath(PMPlusUtils.AppendUserNameToPath(ConfigurationManager.AppSettings["PSFileDir"]) + outputFile);

                string cmdLine = string.Empty;
                string executablePath = Application.StartupPath + "\\tornadoo.exe";
                // The converter always writes pdfout.pdf in the input's folder, so two conversions
                // from the same PS folder at once would write the same file. MovePDF clears it
                // afterwards by renaming it.
                string pdfOutFile = System.IO.Path.GetDirectoryName(inFile) + "\\pdfout.pdf";
                string configFilePath = Application.StartupPath + "\\Tornado.cfg";

                if (ConfigurationManager.AppSettings["OEM"] == "1" || ConfigurationManager.AppSettings["EncryptPDF"] == "1")
                {
                    byte[] seedBytes = new byte[4];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(seedBytes);
                    }
                    // Four random bytes become an int, and the AND with int.MaxValue clears the
                    // sign bit, so the value lies between 0 and 2147483647. Bytes FB FF FF FF read
                    // as -5 and become 2147483643.
                    int customData = BitConverter.ToInt32(seedBytes, 0) & int.MaxValue;
                    // The secured command differs from the plain one only by the -W CustomData
                    // argument; both use the same config file, input and pdfout.pdf output.
                    cmdLine = " -Q \"" + configFilePath + "\" -W\"/CustomData=" + customData.ToString() + "\" -A -0 \"" + inFile + "\" -N\"" + pdfOutFile + "\"";
                }
                else
                {
                    cmdLine = " -Q \"" + configFilePath + "\" -A -0 \"" + inFile + "\" -N\"" + pdfOutFile + "\"";
                }

                using (Process newProcess = new Process())
                {
                    newProcess.StartInfo.FileName = executablePath;
                    newProcess.StartInfo.Arguments = cmdLine;
                    newProcess.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(executablePath);
                    newProcess.StartInfo.UseShellExecute = false;
                    newProcess.StartInfo.RedirectStandardOutput = true;
                    newProcess.StartInfo.RedirectStandardError = true;
                    newProcess.StartInfo.CreateNoWindow = true;

                    try
                    {
                        bool started = newProcess.Start();
                        if (started)
                        {
                            newProcess.BeginOutputReadLine();
                            newProcess.BeginErrorReadLine();
                            // The exit code is never read; success is judged only by MovePDF
                            // finding pdfout.pdf. Failures to start and exceptions are logged, not
                            // thrown, so they show up later as the move failing.
                            newProcess.WaitForExit();
                        }
                        else
                        {
                            PMPlusUtils.LogException(new Exception(string.Format("Error starting Tornadoo exe! Process path-{0}, Command Args-{1}", newProcess.StartInfo.FileName, cmdLine)));
                        }
                    }
                    catch (Exception ex)
                    {
                        PMPlusUtils.LogException(new Exception(string.Format("Error running Tornadoo exe! Process path-{0}, Command Args-{1}, Exception Details-{2} ", newProcess.StartInfo.FileName, cmdLine, ex.ToString())));
                    }
                }

                return MovePDF(outFile, pdfOutFile);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                psProcess.Close();
                psProcess.Dispose();
                psProcess = null;
            }
        }

        private string MovePDF(string outPDFPath, string sourcePDFPath)
        {
            try
            {
                // File.Move throws if pdfout.pdf is missing or if outPDFPath already exists, and
                // the exception goes back to CreatePdf's caller. IndexedFilename checked the
                // target name only at the moment it ran.
                System.IO.File.Move(sourcePDFPath, outPDFPath);
                return outPDFPath;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns a filename that will not clash with an existing file.
        /// </summary>
        /// <param name="stub">The prefix to use when building the filename</param>
        /// <param name="extension">The file extension</param>
        public string IndexedFilename(string stub, string extension)
        {
            // Counting starts at 1, so the first candidate is stub1.extension. The loop stops at
            // the first name with no existing file and never returns the stub without a number.
            int counter = 0;
            string returnFilename = null;

            do
            {
                counter++;
                returnFilename = string.Format("{0}{1}.{2}", stub, counter, extension);
            }
            while (System.IO.File.Exists(returnFilename));

            return returnFilename;
        }

        /// <summary>
        /// This function use to write the security configuration for tornado 
        /// </summary>
        /// <param name="secure"></param>
        private void SecureTornadoConfigFiles(bool secure)
        {
            try
            {
                string configFilePath = Application.StartupPath + "\\";
                ConfigEditor ce = null;
                if (secure)
                {
                    //write to tornado.cfg file
                    ce = new ConfigEditor(configFilePath + "Tornado.cfg");
                    // Secured mode sets the encryption, seed and compression keys and points
                    // Tornado.cfg at watermark.cfg by a quoted absolute path. These are the same
                    // four keys the plain branch blanks.
                    ce.ConfigWriteValue("TORNADO CONFIG", "ENCRYPTPARMS", "[0()()5]");
                    ce.ConfigWriteValue("TORNADO CONFIG", "SEEDPASSWORD", "1");
                    ce.ConfigWriteValue("TORNADO CONFIG", "COMPLEVEL", "95");
                    ce.ConfigWriteValue("TORNADO CONFIG", "WATERMARK", "\"" + configFilePath + "watermark.cfg\"");

                    // watermark.cfg is rewritten key by key on every secured run; only the TEXT
                    // value depends on the OEM setting, and every other value is fixed.
                    ce = new ConfigEditor(configFilePath + "watermark.cfg");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "VERTLOCATION", "center");
                    if (ConfigurationManager.AppSettings["OEM"] == "1")
                        ce.ConfigWriteValue("WATERMARK CONFIG", "TEXT", "\"Contoso\\256 Copy & Print · This mark will be removed when your document is printed at Contoso.\"");
                    else
                        ce.ConfigWriteValue("WATERMARK CONFIG", "TEXT", "\"This mark will be removed after your document is uploaded to MarketDirect Storefront.\"");
                    
                    ce.ConfigWriteValue("WATERMARK CONFIG", "FONT", "/Helvetica");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "SCALEFONT", "1");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "SIZE", "18");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "ANGLE", "+90");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "XADJUST", "-18");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "YADJUST", "0");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "COLORSPACE", "r");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "COLOR0", "0.8");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "COLOR1", "0");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "COLOR2", "0");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "COLOR3", "0");
                    ce.ConfigWriteValue("WATERMARK CONFIG", "HORLOCATION", "right");
                }
                else
                {
                    // Plain mode writes empty values for the same four keys rather than deleting
                    // them, so Tornado.cfg keeps each key with nothing after '='. watermark.cfg is
                    // left as it was.
                    ce = new ConfigEditor(configFilePath + "Tornado.cfg");
                    ce.ConfigWriteValue("TORNADO CONFIG", "ENCRYPTPARMS", string.Empty);
                    ce.ConfigWriteValue("TORNADO CONFIG", "SEEDPASSWORD", string.Empty);
                    ce.ConfigWriteValue("TORNADO CONFIG", "COMPLEVEL", string.Empty);
                    ce.ConfigWriteValue("TORNADO CONFIG", "WATERMARK", string.Empty);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
