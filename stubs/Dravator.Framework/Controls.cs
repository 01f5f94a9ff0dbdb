// Stand-in for the maker's touch framework (Dravator.Framework.Windows.Forms): the "big" touch
// controls, each made of a caption part and an input part, on Windows Forms as Mono runs it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Dravator.Framework.Drawing;

namespace Dravator.Framework.Windows.Forms
{
    /// <summary>
    /// A touch control: a caption part (InfoPanel, holding InfoControl, a label by default) and an
    /// input part (InputPanel, holding the input control), laid out side by side or one above the
    /// other. A press held for LongClickDuration raises LongClick instead of Click.
    /// </summary>
    public class BigControlBase : StateCurvedPanel
    {
        public enum VisibleElementsEnum
        {
            /// <summary>The caption part only.</summary>
            Info = 1,
            InfoControl = Info,
            Caption = Info,
            /// <summary>The input part only.</summary>
            Input = 2,
            InputControl = Input,
            InputVisible = Input,
            Value = Input,
            /// <summary>Both parts.</summary>
            All = 3,
            InfoAndInput = All,
            InputAndImageVisible = All,
        }

        public enum ElementToResize
        {
            All,
            InsideSize,
        }

        private static int _longClickDuration = 600;

        protected CurvedPanel _captionPanel;
        protected CurvedPanel _inputControlPanel;
        protected Control _infoControl;
        protected Control _inputControl;
        protected VisibleElementsEnum _visibleElements;
        protected Color _infoBackColor;
        protected Color _infoForeColor;
        protected bool _isCaptionAutoReturn;

        private readonly Timer _longClickTimer = new Timer();
        private bool _longClicked;
        private bool _initialized;
        private AnchorStyles _inputControlAnchor = AnchorStyles.Right;
        private double _inputControlPercentSize = 50;
        private bool _isInputSquaredRatio = true;

        protected BigControlBase(Control originalInputControl, Control originalInfoControl, Control parentToAttach, VisibleElementsEnum visibleElements)
        {
            _visibleElements = visibleElements;
            _captionPanel = new CurvedPanel { BorderWidth = 0, CurveStyle = CurveStyleEnum.None };
            _inputControlPanel = new CurvedPanel { BorderWidth = 0, CurveStyle = CurveStyleEnum.None };
            Controls.Add(_captionPanel);
            Controls.Add(_inputControlPanel);

            InitializeInfoControl(originalInfoControl);
            InitializeInputControl(originalInputControl);
            // The controls given are moved into their parts, out of a parent the designer gave them.
            if (_infoControl != null) _captionPanel.Controls.Add(_infoControl);
            if (_inputControl != null) _inputControlPanel.Controls.Add(_inputControl);

            if (_infoControl != null) _infoControl.TextChanged += (s, e) => ComputeSizes(ElementToResize.All);
            foreach (Control c in new Control[] { _captionPanel, _inputControlPanel, _infoControl, _inputControl })
            {
                if (c != null) Forward(c);
            }
            _longClickTimer.Tick += LongClickTimer_Tick;

            Size = new Size(120, 60);
            _initialized = true;
            if (parentToAttach != null) parentToAttach.Controls.Add(this);
            ComputeSizes(ElementToResize.All);
        }

        public static int LongClickDuration
        {
            get { return _longClickDuration; }
            set { _longClickDuration = value; }
        }

        public event EventHandler LongClick;

        public Control InfoControl { get { return _infoControl; } }
        public CurvedPanel InfoPanel { get { return _captionPanel; } }
        public CurvedPanel InputPanel { get { return _inputControlPanel; } }

        public AnchorStyles InputControlAnchor
        {
            get { return _inputControlAnchor; }
            set { _inputControlAnchor = value; ComputeSizes(ElementToResize.All); }
        }

