using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelriRia.Controls.Wizard
{
    /// <summary>
    /// A wizard page body with its Image along the left side; child controls sit to the right
    /// of it (the left padding is the image's width).
    /// </summary>
    public class InfoPage : System.Windows.Forms.UserControl
    {
        private Image m_image;

        public InfoPage()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            // Only shows; Tab passes over it (to its children, if any).
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
        }

        [Localizable(true), DefaultValue(null)]
        public Image Image
        {
            get { return m_image; }
            set
            {
                m_image = value;
                Padding = new Padding(m_image == null ? 0 : m_image.Width, 0, 0, 0);
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_image != null)
                e.Graphics.DrawImage(m_image, 0, 0, m_image.Width, m_image.Height);
        }
    }
}
