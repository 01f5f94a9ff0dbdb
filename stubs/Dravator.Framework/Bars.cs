// Stand-in for the maker's touch framework (Dravator.Framework.Windows.Forms): title and result
// bars, radio groups of big controls, the splash screen, the calendar and small helpers, on
// Windows Forms as Mono runs it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Dravator.Framework.Drawing;

namespace Dravator.Framework.Windows.Forms
{
    /// <summary>A dialog's title bar: its text centred on its colours.</summary>
    public class BigTitleBar : Control
    {
        public BigTitleBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Height = 40;
            BackColor = Color.FromArgb(57, 52, 206);
            ForeColor = Color.White;
            Font = new Font("Tahoma", 14, FontStyle.Bold);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var back = new SolidBrush(BackColor))
            using (var fore = new SolidBrush(ForeColor))
            {
                e.Graphics.FillRectangle(back, ClientRectangle);
                var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                e.Graphics.DrawString(Text, Font, fore, ClientRectangle, format);
            }
        }
    }

    /// <summary>
    /// Big controls of which one at most is selected (pushed); a click selects one, and so does
    /// pushing one.
    /// </summary>
    public class BigControlBaseRadioGroup
    {
        private readonly List<BigControlBase> _controls = new List<BigControlBase>();
        private BigControlBase _selectedControl;

        public bool CanUnselectByClick { get; set; }

        public event EventHandler SelectedControlChanged;

        public BigControlBase SelectedControl
        {
            get { return _selectedControl; }
            set
            {
                foreach (BigControlBase control in _controls)
                {
                    control.Pushed = control == value;
                }
                if (_selectedControl != value)
                {
                    _selectedControl = value;
                    if (SelectedControlChanged != null) SelectedControlChanged(this, EventArgs.Empty);
                }
            }
        }

        public void AddControl(BigControlBase control)
        {
            _controls.Add(control);
            control.Pushed = control == _selectedControl;
            control.PushedChanged += (s, e) =>
            {
                if (control.Pushed && control != _selectedControl) SelectedControl = control;
            };
            control.Click += (s, e) =>
            {
                var clicked = (BigControlBase)s;
                SelectedControl = (clicked == _selectedControl && CanUnselectByClick) ? null : clicked;
            };
        }
    }

    /// <summary>
    /// A dialog's bottom bar with an OK button; a command sets the dialog's result (OK for the
    /// first command, Cancel for the second).
    /// </summary>
    public class BigResultBarOk : Control
    {
        private readonly List<BigButton> _buttons = new List<BigButton>();

        public BigResultBarOk()
        {
            Height = 70;
            AddCommand("OK");
        }

        public BigButton OkButton
        {
            get { return _buttons[0]; }
        }

        protected void AddCommand(string caption)
        {
            int index = _buttons.Count;
            var button = new BigButton(null, null, null, this, BigControlBase.VisibleElementsEnum.Info);
            button.InfoControl.Text = caption;
            button.InfoControl.Font = new Font("Tahoma", 16, FontStyle.Bold);
            button.Click += (s, e) => DoCommand(index);
            _buttons.Add(button);
            LayoutButtons();
        }

        protected virtual void DoCommand(int indexOfCommand)
        {
            Form form = FindForm();
            if (form != null)
            {
                form.DialogResult = indexOfCommand == 0 ? DialogResult.OK : DialogResult.Cancel;
            }
        }

        private void LayoutButtons()
        {
            const int space = 6;
            int width = _buttons.Count == 0 ? 0 : Math.Min(200, (Width - (_buttons.Count + 1) * space) / _buttons.Count);
            int x = (Width - (_buttons.Count * width + (_buttons.Count - 1) * space)) / 2;
            foreach (BigButton button in _buttons)
            {
                button.Bounds = new Rectangle(x, space, Math.Max(0, width), Math.Max(0, Height - 2 * space));
                x += width + space;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutButtons();
        }
    }

    public class BigResultBarOkCancel : BigResultBarOk
    {
        public BigResultBarOkCancel()
        {
            AddCommand("Annuler");
        }
    }

    /// <summary>The program's splash: its image and texts in a borderless window centred on the screen.</summary>
    public class BigSplashScreen : Form
    {
        private readonly List<IDrawable> _images;
        private readonly string[] _texts;

        public BigSplashScreen(List<IDrawable> images, string appName, string appYear, string appDescription, string appCopyright)
        {
            _images = images ?? new List<IDrawable>();
            _texts = new[] { appName, appDescription, appYear, appCopyright };
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Size = new Size(480, 300);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }

        /// <summary>Shows the splash and keeps it at least the given time before it can go.</summary>
        public void ShowSplash(int ms)
        {
            Show();
            Refresh();
            Application.DoEvents();
            DateTime end = DateTime.Now.AddMilliseconds(Math.Min(ms, 3000));
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public void HideSplash()
        {
            if (!IsDisposed)
            {
                Close();
                Dispose();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var area = new Rectangle(0, 0, Width, Height * 2 / 3);
            foreach (IDrawable image in _images) image.DrawCenter(e.Graphics, area);
            using (var pen = new Pen(Color.FromArgb(57, 52, 206), 3))
            {
                e.Graphics.DrawRectangle(pen, 1, 1, Width - 3, Height - 3);
            }
            var format = new StringFormat { Alignment = StringAlignment.Center };
            float y = Height / 3f;
            using (var big = new Font("Tahoma", 22, FontStyle.Bold))
            using (var small = new Font("Tahoma", 10))
            {
                for (int i = 0; i < _texts.Length; i++)
                {
                    if (string.IsNullOrEmpty(_texts[i])) continue;
                    Font font = i == 0 ? big : small;
                    e.Graphics.DrawString(_texts[i], font, Brushes.Black, new RectangleF(0, y, Width, font.Height + 4), format);
                    y += font.Height + 6;
                }
            }
        }
    }

    /// <summary>
    /// A month of big day buttons with the previous and next month buttons and a cancel button: a
    /// touch on a day selects it and raises DayClick.
    /// </summary>
    public class BigCalendar : Control
    {
        private readonly BigButton _previous;
        private readonly BigButton _next;
        private readonly BigButton _cancel;
        private readonly Label _month;
        private readonly Label[] _dayNames = new Label[7];
        private readonly BigButton[] _days = new BigButton[42];
        private DateTime _selectedDate = DateTime.Today;
        private DateTime _shownMonth;

        public BigCalendar(IDrawable prev, IDrawable prevDisabled, IDrawable next, IDrawable nextDisabled, Control parentToAttach)
        {
            Size = new Size(560, 420);
            _previous = new BigButton(prev, prevDisabled, null, this, BigControlBase.VisibleElementsEnum.All) { Text = "<" };
            _next = new BigButton(next, nextDisabled, null, this, BigControlBase.VisibleElementsEnum.All) { Text = ">" };
            _cancel = new BigButton(null, null, null, this, BigControlBase.VisibleElementsEnum.Info) { Text = "Annuler" };
            _month = new Label { TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Tahoma", 16, FontStyle.Bold) };
            Controls.Add(_month);
            _previous.Click += (s, e) => ShowMonth(_shownMonth.AddMonths(-1));
            _next.Click += (s, e) => ShowMonth(_shownMonth.AddMonths(1));
            _cancel.Click += (s, e) => { if (CancelClick != null) CancelClick(this, EventArgs.Empty); };
            CultureInfo culture = CultureInfo.GetCultureInfo("fr-FR");
            for (int i = 0; i < 7; i++)
            {
                _dayNames[i] = new Label { TextAlign = ContentAlignment.MiddleCenter, Text = culture.DateTimeFormat.GetAbbreviatedDayName((DayOfWeek)((i + 1) % 7)) };
                Controls.Add(_dayNames[i]);
            }
            for (int i = 0; i < _days.Length; i++)
            {
                _days[i] = new BigButton(null, null, null, this, BigControlBase.VisibleElementsEnum.Info);
                _days[i].Click += Day_Click;
            }
            if (parentToAttach != null) parentToAttach.Controls.Add(this);
            ShowMonth(_selectedDate);
        }

        public event EventHandler CancelClick;

        public event EventHandler DayClick;

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
        }

        public void SetSelectedDate(DateTime date)
        {
            _selectedDate = date.Date;
            ShowMonth(_selectedDate);
        }

        /// <summary>Applies the theme items of the parts: days, day headers, month, year, buttons, background.</summary>
        public void SetTheme(int date, int dayHeaderBack, int dayHeaderFore, int monthBack, int monthFore, int yearBack, int yearFore, int buttonBack, int transparent)
        {
            AppThemeManager manager = AppThemeManager.Instance;
            foreach (BigButton day in _days) manager.SetThemeItem(day, date);
            foreach (Label name in _dayNames) manager.SetThemeItem(name, dayHeaderBack);
            manager.SetThemeItem(_month, monthBack);
            manager.SetThemeItem(_previous, buttonBack);
            manager.SetThemeItem(_next, buttonBack);
            manager.SetThemeItem(_cancel, buttonBack);
            manager.SetThemeItem(this, transparent);
            ShowMonth(_shownMonth);
        }

        private void ShowMonth(DateTime month)
        {
            _shownMonth = new DateTime(month.Year, month.Month, 1);
            _month.Text = _shownMonth.ToString("MMMM yyyy", CultureInfo.GetCultureInfo("fr-FR"));
            int offset = ((int)_shownMonth.DayOfWeek + 6) % 7;
            DateTime first = _shownMonth.AddDays(-offset);
            for (int i = 0; i < _days.Length; i++)
            {
                DateTime day = first.AddDays(i);
                _days[i].Tag = day;
                _days[i].Text = day.Day.ToString(CultureInfo.InvariantCulture);
                _days[i].Enabled = day.Month == _shownMonth.Month;
                _days[i].Pushed = day == _selectedDate;
            }
            LayoutParts();
        }

        private void Day_Click(object sender, EventArgs e)
        {
            _selectedDate = (DateTime)((Control)sender).Tag;
            ShowMonth(_selectedDate);
            if (DayClick != null) DayClick(this, EventArgs.Empty);
        }

        private void LayoutParts()
        {
            const int space = 3;
            int rowHeight = (Height - 9 * space) / 9;
            int cellWidth = (Width - 8 * space) / 7;
            _previous.Bounds = new Rectangle(space, space, cellWidth, rowHeight);
            _next.Bounds = new Rectangle(Width - space - cellWidth, space, cellWidth, rowHeight);
            _month.Bounds = new Rectangle(2 * space + cellWidth, space, Width - 4 * space - 2 * cellWidth, rowHeight);
            for (int i = 0; i < 7; i++)
            {
                _dayNames[i].Bounds = new Rectangle(space + i * (cellWidth + space), 2 * space + rowHeight, cellWidth, rowHeight);
            }
            for (int i = 0; i < _days.Length; i++)
            {
                _days[i].Bounds = new Rectangle(space + (i % 7) * (cellWidth + space), (3 + i / 7) * space + (2 + i / 7) * rowHeight, cellWidth, rowHeight);
            }
            _cancel.Bounds = new Rectangle((Width - 3 * cellWidth) / 2, Height - space - rowHeight, 3 * cellWidth, rowHeight);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_cancel != null) LayoutParts();
        }
    }

    /// <summary>Raises the key presses of a control (a form sees them before its controls).</summary>
    public class KeyNotifier
    {
        public KeyNotifier(Control control)
        {
            var form = control as Form;
            if (form != null) form.KeyPreview = true;
            control.KeyDown += (s, e) => { if (KeyDownNotification != null) KeyDownNotification(s, e); };
        }

        public event KeyEventHandler KeyDownNotification;
    }

    public static class BigCursor
    {
        public static Cursor Current
        {
            get { return Cursor.Current; }
            set { Cursor.Current = value; }
        }
    }

    /// <summary>An invisible spacer of the size given, put in the layouts of ControlsSizeHelper.</summary>
    public class LayoutSeparator : Control
    {
        private static readonly List<LayoutSeparator> _separators = new List<LayoutSeparator>();

        public LayoutSeparator(Control parent, double width, int height)
        {
            Size = new Size((int)Math.Round(width), height);
            Visible = false;
            if (parent != null) parent.Controls.Add(this);
            _separators.Add(this);
        }

        /// <summary>Removes from their parents and frees every separator made so far.</summary>
        public static void releaseAllLayoutSeparators()
        {
            foreach (LayoutSeparator separator in _separators.ToArray())
            {
                if (separator.Parent != null) separator.Parent.Controls.Remove(separator);
                separator.Dispose();
            }
            _separators.Clear();
        }
    }
}
