namespace PrintMessengerPlus
{
    public partial class CheckUpdate
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlCheckingUpdate = new System.Windows.Forms.Panel();
            this.pbChecking = new System.Windows.Forms.PictureBox();
            this.bgCheckUpdate = new System.ComponentModel.BackgroundWorker();
            this.btnDownload = new System.Windows.Forms.Button();
            this.pbUpdateCheck = new System.Windows.Forms.PictureBox();
            this.pgbDownload = new System.Windows.Forms.ProgressBar();
            this.lblChecking = new System.Windows.Forms.Label();
            this.lnklblDownloadPath = new System.Windows.Forms.LinkLabel();
            this.pnlCheckingUpdate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbChecking)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUpdateCheck)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlCheckingUpdate
            // 
            this.pnlCheckingUpdate.Controls.Add(this.pbChecking);
            this.pnlCheckingUpdate.Location = new System.Drawing.Point(79, 53);
            this.pnlCheckingUpdate.Name = "pnlCheckingUpdate";
            this.pnlCheckingUpdate.Size = new System.Drawing.Size(253, 32);
            this.pnlCheckingUpdate.TabIndex = 1;
            this.pnlCheckingUpdate.Visible = false;
            // 
            // pbChecking
            // 
            this.pbChecking.Location = new System.Drawing.Point(47, 3);
            this.pbChecking.Name = "pbChecking";
            this.pbChecking.Size = new System.Drawing.Size(161, 26);
            this.pbChecking.TabIndex = 1;
            this.pbChecking.TabStop = false;
            // 
            // bgCheckUpdate
            // 
            this.bgCheckUpdate.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgCheckUpdate_DoWork);
            this.bgCheckUpdate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgCheckUpdate_RunWorkerCompleted);
            // 
            // btnDownload
            // 
            this.btnDownload.Location = new System.Drawing.Point(130, 166);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(143, 23);
            this.btnDownload.TabIndex = 2;
            this.btnDownload.Text = "Update";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // pbUpdateCheck
            // 
            this.pbUpdateCheck.Location = new System.Drawing.Point(2, 0);
            this.pbUpdateCheck.Name = "pbUpdateCheck";
            this.pbUpdateCheck.Size = new System.Drawing.Size(410, 47);
            this.pbUpdateCheck.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbUpdateCheck.TabIndex = 4;
            this.pbUpdateCheck.TabStop = false;
            // 
            // pgbDownload
            // 
            this.pgbDownload.Location = new System.Drawing.Point(91, 131);
            this.pgbDownload.Name = "pgbDownload";
            this.pgbDownload.Size = new System.Drawing.Size(222, 23);
            this.pgbDownload.TabIndex = 8;
            this.pgbDownload.Visible = false;
            // 
            // lblChecking
            // 
            this.lblChecking.AutoSize = true;
            this.lblChecking.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblChecking.Location = new System.Drawing.Point(1, 91);
            this.lblChecking.Name = "lblChecking";
            this.lblChecking.Size = new System.Drawing.Size(160, 13);
            this.lblChecking.TabIndex = 25;
            this.lblChecking.Text = "Checking update...Please wait...";
            this.lblChecking.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lnklblDownloadPath
            // 
            this.lnklblDownloadPath.AutoSize = true;
            this.lnklblDownloadPath.Location = new System.Drawing.Point(2, 108);
            this.lnklblDownloadPath.Name = "lnklblDownloadPath";
            this.lnklblDownloadPath.Size = new System.Drawing.Size(98, 13);
            this.lnklblDownloadPath.TabIndex = 26;
            this.lnklblDownloadPath.TabStop = true;
            this.lnklblDownloadPath.Text = "C:\\Windows\\Temp";
            this.lnklblDownloadPath.Visible = false;
            this.lnklblDownloadPath.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnklblDownloadPath_LinkClicked);
            // 
            // CheckUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(414, 201);
            this.Controls.Add(this.lnklblDownloadPath);
            this.Controls.Add(this.lblChecking);
            this.Controls.Add(this.pgbDownload);
            this.Controls.Add(this.pbUpdateCheck);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.pnlCheckingUpdate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CheckUpdate";
            this.Text = "Print Messenger-Plus Update Checker...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CheckUpdate_FormClosing);
            this.Shown += new System.EventHandler(this.CheckUpdate_Shown);
            this.pnlCheckingUpdate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbChecking)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUpdateCheck)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
