/*
 * Runs a separate PDF interface exe, from the application folder or a given folder, to merge PDFs
 * or strip watermarks. It passes an operation flag, an input and an output path on the exe's
 * command line. Both methods build the same hidden process with redirected output, wait for it to
 * finish and return its exit code. Failures to start and exceptions while running are logged
 * through PMPlusUtils.LogException rather than thrown. Callers must therefore treat -1 as "did not
 * run" and any other value as the exe's own result.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using ELVENO.VALVIVIO.PrintMessengerPlus.Utils;

namespace ELVENO.VALVIVIO.PrintMessengerPlus.Cyclone
{
    /// <summary>
    /// Both methods are static and share no fields, so calls affect each other only through the
    /// files the exe reads and writes.
    /// </summary>
    internal class CycloneInterface
    {
        /// <summary>
        /// this Functions is used to merge pdf documents into one.
        /// </summary>
        /// <param name="OpnFlag">Operation flag passed to the interface exe</param>
        /// <param name="pdfInFiles">Input files</param>
        /// <param name="pdfOutFile">Output file path</param>
        /// <param name="cycloneExePath">Folder of the interface exe, empty for the startup folder</param>
        public static int MergePDFDocuments(int OpnFlag, string pdfInFiles, string pdfOutFile, string cycloneExePath)
        {
            Process psProcess = new Process();
            // -1 stays the result when the exe is not started or throws while starting or waiting;
            // only a completed run overwrites it with the real exit code.
            int exitCode = -1;
            try
            {
                string cmdArgs = string.Empty;
                string executablePath = string.Empty;

                // Only an exactly empty string selects the startup folder. A null path fails this
                // test and concatenates to "\PMCyclonePDFInterface.exe", a path rooted at the
                // current drive.
                if (cycloneExePath == string.Empty)
                    executablePath = Application.StartupPath + "\\PMCyclonePDFInterface.exe";
                else
                    executablePath = cycloneExePath + "\\PMCyclonePDFInterface.exe";

                // The flag comes first, then the two paths, each wrapped in double quotes so
                // spaces survive; flag 1 with a.pdf and b.pdf gives ` 1 "a.pdf" "b.pdf"`. Quote
                // characters inside the paths are not escaped.
                cmdArgs = " " + OpnFlag.ToString() + " \"" + pdfInFiles + "\" \"" + pdfOutFile + "\"";

                using (Process newProcess = new Process())
                {
                    newProcess.StartInfo.FileName = executablePath;
                    newProcess.StartInfo.Arguments = cmdArgs;
                    // The working directory is the exe's own folder, so any relative paths the exe
                    // uses resolve there.
                    newProcess.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(executablePath);
                    newProcess.StartInfo.UseShellExecute = false;
                    // Output and error are redirected and, once the exe starts, read
                    // asynchronously with no handlers. This keeps the child's pipes drained, so it
                    // cannot stall on a full buffer while WaitForExit blocks.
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
                            // Blocks the caller, with no timeout, until the exe exits; ExitCode
                            // can only be read after this.
                            newProcess.WaitForExit();
                            exitCode = newProcess.ExitCode;
                        }
                        else
                        {
                            PMPlusUtils.LogException(new Exception(string.Format("Error starting PMCyclonePDFInterface exe! Process path-{0}, Command Args-{1}", newProcess.StartInfo.FileName, cmdArgs)));
                        }
                    }
                    catch (Exception ex)
                    {
                        PMPlusUtils.LogException(new Exception(string.Format("Error running PMCyclonePDFInterface exe! Process path-{0}, Command Args-{1}, Exception Details-{2} ", newProcess.StartInfo.FileName, cmdArgs, ex.ToString())));
                    }
                }
                return exitCode;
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

        /// <summary>
        /// This Function is used to process merged OEM pdf and remove the watermark(tornado encrypted bit of text in to the pdf).
        /// watermarks are removed using cyclone COM pdf
        /// </summary>
        /// <param name="OpnFlag">Operation flag passed to the interface exe</param>
        /// <param name="pdfInFiles">Input files</param>
        /// <param name="pdfOutPath">Output path</param>
        public static int RemovePDFWatermark(int OpnFlag, string pdfInFiles, string pdfOutPath)
        {
            Process psProcess = new Process();
            int exitCode = -1;
            try
            {
                string cmdArgs = string.Empty;

                // Unlike MergePDFDocuments, this method always looks for the exe in the startup
                // folder.
                string executablePath = Application.StartupPath + "\\PMCyclonePDFInterface.exe";

                // The last character of pdfOutPath is dropped, so a folder given as C:\out\ is
                // passed as "C:\out". Otherwise the trailing backslash would sit right before the
                // closing quote, and standard Windows argument parsing reads that as an escaped
                // quote. An empty pdfOutPath makes Substring throw, and the outer catch rethrows
                // it.
                cmdArgs = " " + OpnFlag.ToString() + " \"" + pdfInFiles + "\" \"" + pdfOutPath.Substring(0,pdfOutPath.Length - 1) + "\"";

                using (Process newProcess = new Process())
                {
                    newProcess.StartInfo.FileName = executablePath;
                    newProcess.StartInfo.Arguments = cmdArgs;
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
                            newProcess.WaitForExit();
                            exitCode = newProcess.ExitCode;
                        }
                        else
                        {
                            PMPlusUtils.LogException(new Exception(string.Format("Error starting PMCyclonePDFInterface exe! Process path-{0}, Command Args-{1}", newProcess.StartInfo.FileName, cmdArgs)));
                        }
                    }
                    catch (Exception ex)
                    {
                        PMPlusUtils.LogException(new Exception(string.Format("Error running PMCyclonePDFInterface exe! Process path-{0}, Command Args-{1}, Exception Details-{2} ", newProcess.StartInfo.FileName, cmdArgs, ex.ToString())));
                    }
                }
                return exitCode;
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
    }
}
