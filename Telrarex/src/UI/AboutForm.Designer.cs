using Telrarex.Properties;

namespace Telrarex.UI
{
    partial class AboutForm
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.bt_Ok = new System.Windows.Forms.Button();
            this.lbVersion = new System.Windows.Forms.Label();
            this.lbProductVersion = new System.Windows.Forms.Label();
            this.rtbAbout = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // bt_Ok
            // 
            resources.ApplyResources(this.bt_Ok, "bt_Ok");
            this.bt_Ok.Name = "bt_Ok";
            this.bt_Ok.Tag = "";
            this.bt_Ok.UseVisualStyleBackColor = true;
            this.bt_Ok.Click += new System.EventHandler(this.button1_Click);
            // 
            // lbVersion
            // 
            resources.ApplyResources(this.lbVersion, "lbVersion");
            this.lbVersion.Name = "lbVersion";
            // 
            // lbProductVersion
            // 
            resources.ApplyResources(this.lbProductVersion, "lbProductVersion");
            this.lbProductVersion.Name = "lbProductVersion";
            // 
            // rtbAbout
            // 
            resources.ApplyResources(this.rtbAbout, "rtbAbout");
            this.rtbAbout.Name = "rtbAbout";
            this.rtbAbout.ReadOnly = true;
            // 
            // AboutForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.rtbAbout);
            this.Controls.Add(this.lbProductVersion);
            this.Controls.Add(this.lbVersion);
            this.Controls.Add(this.bt_Ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button bt_Ok;
        private System.Windows.Forms.Label lbVersion;
        private System.Windows.Forms.Label lbProductVersion;
        private System.Windows.Forms.RichTextBox rtbAbout;
    }
}
