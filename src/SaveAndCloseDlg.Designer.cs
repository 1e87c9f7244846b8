#pragma warning disable 1591

namespace RenreVex
{
    partial class SaveAndCloseDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveAndCloseDlg));
            this.m_Help = new System.Windows.Forms.Button();
            this.m_OK = new System.Windows.Forms.Button();
            this.m_CopyBooksLabel = new System.Windows.Forms.Label();
            this.m_UpdateOriginalRadio = new System.Windows.Forms.RadioButton();
            this.m_LeaveCopyRadio = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // m_Help
            // 
            resources.ApplyResources(this.m_Help, "m_Help");
            this.m_Help.Name = "m_Help";
            this.m_Help.UseVisualStyleBackColor = true;
            this.m_Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // m_OK
            // 
            resources.ApplyResources(this.m_OK, "m_OK");
            this.m_OK.Name = "m_OK";
            this.m_OK.UseVisualStyleBackColor = true;
            this.m_OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // m_CopyBooksLabel
            // 
            resources.ApplyResources(this.m_CopyBooksLabel, "m_CopyBooksLabel");
            this.m_CopyBooksLabel.AutoEllipsis = true;
            this.m_CopyBooksLabel.Name = "m_CopyBooksLabel";
            // 
            // m_UpdateOriginalRadio
            // 
            resources.ApplyResources(this.m_UpdateOriginalRadio, "m_UpdateOriginalRadio");
            this.m_UpdateOriginalRadio.Checked = true;
            this.m_UpdateOriginalRadio.Name = "m_UpdateOriginalRadio";
            this.m_UpdateOriginalRadio.TabStop = true;
            this.m_UpdateOriginalRadio.UseVisualStyleBackColor = true;
            // 
            // m_LeaveCopyRadio
            // 
            resources.ApplyResources(this.m_LeaveCopyRadio, "m_LeaveCopyRadio");
            this.m_LeaveCopyRadio.Name = "m_LeaveCopyRadio";
            this.m_LeaveCopyRadio.UseVisualStyleBackColor = true;
            // 
            // SaveAndCloseDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.m_LeaveCopyRadio);
            this.Controls.Add(this.m_UpdateOriginalRadio);
            this.Controls.Add(this.m_CopyBooksLabel);
            this.Controls.Add(this.m_OK);
            this.Controls.Add(this.m_Help);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveAndCloseDlg";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SaveAndCloseDlg_FormClosing);
            this.Load += new System.EventHandler(this.SaveAndCloseDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button m_Help;
        private System.Windows.Forms.Button m_OK;
        private System.Windows.Forms.Label m_CopyBooksLabel;
        private System.Windows.Forms.RadioButton m_UpdateOriginalRadio;
        private System.Windows.Forms.RadioButton m_LeaveCopyRadio;
    }
}

#pragma warning restore 1591
