namespace Telrarex.UI
{
    partial class TestForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.testToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.abortRetryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.messageBoxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.messageFormToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.oKToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.oKCancelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.yesNoCancelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.yesNoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.richTextBox_Text = new System.Windows.Forms.RichTextBox();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.testToolStripMenuItem,
            this.messageFormToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(387, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // testToolStripMenuItem
            // 
            this.testToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.abortRetryToolStripMenuItem,
            this.messageBoxToolStripMenuItem});
            this.testToolStripMenuItem.Name = "testToolStripMenuItem";
            this.testToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
            this.testToolStripMenuItem.Text = "Test";
            // 
            // abortRetryToolStripMenuItem
            // 
            this.abortRetryToolStripMenuItem.Name = "abortRetryToolStripMenuItem";
            this.abortRetryToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.abortRetryToolStripMenuItem.Text = "AbortRetry";
            this.abortRetryToolStripMenuItem.Click += new System.EventHandler(this.abortRetryToolStripMenuItem_Click);
            // 
            // messageBoxToolStripMenuItem
            // 
            this.messageBoxToolStripMenuItem.Name = "messageBoxToolStripMenuItem";
            this.messageBoxToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.messageBoxToolStripMenuItem.Text = "Message Box";
            this.messageBoxToolStripMenuItem.Click += new System.EventHandler(this.messageBoxToolStripMenuItem_Click);
            // 
            // messageFormToolStripMenuItem
            // 
            this.messageFormToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.oKToolStripMenuItem,
            this.oKCancelToolStripMenuItem,
            this.yesNoCancelToolStripMenuItem,
            this.yesNoToolStripMenuItem});
            this.messageFormToolStripMenuItem.Name = "messageFormToolStripMenuItem";
            this.messageFormToolStripMenuItem.Size = new System.Drawing.Size(88, 20);
            this.messageFormToolStripMenuItem.Text = "Message Form";
            // 
            // oKToolStripMenuItem
            // 
            this.oKToolStripMenuItem.Name = "oKToolStripMenuItem";
            this.oKToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.oKToolStripMenuItem.Text = "OK";
            this.oKToolStripMenuItem.Click += new System.EventHandler(this.oKToolStripMenuItem_Click);
            // 
            // oKCancelToolStripMenuItem
            // 
            this.oKCancelToolStripMenuItem.Name = "oKCancelToolStripMenuItem";
            this.oKCancelToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.oKCancelToolStripMenuItem.Text = "OKCancel";
            this.oKCancelToolStripMenuItem.Click += new System.EventHandler(this.oKCancelToolStripMenuItem_Click);
            // 
            // yesNoCancelToolStripMenuItem
            // 
            this.yesNoCancelToolStripMenuItem.Name = "yesNoCancelToolStripMenuItem";
            this.yesNoCancelToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.yesNoCancelToolStripMenuItem.Text = "YesNoCancel";
            this.yesNoCancelToolStripMenuItem.Click += new System.EventHandler(this.yesNoCancelToolStripMenuItem_Click);
            // 
            // yesNoToolStripMenuItem
            // 
            this.yesNoToolStripMenuItem.Name = "yesNoToolStripMenuItem";
            this.yesNoToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.yesNoToolStripMenuItem.Text = "YesNo";
            this.yesNoToolStripMenuItem.Click += new System.EventHandler(this.yesNoToolStripMenuItem_Click);
            // 
            // richTextBox_Text
            // 
            this.richTextBox_Text.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox_Text.Location = new System.Drawing.Point(0, 24);
            this.richTextBox_Text.Name = "richTextBox_Text";
            this.richTextBox_Text.Size = new System.Drawing.Size(387, 166);
            this.richTextBox_Text.TabIndex = 1;
            this.richTextBox_Text.Text = "";
            // 
            // TestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(387, 190);
            this.Controls.Add(this.richTextBox_Text);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "TestForm";
            this.Text = "TestForm";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem testToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem abortRetryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem messageBoxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem messageFormToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem oKToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem oKCancelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem yesNoCancelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem yesNoToolStripMenuItem;
        private System.Windows.Forms.RichTextBox richTextBox_Text;
    }
}
