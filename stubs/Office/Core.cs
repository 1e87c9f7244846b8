// Stand-in for the parts of Office's type library (Microsoft.Office.Core) that
// the add-in calls. Excel does not exist on these machines: these classes keep command bars and
// document properties in memory so the add-in runs inside the stand-in host (stubs/ExcelHost).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4, msoBarPopup = 5, msoBarMenuBar = 6 }
    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }
    public enum MsoButtonStyle { msoButtonCaption = 2 }
    public enum MsoShapeType { msoComment = 4, msoTextBox = 17 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    /// <summary>Excel's toolbars: the host window shows every visible bar.</summary>
    public class CommandBars : IEnumerable
    {
        readonly List<CommandBar> m_bars = new List<CommandBar>();

        /// <summary>Raised when a bar or a control is added or removed, so the host can redraw.</summary>
        public event EventHandler Changed;

        internal void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// MenuBar and Temporary are ignored, and Position is used only when it is passed as an
        /// MsoBarPosition. In Office, MenuBar set to true makes the new bar replace the active menu
        /// bar.
        /// </summary>
        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            CommandBar bar = new CommandBar(this, Name as string ?? "Custom " + (m_bars.Count + 1));
            if (Position is MsoBarPosition) bar.Position = (MsoBarPosition)Position;
            m_bars.Add(bar);
            OnChanged();
            return bar;
        }

        public CommandBar this[object Index]
        {
            get
            {
                foreach (CommandBar bar in m_bars)
                    if (bar.Name == Index as string) return bar;
                if (Index is int) return m_bars[(int)Index - 1];
                throw new ArgumentException("No command bar " + Index);
            }
        }

        public int Count { get { return m_bars.Count; } }

        internal void Remove(CommandBar bar)
        {
            m_bars.Remove(bar);
            OnChanged();
        }

        public IEnumerator GetEnumerator() { return new List<CommandBar>(m_bars).GetEnumerator(); }
    }

    public class CommandBar
    {
        readonly CommandBars m_owner;

        internal CommandBar(CommandBars owner, string name)
        {
            m_owner = owner;
            Name = name;
            Controls = new CommandBarControls(owner);
            Position = MsoBarPosition.msoBarTop;
        }

        public string Name { get; private set; }
        public CommandBarControls Controls { get; private set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int RowIndex { get; set; }
        public MsoBarPosition Position { get; set; }

        bool m_visible;
        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; m_owner.OnChanged(); }
        }

        public void Delete() { m_owner.Remove(this); }
    }

    public class CommandBarControls : IEnumerable
    {
        readonly CommandBars m_owner;
        readonly List<CommandBarControl> m_controls = new List<CommandBarControl>();

        internal CommandBarControls(CommandBars owner) { m_owner = owner; }

        /// <summary>
        /// Id, Parameter and Temporary are ignored. In Office a nonzero Id adds that built-in
        /// control; here every type except a popup becomes a plain button with no action of its
        /// own.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            CommandBarControl ctrl;
            if (Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup)
                ctrl = new CommandBarPopup(m_owner);
            else
                ctrl = new CommandBarButton(m_owner);
            if (Before is int) m_controls.Insert((int)Before - 1, ctrl); else m_controls.Add(ctrl);
            m_owner.OnChanged();
            return ctrl;
        }

        public int Count { get { return m_controls.Count; } }
        public CommandBarControl this[object Index] { get { return m_controls[(int)Index - 1]; } }
        public IEnumerator GetEnumerator() { return new List<CommandBarControl>(m_controls).GetEnumerator(); }
    }

    public class CommandBarControl
    {
        internal CommandBarControl(CommandBars owner)
        {
            Owner = owner;
            Visible = true;
        }

        internal CommandBars Owner { get; private set; }
        public string Caption { get; set; }
        public string Tag { get; set; }
        public bool Visible { get; set; }
    }

    public class _CommandBarButton : CommandBarControl
    {
        internal _CommandBarButton(CommandBars owner) : base(owner) { }
        public MsoButtonStyle Style { get; set; }
    }

    public class CommandBarButton : _CommandBarButton
    {
        internal CommandBarButton(CommandBars owner) : base(owner) { }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>What Excel does when the user presses the button.</summary>
        public void Execute()
        {
            // Only Click handlers run here, and whatever a handler sets in CancelDefault is
            // discarded; in Office that flag cancels the control's built-in action.
            bool cancel = false;
            if (Click != null) Click(this, ref cancel);
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        internal CommandBarPopup(CommandBars owner) : base(owner) { Controls = new CommandBarControls(owner); }
        public CommandBarControls Controls { get; private set; }
    }

    public class DocumentProperties : IEnumerable
    {
        internal readonly List<DocumentProperty> Items = new List<DocumentProperty>();

        public int Count { get { return Items.Count; } }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class DocumentProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public string LinkSource { get; set; }
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }
}