        /// <summary>The input part's share of the control, in percent; setting it leaves the squared ratio.</summary>
        public double InputControlPercentSize
        {
            get { return _inputControlPercentSize; }
            set { _inputControlPercentSize = value; _isInputSquaredRatio = false; ComputeSizes(ElementToResize.All); }
        }

        public bool IsInputSquaredRatio
        {
            get { return _isInputSquaredRatio; }
            set { _isInputSquaredRatio = value; ComputeSizes(ElementToResize.All); }
        }

        public bool SpaceBetweenPartsIsBorder { get; set; }

        public int MaxLinesInCaption { get; set; }

        public int MaxLinesInValue { get; set; }

        public ContentAlignment InputTextAlign
        {
            get
            {
                var box = _inputControl as TextBox;
                if (box == null) return ContentAlignment.MiddleCenter;
                return box.TextAlign == HorizontalAlignment.Left ? ContentAlignment.MiddleLeft
                    : box.TextAlign == HorizontalAlignment.Right ? ContentAlignment.MiddleRight : ContentAlignment.MiddleCenter;
            }
            set
            {
                var box = _inputControl as TextBox;
                if (box == null) return;
                box.TextAlign = (value == ContentAlignment.TopLeft || value == ContentAlignment.MiddleLeft || value == ContentAlignment.BottomLeft) ? HorizontalAlignment.Left
                    : (value == ContentAlignment.TopRight || value == ContentAlignment.MiddleRight || value == ContentAlignment.BottomRight) ? HorizontalAlignment.Right : HorizontalAlignment.Center;
            }
        }

        public override string Text
        {
            get { return _infoControl != null ? _infoControl.Text : base.Text; }
            set { if (_infoControl != null) _infoControl.Text = value; else base.Text = value; }
        }

        /// <summary>True when the caption part is shown.</summary>
        protected virtual bool CaptionVisible
        {
            get { return (_visibleElements & VisibleElementsEnum.Info) != 0; }
        }

        /// <summary>True when the input part is shown.</summary>
        protected virtual bool InputVisible
        {
            get { return (_visibleElements & VisibleElementsEnum.Input) != 0; }
        }

        protected virtual void InitializeInfoControl(Control originalControl)
        {
            _infoControl = originalControl ?? new Label { TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.Transparent };
        }

        protected virtual void InitializeInputControl(Control originalControl)
        {
            _inputControl = originalControl;
        }

        /// <summary>Removes the mnemonic marks (&amp;) from a text when asked to.</summary>
        protected string CheckDisableHotkey(string text, bool disable)
        {
            if (text == null || !disable) return text;
            return text.Replace("&&", "\u0001").Replace("&", "").Replace("\u0001", "&");
        }

        /// <summary>Places the two parts and their controls inside the border.</summary>
        protected void ComputeSizes(ElementToResize elementToResize)
        {
            if (!_initialized)
            {
                return;
            }
            int border = BorderWidth;
            var inner = new Rectangle(border, border, Math.Max(0, Width - 2 * border), Math.Max(0, Height - 2 * border));
            bool caption = CaptionVisible;
            bool input = InputVisible;
            Rectangle captionRect = inner, inputRect = inner;
            if (caption && input)
            {
                bool vertical = (_inputControlAnchor & (AnchorStyles.Left | AnchorStyles.Right)) == 0;
                int total = vertical ? inner.Height : inner.Width;
                int size = _isInputSquaredRatio ? (vertical ? inner.Width : inner.Height) : (int)(total * _inputControlPercentSize / 100.0);
                // One above the other, a caption that has a text keeps at least one line.
                int captionRoom = (vertical && _infoControl != null && !string.IsNullOrEmpty(_infoControl.Text)) ? _infoControl.Font.Height + 6 : 0;
                size = Math.Max(0, Math.Min(total - Math.Min(total, captionRoom), size));
                if (vertical)
                {
                    bool top = (_inputControlAnchor & AnchorStyles.Top) != 0;
                    inputRect = new Rectangle(inner.X, top ? inner.Y : inner.Bottom - size, inner.Width, size);
                    captionRect = new Rectangle(inner.X, top ? inner.Y + size : inner.Y, inner.Width, total - size);
                }
                else
                {
                    bool left = (_inputControlAnchor & AnchorStyles.Left) != 0;
                    inputRect = new Rectangle(left ? inner.X : inner.Right - size, inner.Y, size, inner.Height);
                    captionRect = new Rectangle(left ? inner.X + size : inner.X, inner.Y, total - size, inner.Height);
                }
            }
            _captionPanel.Visible = caption;
            _inputControlPanel.Visible = input;
            _captionPanel.Bounds = captionRect;
            _inputControlPanel.Bounds = inputRect;
            if (_infoControl != null && _infoControl.Parent == _captionPanel)
            {
                _infoControl.Bounds = new Rectangle(0, 0, captionRect.Width, captionRect.Height);
            }
            if (_inputControl != null && _inputControl.Parent == _inputControlPanel)
            {
                int height = Math.Min(_inputControl.Height, inputRect.Height);
                if (_inputControl is TextBox && ((TextBox)_inputControl).Multiline) height = inputRect.Height;
                _inputControl.Bounds = new Rectangle(2, (inputRect.Height - height) / 2, Math.Max(0, inputRect.Width - 4), height);
            }
            ComputeSizesForOtherControls(elementToResize);
            Invalidate(true);
        }

