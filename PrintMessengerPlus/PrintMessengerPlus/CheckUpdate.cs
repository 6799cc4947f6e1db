/*
 * Runs an update check when the form is first shown, shows whether an update exists, and can then
 * download the installer to the temp folder and launch it. A BackgroundWorker asks LoginDetails
 * for an installer URL, rewrites it to the 32- or 64-bit installer for this machine, and sets
 * updateURL and isUpdateAvailable, which the completion handler reads on the UI thread. When an
 * update exists, that handler writes the URL to configuration under "UpdateURL", and the download
 * click reads the URL back from the "UpdateURL" app setting. Closing the form cancels any running
 * download and sets cancelInstall so the installer is not started.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ELVENO.VALVIVIO.PrintMessengerPlus.User;
using ELVENO.VALVIVIO.PrintMessengerPlus.Utils;
using ELVENO.VALVIVIO.PrintMessengerPlus.Utils.OSBitness;

namespace PrintMessengerPlus
{
    /// <summary>
    /// Summary description for CheckUpdate
    /// </summary>
    public partial class CheckUpdate : System.Windows.Forms.Form
    {
        #region Vars...

        #region forms component
        private System.ComponentModel.IContainer components = null;
        #endregion forms component

        #region Forms instances...
        private System.Windows.Forms.Panel pnlCheckingUpdate;
        private System.Windows.Forms.PictureBox pbChecking;
        private System.ComponentModel.BackgroundWorker bgCheckUpdate;
        /// <summary>
        /// Set to true only on the worker thread when the service returns something other than
        /// "-1", and read afterwards in RunWorkerCompleted.
        /// </summary>
        private bool isUpdateAvailable = false;
        private string updateURL = string.Empty;
        private System.Windows.Forms.Button btnDownload;
        /// <summary>
        /// Set only by FormClosing. DownloadCompleted checks it so a cancelled download never
        /// launches the installer.
        /// </summary>
        private bool cancelInstall = false;
        private System.Windows.Forms.PictureBox pbUpdateCheck;
        private System.Windows.Forms.ProgressBar pgbDownload;
        private string cultureName = string.Empty;
        /// <summary>
        /// One WebClient instance is shared by the download click and FormClosing, so closing the
        /// form can cancel the download that is running.
        /// </summary>
        private System.Net.WebClient clientUpdate = new System.Net.WebClient();
        private System.Windows.Forms.Label lblChecking;
        private System.Windows.Forms.LinkLabel lnklblDownloadPath;
        #endregion Forms instances...
        #endregion Vars...

        /// <summary>
        /// Constructor...
        /// </summary>
        public CheckUpdate()
        {
            // Read before SetLocalization runs, because every localized string lookup takes this
            // culture name.
            cultureName = System.Configuration.ConfigurationManager.AppSettings["Culture"];
            InitializeComponent();
            // Each image path setting is appended to StartupPath with no separator in between.
            // Image.FromFile and the Icon constructor throw if the file is missing, so the form
            // cannot be built.
            pbUpdateCheck.Image = System.Drawing.Image.FromFile(System.Windows.Forms.Application.StartupPath + System.Configuration.ConfigurationManager.AppSettings["BrandingImgPath"]);
            pbChecking.Image = System.Drawing.Image.FromFile(System.Windows.Forms.Application.StartupPath + System.Configuration.ConfigurationManager.AppSettings["AniProgressImgPath"]);
            this.Icon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + System.Configuration.ConfigurationManager.AppSettings["IconImgPath"]);
            this.Text = System.Configuration.ConfigurationManager.AppSettings["WindowTitle"];
            // Must run after InitializeComponent, because it writes to controls that
            // InitializeComponent creates.
            this.SetLocalization();
        }

        #region To set the Localization
        /// <summary>
        /// This method will set the text to labels based on the Culture selected
        /// </summary>
        private void SetLocalization()
        {
            this.lblChecking.Text = PMPlusUtils.GetString("LblTxtCheckingUpdate", this.cultureName);
            this.btnDownload.Text = PMPlusUtils.GetString("BtnTxtUpdate", this.cultureName);
        }
        #endregion To set the Localization

        #region BackGroundWorker
        /// <summary>
        /// Called when the form is shown the first time.
        /// Starts to get the current version and update.
        /// </summary>
        private void CheckUpdate_Shown(object sender, System.EventArgs e)
        {
            // RunWorkerAsync throws if the worker is already running, so it is only started when
            // idle.
            if (!this.bgCheckUpdate.IsBusy)
            {
                // The button stays disabled unless the check finishes and finds an update.
                btnDownload.Enabled = false;
                this.pnlCheckingUpdate.Visible = true;
                this.bgCheckUpdate.RunWorkerAsync();
            }
        }

        /// <summary>
        /// This method is to check for update
        /// </summary>
        private void bgCheckUpdate_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Cancellation is checked only once, before the service call, so a request made during
            // the call does not stop it.
            if (this.bgCheckUpdate.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                // Each catch shows a message and rethrows. The exception then reaches
                // RunWorkerCompleted as e.Error. The specific catches come first because the last
                // one catches every Exception.
                try
                {
                    LoginDetails loginDetails = new LoginDetails();

                    // The service returns "-1" when there is no update, and any other value is
                    // taken as the installer URL.
                    updateURL = loginDetails.CheckIsUpdateAvailable();
                    if (updateURL != "-1")
                    {
                        if (CheckOSBitness.Is64BitOperatingSystem())
                        {
                            //os is 64 bit
                            if (updateURL.IndexOf("WindowsPrintMessengerInstall64Bit") == -1)
                            {
                                // For example, ".../WindowsPrintMessengerInstall.msi" becomes
                                // ".../WindowsPrintMessengerInstall64Bit.msi". The IndexOf check
                                // stops a URL that is already 64-bit from being rewritten a second
                                // time.
                                updateURL = updateURL.Replace("WindowsPrintMessengerInstall", "WindowsPrintMessengerInstall64Bit");
                            }
                        }
                        else
                        {
                            //os is 32 bit
                            if (updateURL.IndexOf("WindowsPrintMessengerInstall64Bit") != -1)
                            {
                                // This reverses the 64-bit rename, so a 32-bit machine gets
                                // ".../WindowsPrintMessengerInstall.msi".
                                updateURL = updateURL.Replace("WindowsPrintMessengerInstall64Bit", "WindowsPrintMessengerInstall");
                            }
                        }
                        isUpdateAvailable = true;
                    }
                }
                catch (System.NullReferenceException)
                {
                    System.Windows.Forms.MessageBox.Show("Save Login details to check for the update.\n\nIf you need further assistance, please contact system administrator.", "Login Failed!");
                    throw;
                }
                catch (System.Web.Services.Protocols.SoapException se)
                {
                    System.Windows.Forms.MessageBox.Show(PMPlusUtils.GetString("MsgTxtUnableToLogin", cultureName) + "\n" + PMPlusUtils.GetString("MsgTxtIncorrectLoginSupport", cultureName),
                        PMPlusUtils.GetString("MsgCptIncorrectLogin", cultureName));
                    PMPlusUtils.LogException(se);
                    throw;
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(PMPlusUtils.GetString("MsgTxtUnableToCheck", cultureName) + "\n" + ex.Message, PMPlusUtils.GetString("MsgCptUnableToCheck", cultureName));
                    PMPlusUtils.LogException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// This method will be executed when bgCheckUpdate is completed
        /// </summary>
        private void bgCheckUpdate_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // This handler runs on the UI thread, so it can update controls directly. It handles
            // three outcomes: cancelled, failed with an exception, and finished, in which case
            // isUpdateAvailable decides which text to show.
            if (e.Cancelled)
            {
                pnlCheckingUpdate.Visible = false;
                btnDownload.Enabled = false;
                lblChecking.Text = PMPlusUtils.GetString("ULblTxtUpdateChkCancelled", cultureName);
            }
            else if (e.Error != null)
            {
                pnlCheckingUpdate.Visible = false;
                btnDownload.Enabled = false;
                lblChecking.Text = PMPlusUtils.GetString("MsgTxtUnableToCheck", cultureName);
            }
            else
            {
                if (isUpdateAvailable)
                {
                    pnlCheckingUpdate.Visible = false;
                    // When the OEM setting is "1", the "Staple" text variants are used in place of
                    // the standard ones.
                    if (ConfigurationManager.AppSettings["OEM"] == "1")
                        lblChecking.Text = PMPlusUtils.GetString("LblTxtUpdatesAvailable", cultureName) + "\n" + PMPlusUtils.GetString("LblTxtUpdateClickStaple", cultureName);
                    else
                        lblChecking.Text = PMPlusUtils.GetString("LblTxtUpdatesAvailable", cultureName) + "\n" + PMPlusUtils.GetString("LblTxtUpdateClick", cultureName);
                    btnDownload.Enabled = true;
                    // Saves the adjusted URL so that btnDownload_Click can read it from the
                    // "UpdateURL" setting.
                    PMPlusUtils.UpdateConfig("UpdateURL", updateURL);
                }
                else
                {
                    pnlCheckingUpdate.Visible = false;
                    if (ConfigurationManager.AppSettings["OEM"] == "1")
                        lblChecking.Text = PMPlusUtils.GetString("LblTxtUpdatesNotAvailable", cultureName) + "\n" + PMPlusUtils.GetString("LblTxtCurrentVersionStaple", cultureName);
                    else
                        lblChecking.Text = PMPlusUtils.GetString("LblTxtUpdatesNotAvailable", cultureName) + "\n" + PMPlusUtils.GetString("LblTxtCurrentVersion", cultureName);
                }
            }
        }
        #endregion BackGroundWorker

        #region Download of the Print Messenger-Plus latest client - click event
        /// <summary>
        /// Click here for downloading the update
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            try
            {
                string sourcefilePath = ConfigurationManager.AppSettings["UpdateURL"];
                // GetTempPath ends with a separator, so the file name is appended directly. Every
                // download uses the same fixed name and overwrites any earlier file.
                string destinationfilepath = System.IO.Path.GetTempPath() + "WindowsPrintMessengerInstall.msi";

                // URL is breaking because of & (&amp;)

                Uri uriDownloadPath = new Uri(sourcefilePath.Replace("&amp;", "&"));
                // The button is disabled before the async download starts and is never enabled
                // again. Because of this, the two handlers below are attached once per successful
                // click.
                btnDownload.Enabled = false;
                pgbDownload.Visible = true;
                clientUpdate.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(DownloadCompleted);
                clientUpdate.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(DownloadProgressCallback);
                clientUpdate.DownloadFileAsync(uriDownloadPath, destinationfilepath);                               
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(PMPlusUtils.GetString("MsgTxtUnableToDwld", cultureName) + "\n" + ex.Message, PMPlusUtils.GetString("MsgCptUnableToDwld", cultureName));
                PMPlusUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Raised when the download finishes, fails or is cancelled. A cancelled download also
        /// reports e.Error as null.
        /// </summary>
        private void DownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            pgbDownload.Visible = false;
            btnDownload.Enabled = false;
            // Shows "download complete" on success and the unable-to-download text on error.
            lblChecking.Text = PMPlusUtils.GetString(e.Error == null ? "LblTxtDownloadComplete" : "MsgTxtUnableToDwld", cultureName);
            lnklblDownloadPath.Visible = e.Error == null;

            // Without the cancelInstall check, closing the form would cancel the download with
            // e.Error null, and the partial file would still be launched.
            if (!cancelInstall && e.Error == null)
            {
                string destinationfilepath = System.IO.Path.GetTempPath() + "WindowsPrintMessengerInstall.msi";
                // Starting the .msi path opens it through the shell's file association for that
                // extension.
                System.Diagnostics.Process.Start(destinationfilepath);

                if (System.IO.File.Exists(destinationfilepath))
                {
                    lnklblDownloadPath.Visible = true;
                    lnklblDownloadPath.Text = destinationfilepath;
                    // Only the folder part of the text is made a link. For example, with a temp
                    // path of "C:\Temp\" (8 characters), characters 0 to 7 form the link, and its
                    // LinkData is that folder.
                    lnklblDownloadPath.Links.Add(0, System.IO.Path.GetTempPath().Length, System.IO.Path.GetTempPath());
                }
            }
        }

        private void DownloadProgressCallback(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage is 0 to 100, which fits the bar's default range. Integer division
            // rounds KB values down. For example, 2,560,000 of 5,120,000 bytes shows "2500 KB of
            // 5000 KB (50%)". An unknown total of -1 shows as 0 KB.
            pgbDownload.Value = e.ProgressPercentage;
            lblChecking.Text = PMPlusUtils.GetString("MsgTxtDownloadingRec", cultureName) + "    : " + (e.BytesReceived / 1024).ToString() + " KB of " + (e.TotalBytesToReceive / 1024).ToString() + " KB (" + pgbDownload.Value.ToString() + "%)";            
        }

        /// <summary>
        /// when the form closing
        /// </summary>       
        private void CheckUpdate_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // The flag is set before CancelAsync, so the completion handler already sees it when
            // the cancelled download completes.
            cancelInstall = true;
            clientUpdate.CancelAsync();
        }

        private void lnklblDownloadPath_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // LinkData is the temp folder added in DownloadCompleted, so clicking the link opens
            // that folder rather than the installer.
            System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
        }
        #endregion Download of the Print Messenger-Plus latest client - click event
    }
}
