namespace RenreVex
{
    partial class PickRangeDlg
    {
        private System.ComponentModel.IContainer components;
        private PelriRia.Controls.PickRangeCtrl m_PickRangeCtrl;
        private System.Windows.Forms.Button m_OK;
        private System.Windows.Forms.Button m_Cancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PickRangeDlg));
            this.m_OK = new System.Windows.Forms.Button();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_PickRangeCtrl = new PelriRia.Controls.PickRangeCtrl();
            this.SuspendLayout();
            // 
            // m_OK
            // 
            this.m_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_OK, "m_OK");
            this.m_OK.Name = "m_OK";
            this.m_OK.UseVisualStyleBackColor = true;
            this.m_OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // m_Cancel
            // 
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.Name = "m_Cancel";
            this.m_Cancel.UseVisualStyleBackColor = true;
            this.m_Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // m_PickRangeCtrl
            // 
            resources.ApplyResources(this.m_PickRangeCtrl, "m_PickRangeCtrl");
            this.m_PickRangeCtrl.Book = null;
            this.m_PickRangeCtrl.MinimumSize = new System.Drawing.Size(434, 80);
            this.m_PickRangeCtrl.Name = "m_PickRangeCtrl";
            this.m_PickRangeCtrl.Title = "Range";
            // 
            // PickRangeDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Controls.Add(this.m_Cancel);
            this.Controls.Add(this.m_OK);
            this.Controls.Add(this.m_PickRangeCtrl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PickRangeDlg";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PickRangeDlg_FormClosing);
            this.Load += new System.EventHandler(this.PickRangeDlg_Load);
            this.ResumeLayout(false);
        }
    }
}
