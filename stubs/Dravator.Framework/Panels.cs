// Stand-in for the maker's touch framework (Dravator.Framework.Windows.Forms): the curved panels
// that every touch control is made of, on Windows Forms as Mono runs it.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dravator.Framework.Windows.Forms
{
    /// <summary>A form that the tray program may close at once.</summary>
    public interface ICriticalClosingForm
    {
        void CloseCritically();
    }

    /// <summary>A form told when the user comes back to the program from another one.</summary>
    public interface ISwitchAppNotifier
    {
        void SwitchAppTreatment();
    }

    /// <summary>
    /// A panel painted as a rounded rectangle with a border; ContinuePaint lets its owner paint on
    /// top of it.
    /// </summary>
    public class CurvedPanel : Panel
    {
        public enum CurveStyleEnum
        {
            /// <summary>Square corners.</summary>
            None = 0,
            NoCurve = None,
            CurveNone = None,
            /// <summary>The corners whose flags are set are rounded.</summary>
            Normal = 1,
            Standard = Normal,
            Pucker = Normal,
            /// <summary>Only the bottom corners are rounded.</summary>
            BottomEdge = 2,
            toutBas = BottomEdge,
        }

        protected int _borderWidth;
        protected Color _borderColor;
        protected bool _topLeftCornerIsCurved;
        protected bool _topRightCornerIsCurved;
        protected bool _bottomLeftCornerIsCurved;
        protected bool _bottomRightCornerIsCurved;
        private int _curveWidth;
        private CurveStyleEnum _curveStyle;
        private bool _isReallyTransparent;

        public CurvedPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            _borderWidth = 1;
            _borderColor = Color.Gray;
            _curveWidth = 8;
            _curveStyle = CurveStyleEnum.Normal;
            _topLeftCornerIsCurved = _topRightCornerIsCurved = _bottomLeftCornerIsCurved = _bottomRightCornerIsCurved = true;
        }

        public event PaintEventHandler ContinuePaint;

        public virtual int BorderWidth
        {
            get { return _borderWidth; }
            set { _borderWidth = Math.Max(0, value); OnBorderWidthChanged(); Invalidate(); }
        }

        protected virtual void OnBorderWidthChanged()
        {
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Invalidate(); }
        }

        public virtual int CurveWidth
        {
            get { return _curveWidth; }
            set { _curveWidth = Math.Max(0, value); Invalidate(); }
        }

        public virtual CurveStyleEnum CurveStyle
        {
            get { return _curveStyle; }
            set { _curveStyle = value; Invalidate(); }
        }

        public virtual bool TopLeftCornerIsCurved
        {
            get { return _topLeftCornerIsCurved; }
            set { _topLeftCornerIsCurved = value; Invalidate(); }
        }

        public virtual bool TopRightCornerIsCurved
        {
            get { return _topRightCornerIsCurved; }
            set { _topRightCornerIsCurved = value; Invalidate(); }
        }

        public virtual bool BottomLeftCornerIsCurved
        {
            get { return _bottomLeftCornerIsCurved; }
            set { _bottomLeftCornerIsCurved = value; Invalidate(); }
        }

        public virtual bool BottomRightCornerIsCurved
        {
            get { return _bottomRightCornerIsCurved; }
            set { _bottomRightCornerIsCurved = value; Invalidate(); }
        }

        /// <summary>The room a rounded corner takes inside the panel.</summary>
        public int CurveWidthIn
        {
            get { return _curveStyle == CurveStyleEnum.None ? 0 : _curveWidth / 2; }
        }

        /// <summary>The room the border takes inside the panel.</summary>
        public int BorderWidthIn
        {
            get { return _borderWidth; }
        }

        /// <summary>When set, the panel paints no shape of its own, only its parent's colour.</summary>
        public bool IsReallyTransparent
        {
            get { return _isReallyTransparent; }
            set { _isReallyTransparent = value; Invalidate(); }
        }

        /// <summary>True when the rectangle lies wholly inside the rounded shape.</summary>
        public bool IsRectInSolidZone(Rectangle rect)
        {
            using (GraphicsPath path = GetShape(ClientRectangle))
            {
                return path.IsVisible(rect.Left, rect.Top) && path.IsVisible(rect.Right - 1, rect.Top)
                    && path.IsVisible(rect.Left, rect.Bottom - 1) && path.IsVisible(rect.Right - 1, rect.Bottom - 1);
            }
        }

        private bool IsCurved(bool corner, bool top)
        {
            switch (_curveStyle)
            {
                case CurveStyleEnum.None: return false;
                case CurveStyleEnum.BottomEdge: return corner && !top;
                default: return corner;
            }
        }

        protected GraphicsPath GetShape(Rectangle r)
        {
            var path = new GraphicsPath();
            int d = Math.Min(_curveWidth * 2, Math.Min(r.Width, r.Height));
            if (d <= 1 || r.Width <= 1 || r.Height <= 1)
            {
                path.AddRectangle(r);
                return path;
            }
            if (IsCurved(_topLeftCornerIsCurved, true)) path.AddArc(r.Left, r.Top, d, d, 180, 90); else path.AddLine(r.Left, r.Top, r.Left, r.Top);
            if (IsCurved(_topRightCornerIsCurved, true)) path.AddArc(r.Right - d, r.Top, d, d, 270, 90); else path.AddLine(r.Right, r.Top, r.Right, r.Top);
            if (IsCurved(_bottomRightCornerIsCurved, false)) path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90); else path.AddLine(r.Right, r.Bottom, r.Right, r.Bottom);
            if (IsCurved(_bottomLeftCornerIsCurved, false)) path.AddArc(r.Left, r.Bottom - d, d, d, 90, 90); else path.AddLine(r.Left, r.Bottom, r.Left, r.Bottom);
            path.CloseFigure();
            return path;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Color outside = Parent != null ? Parent.BackColor : BackColor;
            using (var brush = new SolidBrush(outside))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            if (_isReallyTransparent)
            {
                return;
            }
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            var rect = new Rectangle(0, 0, Width - 1, Height - 1);
            using (GraphicsPath path = GetShape(rect))
            {
                using (var brush = new SolidBrush(_borderWidth > 0 ? _borderColor : BackColor))
                {
                    e.Graphics.FillPath(brush, path);
                }
            }
            if (_borderWidth > 0)
            {
                var inner = Rectangle.Inflate(rect, -_borderWidth, -_borderWidth);
                if (inner.Width > 0 && inner.Height > 0)
                {
                    using (GraphicsPath path = GetShape(inner))
                    using (var brush = new SolidBrush(BackColor))
                    {
                        e.Graphics.FillPath(brush, path);
                    }
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ContinuePaint != null)
            {
                ContinuePaint(this, e);
            }
        }
    }

    /// <summary>
    /// A curved panel with a pushed state and colours for each state; a toggle panel changes state
    /// at each click, another one shows its pushed colours while pressed.
    /// </summary>
    public class StateCurvedPanel : CurvedPanel
    {
        public enum CurvedPanelStateEnum
        {
            Default,
            Pushing,
            Pushed,
        }

        private bool _pushed;
        private bool _pushing;
        private Color _enabledBackColor = Color.FromArgb(235, 235, 235);
        private Color _enabledForeColor = Color.Black;
        private Color _enabledPushedBackColor = Color.FromArgb(90, 90, 90);
        private Color _enabledPushedForeColor = Color.White;
        private Color _enabledBorderColor = Color.Gray;

        public StateCurvedPanel()
        {
            HaveState = true;
            UpdateVisual();
        }

        public bool HaveState { get; set; }

        public bool IsToggle { get; set; }

        public bool Pushed
        {
            get { return _pushed; }
            set
            {
                if (_pushed != value)
                {
                    _pushed = value;
                    UpdateVisual();
                    if (PushedChanged != null) PushedChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Lets a radio group select the member that code pushes.</summary>
        internal event EventHandler PushedChanged;

        public CurvedPanelStateEnum CurvedPanelState
        {
            get { return _pushed ? CurvedPanelStateEnum.Pushed : _pushing ? CurvedPanelStateEnum.Pushing : CurvedPanelStateEnum.Default; }
            set
            {
                _pushing = value == CurvedPanelStateEnum.Pushing;
                Pushed = value == CurvedPanelStateEnum.Pushed;
                UpdateVisual();
            }
        }

        public Color EnabledBackColor { get { return _enabledBackColor; } set { _enabledBackColor = value; UpdateVisual(); } }
        public Color EnabledForeColor { get { return _enabledForeColor; } set { _enabledForeColor = value; UpdateVisual(); } }
        public Color EnabledPushedBackColor { get { return _enabledPushedBackColor; } set { _enabledPushedBackColor = value; UpdateVisual(); } }
        public Color EnabledPushedForeColor { get { return _enabledPushedForeColor; } set { _enabledPushedForeColor = value; UpdateVisual(); } }
        public Color EnabledBorderColor { get { return _enabledBorderColor; } set { _enabledBorderColor = value; UpdateVisual(); } }
        public Color DisabledBackColor { get; set; }
        public Color DisabledForeColor { get; set; }
        public Color DisabledPushedBackColor { get; set; }
        public Color DisabledPushedForeColor { get; set; }

        /// <summary>Applies the colours of the current state.</summary>
        public virtual void UpdateVisual()
        {
            bool pushed = HaveState && (_pushed || _pushing);
            Color back, fore;
            if (Enabled || DisabledBackColor.IsEmpty)
            {
                back = pushed ? _enabledPushedBackColor : _enabledBackColor;
                fore = pushed ? _enabledPushedForeColor : _enabledForeColor;
            }
            else
            {
                back = pushed ? DisabledPushedBackColor : DisabledBackColor;
                fore = pushed ? DisabledPushedForeColor : DisabledForeColor;
            }
            if (!back.IsEmpty && back != BackColor) BackColor = back;
            if (!fore.IsEmpty && fore != ForeColor) ForeColor = fore;
            if (!_enabledBorderColor.IsEmpty) BorderColor = _enabledBorderColor;
        }

        /// <summary>Starts a press: the pushing colours show until EndPress.</summary>
        protected internal void BeginPress()
        {
            if (HaveState && !IsToggle)
            {
                _pushing = true;
                UpdateVisual();
            }
        }

        /// <summary>Ends a press; a toggle panel that was clicked changes state.</summary>
        protected internal void EndPress(bool clicked)
        {
            if (_pushing)
            {
                _pushing = false;
                UpdateVisual();
            }
            if (clicked && HaveState && IsToggle && TogglesOnClick)
            {
                Pushed = !Pushed;
            }
        }

        /// <summary>False where the control sets its pushed state itself.</summary>
        protected virtual bool TogglesOnClick
        {
            get { return true; }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            UpdateVisual();
        }
    }
}
