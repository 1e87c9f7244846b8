/*
 * Shows an editable copy of a default rule in a details control and, when OK is clicked, reads the
 * edited rule back into NewRule. The caller constructs the dialog, shows it and then reads
 * NewRule, which stays null unless OK was clicked. The window position is restored on load from
 * REGKEY and saved there only on OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace RenreVex
{
	public class AddRuleDlg : System.Windows.Forms.Form
	{
		private const string SUBKEY = "AddRuleDlg";
		public const string REGKEY = "Software\\PelriRia Ltd\\SandR4Excel\\AddRuleDlg"; 
		private System.Windows.Forms.Button m_Cancel;
		private System.Windows.Forms.Button m_OK;
		private RenreVex.DetailsCtrl m_DetailsCtrl;

		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button m_Help;


		private Rule m_def_rule;
		private Rule m_new_rule;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenreVex.AddRuleDlg));
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_OK = new System.Windows.Forms.Button();
            this.m_DetailsCtrl = new RenreVex.DetailsCtrl();
            this.m_Help = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_Cancel
            // 
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_Cancel.Name = "m_Cancel";
            this.m_Cancel.UseVisualStyleBackColor = true;
            this.m_Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // m_OK
            // 
            resources.ApplyResources(this.m_OK, "m_OK");
            this.m_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_OK.Name = "m_OK";
            this.m_OK.Text = global::RenreVex.Properties.Resources.STR_OK;
            this.m_OK.UseVisualStyleBackColor = true;
            this.m_OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // m_DetailsCtrl
            // 
            resources.ApplyResources(this.m_DetailsCtrl, "m_DetailsCtrl");
            this.m_DetailsCtrl.Name = "m_DetailsCtrl";
            this.m_DetailsCtrl.Load += new System.EventHandler(this.DetailsCtrl_Load);
            // 
            // m_Help
            // 
            resources.ApplyResources(this.m_Help, "m_Help");
            this.m_Help.Name = "m_Help";
            this.m_Help.UseVisualStyleBackColor = true;
            this.m_Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // AddRuleDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_Help);
            this.Controls.Add(this.m_DetailsCtrl);
            this.Controls.Add(this.m_OK);
            this.Controls.Add(this.m_Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddRuleDlg";
            this.Load += new System.EventHandler(this.AddRuleDlg_Load);
            this.ResumeLayout(false);

		}

		public AddRuleDlg(Rule def_rule, bool search_only)
		{
			// The dialog works on a clone, not on the caller's instance.
			m_def_rule = (Rule) def_rule.Clone();
			InitializeComponent();

			m_DetailsCtrl.SetSearchModeView(search_only);
		}

		private void AddRuleDlg_Load(object sender, System.EventArgs e)
		{
			m_DetailsCtrl.LoadRule(m_def_rule);
			// Centers on the parent when FormPosition.Load returns false.
			if( ! Utils.FormPosition.Load(AddRuleDlg.REGKEY, this) )
				this.CenterToParent();
		}

		private void Cancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void OK_Click(object sender, System.EventArgs e)
		{
			// Only OK fills m_new_rule.
			m_new_rule = m_DetailsCtrl.SaveRule();
			Utils.FormPosition.Save(AddRuleDlg.REGKEY, this);
			Close();
		}

		public Rule NewRule
		{
			get
			{
				// Null after Cancel or any close without OK.
				return m_new_rule;
			}
		}

		private void Help_Click(object sender, System.EventArgs e)
		{
			Connect.DoHelp(HelpTopicIdx.wizard_3); //wizard_3
		}

        private void DetailsCtrl_Load(object sender, EventArgs e)
        {

        }
	}
}
