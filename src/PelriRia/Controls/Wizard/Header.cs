/*
 * Paints a wizard page header itself: the optional image at the left edge, the bold text to its
 * right, and a two-pixel etched line along the bottom. The control never takes focus. Setting Text
 * or Image repaints it, and ResizeRedraw repaints it on every resize, so the line and the text
 * wrapping follow the width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelriRia.Controls.Wizard
{
    /// <summary>
    /// A wizard page's header: its Text in bold beside its Image, over an etched line.
    /// </summary>
    public class Header : System.Windows.Forms.UserControl
    {
        private Image m_image;

        public Header()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Size = new Size(400, 56);
            // Only shows: Tab passes over it.
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
        }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Localizable(true)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        [Localizable(true), DefaultValue(null)]
        public Image Image
        {
            get { return m_image; }
            set { m_image = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int text_left = 8;
            if (m_image != null)
            {
                // The image is drawn at its own size and centred vertically, and the text starts 8
                // pixels past the image's right edge. Example: with a 48-pixel image, the text
                // begins at 8 + 48 + 8 = 64.
                g.DrawImage(m_image, 8, (Height - m_image.Height) / 2, m_image.Width, m_image.Height);
                text_left += m_image.Width + 8;
            }
            // A bold font is created and disposed on each paint, so it follows any change to the
            // control's Font. Math.Max keeps the text width at zero when the control is narrower
            // than the left margin.
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                Rectangle text_rect = new Rectangle(text_left, 0, Math.Max(0, Width - text_left - 8), Height - 2);
                TextRenderer.DrawText(g, Text, bold, text_rect, ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            }
            g.DrawLine(SystemPens.ControlDark, 0, Height - 2, Width, Height - 2);
            g.DrawLine(SystemPens.ControlLightLight, 0, Height - 1, Width, Height - 1);
        }
    }
}