        protected virtual void ComputeSizesForOtherControls(ElementToResize elementToResize)
        {
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            ComputeSizes(ElementToResize.All);
        }

        /// <summary>The parts and their controls pass their presses and clicks to this control.</summary>
        private void Forward(Control c)
        {
            c.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left) StartPress(); };
            c.MouseUp += (s, e) => StopPress();
            c.Click += (s, e) => { if (!_longClicked) OnClick(e); };
        }

        private void StartPress()
        {
            _longClicked = false;
            BeginPress();
            _longClickTimer.Interval = Math.Max(1, _longClickDuration);
            _longClickTimer.Start();
        }

        private void StopPress()
        {
            _longClickTimer.Stop();
            EndPress(false);
        }

        private void LongClickTimer_Tick(object sender, EventArgs e)
        {
            _longClickTimer.Stop();
            if (LongClick != null)
            {
                // The long click ends the press: the dialog it may open takes the release.
                EndPress(false);
                _longClicked = true;
                LongClick(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left) StartPress();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            StopPress();
        }

        protected override void OnClick(EventArgs e)
        {
            // A click ends the press: a dialog it opens must not see a long click fire behind it.
            _longClickTimer.Stop();
            if (_longClicked || !Enabled)
            {
                return;
            }
            EndPress(true);
            base.OnClick(e);
        }

        protected override void OnBorderWidthChanged()
        {
            ComputeSizes(ElementToResize.All);
        }
    }

    /// <summary>A button with a caption and an image (one for the enabled state, one for the disabled).</summary>
    public class BigButton : BigControlBase
    {
        private IDrawable _image;
        private IDrawable _disabledImage;

        public BigButton(IDrawable image, IDrawable disabledImage, Control originalInfoControl, Control parentToAttach)
            : this(image, disabledImage, originalInfoControl, parentToAttach, VisibleElementsEnum.All)
        {
        }

        public BigButton(IDrawable image, IDrawable disabledImage, Control originalInfoControl, Control parentToAttach, VisibleElementsEnum visibleElements)
            : base(null, originalInfoControl, parentToAttach, visibleElements)
        {
            _image = image;
            _disabledImage = disabledImage;
            _inputControlPanel.ContinuePaint += (s, e) => Drawables.DrawForState(e.Graphics, _inputControlPanel.ClientRectangle, Enabled, _image, _disabledImage);
            ComputeSizes(ElementToResize.All);
        }

        /// <summary>A button without image shows its caption even when only the input part is asked.</summary>
        protected override bool CaptionVisible
        {
            get { return base.CaptionVisible || _image == null; }
        }

        protected override bool InputVisible
        {
            get { return base.InputVisible && _image != null; }
        }
    }

    /// <summary>A button made of its caption only.</summary>
    public class BigSimpleButton : BigControlBase
    {
        public BigSimpleButton(Control originalInfoControl, Control parentToAttach)
            : base(null, originalInfoControl, parentToAttach, VisibleElementsEnum.Info)
        {
        }
    }

    /// <summary>A check box: a click anywhere on it toggles the check box it wraps, which it draws.</summary>
    public class BigCheckBox : BigControlBase
    {
        private readonly CheckBox _checkBox;

        public BigCheckBox(CheckBox checkBox, Control originalInfoControl, Control parentToAttach, VisibleElementsEnum visibleElements)
            : base(null, originalInfoControl, parentToAttach, visibleElements)
        {
            _checkBox = checkBox ?? new CheckBox();
            CheckBackColor = Color.White;
            CheckBorderColor = Color.Black;
            // The pushed state shows the check: it follows the check box, and the grid may set it.
            _checkBox.CheckStateChanged += (s, e) => Pushed = _checkBox.Checked;
            _inputControlPanel.ContinuePaint += PaintCheck;
            Click += (s, e) => _checkBox.CheckState = _checkBox.Checked ? CheckState.Unchecked : CheckState.Checked;
        }

        public CheckBox CheckBox { get { return _checkBox; } }

        protected override bool TogglesOnClick
        {
            get { return false; }
        }

        public override void UpdateVisual()
        {
            base.UpdateVisual();
            if (_inputControlPanel != null) _inputControlPanel.Invalidate();
        }
        public Color CheckBackColor { get; set; }
        public Color CheckBorderColor { get; set; }
        public Color EnabledCheckBackColor { get; set; }
        public Color EnabledCheckBorderColor { get; set; }
        public Color EnabledCheckPushedBackColor { get; set; }

        private void PaintCheck(object sender, PaintEventArgs e)
        {
            Rectangle area = _inputControlPanel.ClientRectangle;
            int side = Math.Max(8, Math.Min(area.Width, area.Height) * 3 / 5);
            var box = new Rectangle(area.X + (area.Width - side) / 2, area.Y + (area.Height - side) / 2, side, side);
            using (var back = new SolidBrush(CheckBackColor))
            using (var pen = new Pen(CheckBorderColor, 2))
            {
                e.Graphics.FillRectangle(back, box);
                e.Graphics.DrawRectangle(pen, box);
                if (Pushed)
                {
                    e.Graphics.DrawLines(pen, new[] {
                        new Point(box.Left + side / 5, box.Top + side / 2),
                        new Point(box.Left + side * 2 / 5, box.Bottom - side / 5),
                        new Point(box.Right - side / 5, box.Top + side / 5) });
                }
            }
        }
    }

    /// <summary>A text box with an optional caption.</summary>
    public class BigTextBox : BigControlBase
    {
        public BigTextBox(TextBox initialTextBox, Control originalInfoControl, Control parentToAttach)
            : this(initialTextBox, originalInfoControl, parentToAttach, VisibleElementsEnum.All)
        {
        }

        public BigTextBox(TextBox initialTextBox, Control originalInfoControl, Control parentToAttach, VisibleElementsEnum visibleElements)
            : base(initialTextBox ?? new TextBox(), originalInfoControl, parentToAttach, visibleElements)
        {
            TextBox.BorderStyle = BorderStyle.None;
            TextBox.TextAlign = HorizontalAlignment.Center;
            // A text box keeps its own colours: it takes those of its part, as they change.
            _inputControlPanel.BackColorChanged += (s, e) => TextBox.BackColor = _inputControlPanel.BackColor;
            _inputControlPanel.ForeColorChanged += (s, e) => TextBox.ForeColor = _inputControlPanel.ForeColor;
            TextBox.BackColor = _inputControlPanel.BackColor;
            TextBox.ForeColor = _inputControlPanel.ForeColor;
        }

        public TextBox TextBox { get { return (TextBox)_inputControl; } }

        /// <summary>The text box is always shown; the caption only when asked with the input.</summary>
        protected override bool CaptionVisible
        {
            get { return _visibleElements == VisibleElementsEnum.All; }
        }

        protected override bool InputVisible
        {
            get { return true; }
        }
    }

    /// <summary>
    /// A combo box: its caption shows the selected item of the combo box it wraps, and a click
    /// opens the drop-down list BLB over the form; choosing an item selects it and closes the list.
    /// </summary>
    public class BigComboBox : BigControlBase
    {
        private static readonly List<BigComboBox> _opened = new List<BigComboBox>();
        private readonly ComboBox _comboBox;
        private readonly ListBox _listBox;
        private readonly BigListBox _blb;
        private readonly Control _listParent;
        private readonly AnchorStyles _anchorList;

        public BigComboBox(ComboBox comboBox, Control parentToAttach, AnchorStyles anchorList)
            : this(comboBox, parentToAttach, anchorList, false)
        {
        }

        public BigComboBox(ComboBox comboBox, Control parentToAttach, AnchorStyles anchorList, bool isOnBanner)
            : base(null, null, parentToAttach, VisibleElementsEnum.All)
        {
            _comboBox = comboBox ?? new ComboBox();
            _anchorList = anchorList;
            _listParent = parentToAttach;
            IsToggle = true;
            IsInputSquaredRatio = true;
            _listBox = new ListBox { IntegralHeight = false, BorderStyle = BorderStyle.None };
            _blb = new BigListBox(_listBox, parentToAttach, isOnBanner) { Visible = false };
            _listBox.Click += ListBox_Click;
            _comboBox.SelectedIndexChanged += (s, e) => ShowSelection();
            _inputControlPanel.ContinuePaint += PaintArrow;
            ShowSelection();
            SetDefaultTheme();
        }

        public BigListBox BLB { get { return _blb; } }

        protected override bool TogglesOnClick
        {
            get { return false; }
        }

        public ComboBox ComboBox { get { return _comboBox; } }

        protected bool Showed { get; set; }

        /// <summary>Closes every open list.</summary>
        public static void CollapseAll()
        {
            foreach (BigComboBox combo in _opened.ToArray())
            {
                combo.HideAndRefreshParent();
            }
        }

        protected virtual void SetDefaultTheme()
        {
            AppThemeManager.Instance.SetThemeItem(this, (int)AppThemeManager.DefaultThemeItems.Button);
            AppThemeManager.Instance.SetThemeItem(InputPanel, (int)AppThemeManager.DefaultThemeItems.ButtonInput);
            AppThemeManager.Instance.SetThemeItem(InfoPanel, (int)AppThemeManager.DefaultThemeItems.ButtonInfo);
        }

        /// <summary>Hides the list and gives it back to the control it was attached to.</summary>
        public virtual void HideAndRefreshParent()
        {
            if (!Showed) return;
            _blb.Hide();
            if (_blb.Parent != _listParent && _listParent != null)
            {
                _blb.Parent.Controls.Remove(_blb);
                _listParent.Controls.Add(_blb);
            }
            Showed = false;
            Pushed = false;
        }

        private void ShowList()
        {
            CollapseAll();
            _listBox.BeginUpdate();
            _listBox.Items.Clear();
            foreach (object item in _comboBox.Items) _listBox.Items.Add(_comboBox.GetItemText(item));
            _listBox.SelectedIndex = _comboBox.SelectedIndex;
            _listBox.EndUpdate();
            if (_blb.NbRows <= 0) _blb.NbRows = Math.Min(_comboBox.Items.Count, 6);
            if (_blb.Width < Width) _blb.Width = Width;
            _blb.ReSynchronizeControls();

            Form form = FindForm();
            Control host = (Control)form ?? _listParent;
            Point location;
            ControlsSizeHelper.GetAbsoluteLocation(this, out location);
            if (_blb.Parent != host)
            {
                if (_blb.Parent != null) _blb.Parent.Controls.Remove(_blb);
                host.Controls.Add(_blb);
            }
            int y = (_anchorList & AnchorStyles.Top) != 0 ? location.Y - _blb.Height : location.Y + Height;
            if (y + _blb.Height > host.ClientSize.Height) y = Math.Max(0, location.Y - _blb.Height);
            if (y < 0) y = Math.Max(0, host.ClientSize.Height - _blb.Height);
            int x = Math.Max(0, Math.Min(location.X, host.ClientSize.Width - _blb.Width));
            _blb.Location = new Point(x, y);
            _blb.Show();
            _blb.BringToFront();
            Showed = true;
            Pushed = true;
            _opened.Add(this);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (Showed)
            {
                HideAndRefreshParent();
            }
            else if (IsToggle && Enabled && _comboBox.Items.Count > 0)
            {
                ShowList();
            }
            if (!Showed) _opened.Remove(this);
        }

        private void ListBox_Click(object sender, EventArgs e)
        {
            if (_listBox.SelectedIndex >= 0 && _listBox.SelectedIndex < _comboBox.Items.Count)
            {
                _comboBox.SelectedIndex = _listBox.SelectedIndex;
            }
            HideAndRefreshParent();
            _opened.Remove(this);
        }

        private void ShowSelection()
        {
            if (_infoControl != null)
            {
                _infoControl.Text = _comboBox.SelectedIndex >= 0 ? _comboBox.GetItemText(_comboBox.SelectedItem) : "";
            }
        }

        private void PaintArrow(object sender, PaintEventArgs e)
        {
            Rectangle r = _inputControlPanel.ClientRectangle;
            int side = Math.Min(r.Width, r.Height) / 3;
            if (side <= 0) return;
            int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
            using (var brush = new SolidBrush(_inputControlPanel.ForeColor))
            {
                e.Graphics.FillPolygon(brush, new[] { new Point(cx - side, cy - side / 2), new Point(cx + side, cy - side / 2), new Point(cx, cy + side / 2) });
            }
        }
    }

    /// <summary>An image, one for the enabled state and one for the disabled.</summary>
    public class BigPngPictureBox : BigControlBase
    {
        private IDrawable _enableImage;
        private IDrawable _disableImage;

        public BigPngPictureBox(IDrawable enableImage, IDrawable disableImage, Control parentToAttach)
            : base(null, null, parentToAttach, VisibleElementsEnum.Input)
        {
            _enableImage = enableImage;
            _disableImage = disableImage;
            _inputControlPanel.ContinuePaint += (s, e) => Drawables.DrawForState(e.Graphics, _inputControlPanel.ClientRectangle, Enabled, _enableImage, _disableImage);
        }

        public IDrawable EnableImage
        {
            get { return _enableImage; }
            set { _enableImage = value; Invalidate(true); }
        }

        public IDrawable DisableImage
        {
            get { return _disableImage; }
            set { _disableImage = value; Invalidate(true); }
        }
    }

    /// <summary>An image in a plain panel.</summary>
    public class BigPngPictureBoxSimple : CurvedPanel
    {
        private readonly IDrawable _enableImage;
        private readonly IDrawable _disableImage;

        public BigPngPictureBoxSimple(IDrawable enableImage, IDrawable disableImage, Control parentToAttach)
        {
            _enableImage = enableImage;
            _disableImage = disableImage;
            BorderWidth = 0;
            CurveStyle = CurveStyleEnum.None;
            var image = enableImage as AlphaImage;
            if (image != null) Size = image.Size;
            if (parentToAttach != null) parentToAttach.Controls.Add(this);
            ContinuePaint += (s, e) => Drawables.DrawForState(e.Graphics, ClientRectangle, Enabled, _enableImage, _disableImage);
        }
    }
}
