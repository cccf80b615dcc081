using System.Windows.Forms;

namespace Telrarex.UI
{
    partial class ColorSelectCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer = new Timer(this.components);
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // ColorSelectCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ColorSelectCtrl";
            this.Size = new System.Drawing.Size(43, 27);
            this.Load += new System.EventHandler(this.ColorSelectCtrl_Load);
            this.DoubleClick += new System.EventHandler(this.ColorSelectCtrl_DoubleClick);
            this.Enter += new System.EventHandler(this.ColorSelectCtrl_Enter);
            this.ResumeLayout(false);
        }
        #endregion

        private Timer timer;
    }
}
