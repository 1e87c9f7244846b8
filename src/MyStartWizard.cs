/*
 * A start wizard whose only added behaviour is sending its Help request to the introduction help
 * topic.
 */
#pragma warning disable 1591

using System;
using System.Windows.Forms;

namespace RenreVex
{
    public partial class MyStartWizard : PelriRia.TrialWizards.StartWizard
    {
        public MyStartWizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribed to HelpClick in InitializeComponent.
        /// </summary>
        void MyStartWizard_HelpClick(object sender, EventArgs e)
        {
            Connect.DoHelp(HelpTopicIdx.intro, this);
        }
    }
}

#pragma warning restore 1591
