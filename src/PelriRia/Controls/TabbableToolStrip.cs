using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelriRia.Controls
{
    /// <summary>
    /// A ToolStrip in the Tab order like any other control: Tab and Shift+Tab move in and out of
    /// it, Left/Right move between its items, Down opens an item's drop-down, Enter and Space click
    /// the current item, which is shown with a focus rectangle.
    /// </summary>
    public class TabbableToolStrip : System.Windows.Forms.ToolStrip
    {
        private int m_current = -1;

        public TabbableToolStrip()
        {
            TabStop = true;
        }

        private ToolStripItem Current
        {
            get { return (0 <= m_current && m_current < Items.Count) ? Items[m_current] : null; }
        }

        private static bool Focusable(ToolStripItem item)
        {
            return item.Available && item.Enabled && !(item is ToolStripSeparator);
        }

        /// <summary>Moves to the next usable item in the direction, staying put at either end.</summary>
        private void MoveCurrent(bool forward)
        {
            for (int i = m_current + (forward ? 1 : -1); 0 <= i && i < Items.Count; i += forward ? 1 : -1)
                if (Focusable(Items[i]))
                {
                    m_current = i;
                    break;
                }
            Invalidate();
        }

        /// <summary>
        /// Reached by Tab (Shift+Tab): the strip itself takes focus, at its first (last) item.
        /// The base selects an item without taking focus on some runtimes.
        /// </summary>
        protected override void Select(bool directed, bool forward)
        {
            if (directed)
            {
                m_current = forward ? -1 : Items.Count;
                MoveCurrent(forward);
            }
            Focus();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (Current == null || !Focusable(Current))
            {
                m_current = -1;
                MoveCurrent(true);
            }
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The strip's own key handling leaves Tab to the form only while an item is active
            // (on some runtimes not at all), so Tab moves on from here.
            if (Focused && (keyData == Keys.Tab || keyData == (Keys.Shift | Keys.Tab)))
            {
                Form form = FindForm();
                if (form != null)
                    form.SelectNextControl(this, keyData == Keys.Tab, true, true, true);
                return true;
            }
            ToolStripItem item = Current;
            if (Focused && item != null)
            {
                switch (keyData)
                {
                    case Keys.Left:
                    case Keys.Right:
                        MoveCurrent(keyData == Keys.Right);
                        return true;
                    case Keys.Down:
                        if (item is ToolStripDropDownItem && Focusable(item))
                            ((ToolStripDropDownItem)item).ShowDropDown();
                        return true;
                    case Keys.Enter:
                    case Keys.Space:
                        if (!Focusable(item))
                            return true;
                        if (item is ToolStripSplitButton)
                            ((ToolStripSplitButton)item).PerformButtonClick();
                        else
                            item.PerformClick();
                        return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ToolStripItem item = Current;
            if (Focused && item != null && item.Available)
            {
                Rectangle rect = item.Bounds;
                rect.Inflate(-2, -2);
                ControlPaint.DrawFocusRectangle(e.Graphics, rect);
            }
        }
    }
}
