using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UpdaterX
{
    partial class FrmMain
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.BgWorker = new System.ComponentModel.BackgroundWorker();
            this.LblDownloading = new System.Windows.Forms.Label();
            this.PbTdgroup = new System.Windows.Forms.PictureBox();
            this.LblMessage = new System.Windows.Forms.Label();
            this.BtnOk = new System.Windows.Forms.Button();
            this.PBar = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.PbTdgroup)).BeginInit();
            this.SuspendLayout();
            // 
            // BgWorker
            // 
            this.BgWorker.WorkerReportsProgress = true;
            // 
            // LblDownloading
            // 
            this.LblDownloading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LblDownloading.ForeColor = System.Drawing.Color.White;
            this.LblDownloading.Location = new System.Drawing.Point(0, 0);
            this.LblDownloading.Name = "LblDownloading";
            this.LblDownloading.Size = new System.Drawing.Size(144, 23);
            this.LblDownloading.TabIndex = 9;
            this.LblDownloading.Text = "Downloading...";
            // 
            // PbTdgroup
            // 
            this.PbTdgroup.BackgroundImage = global::UpdaterX.Properties.Resources.Velvatec;
            this.PbTdgroup.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PbTdgroup.Image = global::UpdaterX.Properties.Resources.logo_pour_TFS;
            this.PbTdgroup.Location = new System.Drawing.Point(-1, 23);
            this.PbTdgroup.Name = "PbTdgroup";
            this.PbTdgroup.Size = new System.Drawing.Size(145, 100);
            this.PbTdgroup.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PbTdgroup.TabIndex = 8;
            this.PbTdgroup.TabStop = false;
            // 
            // LblMessage
            // 
            this.LblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LblMessage.ForeColor = System.Drawing.Color.Blue;
            this.LblMessage.Location = new System.Drawing.Point(144, -1);
            this.LblMessage.Name = "LblMessage";
            this.LblMessage.Size = new System.Drawing.Size(748, 21);
            this.LblMessage.TabIndex = 7;
            this.LblMessage.Text = "LblMessage";
            this.LblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // BtnOk
            // 
            this.BtnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnOk.ForeColor = System.Drawing.Color.Blue;
            this.BtnOk.Location = new System.Drawing.Point(773, 129);
            this.BtnOk.Name = "BtnOk";
            this.BtnOk.Size = new System.Drawing.Size(110, 45);
            this.BtnOk.TabIndex = 6;
            this.BtnOk.Text = "Ok";
            this.BtnOk.UseVisualStyleBackColor = true;
            this.BtnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // PBar
            // 
            this.PBar.Location = new System.Drawing.Point(144, 23);
            this.PBar.Name = "PBar";
            this.PBar.Size = new System.Drawing.Size(748, 100);
            this.PBar.TabIndex = 5;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(892, 177);
            this.Controls.Add(this.LblDownloading);
            this.Controls.Add(this.PbTdgroup);
            this.Controls.Add(this.LblMessage);
            this.Controls.Add(this.BtnOk);
            this.Controls.Add(this.PBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.PbTdgroup)).EndInit();
            this.ResumeLayout(false);

        }

        internal System.ComponentModel.BackgroundWorker BgWorker;
        internal System.Windows.Forms.Label LblDownloading;
        internal PictureBox PbTdgroup;
        internal Label LblMessage;
        internal Button BtnOk;
        internal ProgressBar PBar;
    }
}
