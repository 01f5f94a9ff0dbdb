/*
 * Date-picking dialog built on a full-screen form with a centred BigCalendar. A BuilderChannel
 * Signal supplies the starting date. A day click or F5 sets DialogResult to OK, while the cancel
 * button, F6 or CloseCritically set it to Cancel. When the channel closes with OK, the calendar's
 * selected date is written to the channel's Result. The wait cursor is set on closing and reset to
 * the default after a signal loads a date.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using Lanlavik.Windows.Forms;
using UIspw;
using Dravator.Framework.Drawing;
using Dravator.Framework.Windows.Forms;

namespace UIspw
{
    /// <summary>
    /// Calendrier.
    /// </summary>
    [BuilderRegister]
    public class fCalendar : Isa360Form
    {
        #region attributs.

        private IContainer components;
        KeyNotifier _keyNotifier;

        BigCalendar _calendar;

        #endregion attributs.

        #region Dispose.

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose.

        #region InitializeComponent.

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // fCalendar
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(638, 455);
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            this.Name = "fCalendar";
            this.Text = "fCalendar";
            this.ResumeLayout(false);
        }

        #endregion InitializeComponent.

        #region constructor.

        public fCalendar()
        {
            InitializeComponent();

            ControlsSizeHelper.MakeFullScreen(this);

            this.InitializeMyComponent();

            // The calendar events are hooked only after InitializeMyComponent, because _calendar
            // is created there and is still null before that call.
            this._calendar.CancelClick += new EventHandler(this._calendar_CancelClick);
            this._calendar.DayClick += new EventHandler(this._calendar_DayClick);

            this._keyNotifier = new KeyNotifier(this);
            this._keyNotifier.KeyDownNotification += new KeyEventHandler(this._keyNotifier_KeyDownNotification);
        }

        #endregion constructor.

        #region initialization.

        private void InitializeMyComponent()
        {
            InitializeCalendar();
            InitializeTheme();
        }

        private void InitializeCalendar()
        {
            this._calendar = new BigCalendar(
                AlphaImage.GetAlphaImageFromApplicationResource("I_PRECEDENT.png"),
                AlphaImage.GetAlphaImageFromApplicationResource("I_PRECEDENT_I.png"),
                AlphaImage.GetAlphaImageFromApplicationResource("I_SUIVANT.png"),
                AlphaImage.GetAlphaImageFromApplicationResource("I_SUIVANT_I.png"),
                this);

            // Initialize the layout between calendar and form's borders.
            List<Control> controls = new List<Control>();
            List<double> ponders = new List<double>();

            // The calendar sits between two separators weighted 100 each while it is weighted 0,
            // so the weights are symmetric around it. The same three-entry shape is then reused
            // for the vertical pass.
            controls.Add(new LayoutSeparator(this, 1, 1)); ponders.Add(100.0);
            controls.Add(_calendar); ponders.Add(00.0);
            controls.Add(new LayoutSeparator(this, 1, 1)); ponders.Add(100.0);
            ControlsSizeHelper.LayoutHorizontally(controls, ponders, 0);

            // Both lists are cleared before reuse. Otherwise the vertical pass would also receive
            // the three controls and weights of the horizontal pass.
            controls.Clear();
            ponders.Clear();

            controls.Add(new LayoutSeparator(this, 1, 1)); ponders.Add(100.0);
            controls.Add(_calendar); ponders.Add(00.0);
            controls.Add(new LayoutSeparator(this, 1, 1)); ponders.Add(100.0);
            ControlsSizeHelper.LayoutVertically(controls, ponders, 0);
        }

        private void InitializeTheme()
        {
            var themeManager = AppThemeManager.Instance;
            // The form uses the FormDialogBackground entry, the same one FormDialogTheme copies.
            // Each calendar part gets its own ThemeEnum entry, with Transparent passed last.
            themeManager.SetThemeItem(this, (int)ThemeEnum.FormDialogBackground);

            this._calendar.SetTheme(
                (int)ThemeEnum.CalendarDate,
                (int)ThemeEnum.CalendarDayHeaderBackground,
                (int)ThemeEnum.CalendarDayHeaderForeground,
                (int)ThemeEnum.CalendarHeaderMonthBackground,
                (int)ThemeEnum.CalendarHeaderMonthForeground,
                (int)ThemeEnum.CalendarHeaderYearBackground,
                (int)ThemeEnum.CalendarHeaderYearForeground,
                (int)ThemeEnum.CalendarPreviousNextButtonBackground,
                (int)ThemeEnum.Transparent);
        }

        #endregion initialization.

        #region BuilderChannel implementation.

        protected override void BuilderChannel_Closing(object sender, CancelEventArgs e)
        {
            // Only an OK result publishes SelectedDate to the channel. A cancelled dialog leaves
            // the channel's Result untouched.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                BuilderChannel a_builderChannel = (BuilderChannel)sender;
                a_builderChannel.Result = _calendar.SelectedDate;
            }

            // The wait cursor is set whatever the result. BuilderChannel_Signal later resets it to
            // Default.
            Cursor.Current = Cursors.WaitCursor;
        }

        protected override void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e)
        {
            // Any payload that is not a DateTime, null included, falls back to today's date, so
            // the calendar always receives a selection.
            if (e.Data is DateTime)
                _calendar.SetSelectedDate((DateTime)e.Data);
            else // Date du jour.
                _calendar.SetSelectedDate(DateTime.Today);

            Cursor.Current = Cursors.Default;
        }

        #endregion BuilderChannel implementation.

        #region ICriticalClosingForm Members.

        /// <summary>
        /// Critical closing takes the cancel path, so BuilderChannel_Closing will not publish a
        /// date.
        /// </summary>
        public override void CloseCritically()
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        #endregion ICriticalClosingForm Members.

        #region calendar.

        void _calendar_CancelClick(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Every day click accepts the dialog. The date itself is read from _calendar.SelectedDate
        /// only later, in BuilderChannel_Closing.
        /// </summary>
        void _calendar_DayClick(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        #endregion calendar.

        #region input key.

        void _keyNotifier_KeyDownNotification(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // F5 and F6 call the click handlers directly, with the calendar as sender, so the
                // keyboard and mouse share one path. All other keys are ignored.
                case Keys.F5:
                    this._calendar_DayClick(this._calendar, EventArgs.Empty);
                    break;
                case Keys.F6:
                    this._calendar_CancelClick(this._calendar, EventArgs.Empty);
                    break;
            }
        }

        #endregion input key.
    }
}
