/*
 * Shows a random code of up to four digits and asks for a numeric key typed on a large on-screen
 * keyboard. When the dialog closes with OK, the typed key is checked against a key computed from
 * that code. Each Signal event draws a new code, stores the matching key in _expectedSAVKey and
 * clears the entry. The Closing handler compares the entry with that stored key, so Signal must
 * run before OK is accepted. The nested builder class gives one shared builder for this form type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Lanlavik;
using Lanlavik.Windows.Forms;
using Dravator.Framework.Windows.Forms;
using UIspw;
using UIspw.Theme;
using Validator = Lanlavik.Windows.Forms.Validator;

namespace Obmevo.Forms
{
    [BuilderRegister]
    public partial class fSAVDialog : Isa360Form
    {
        private const int _dialogBorderWidth = 2;

        private BigTitleBar _titleBar;
        private BigResultBarOk _resultBar;
        private BigTextBox _codeBigText;
        private BigTextBox _keyBigText;
        private int _gaveSAVCode;
        private int _expectedSAVKey;
        private BigLargeKeyboardManager _largeKbdManager;

        public fSAVDialog()
        {
            this.InitializeComponent();
            ControlsSizeHelper.MakeFormPercentFullScreen(this, 60);

            this.InitializeMyComponent();
        }

        #region BuilderChannel

        protected override void BuilderChannel_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                // A wrong key clears the entry, shows the message and cancels the close, so the
                // dialog stays open for another try.
                if (this.SAVKeyMatch())
                {
                    Cursor.Current = Cursors.WaitCursor;
                }
                else
                {
                    _keyText.Text = "";
                    BigMessageBox.Show(ApplicationResources.Instance.GetString("SAVDialog.sSAVBadKeyMessage"));
                    e.Cancel = true;
                }
            }
            // This runs on every close attempt, rejected or cancelled ones included. It starts
            // Program's temporisator for BigControlBase.LongClickDuration, which Main sets to 600.
            Program.Temporised = true;
        }

        protected override void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e)
        {
            var rnd = new Random();
            // Next(10000) gives 0 to 9999.
            _gaveSAVCode = rnd.Next(10000);
            // The key depends on both the code and the current time, and is stored so that the
            // Closing handler can compare against it later.
            _expectedSAVKey = Lanlavik.Win32.LockCode.GetEntryKey(_gaveSAVCode, DateTime.Now);
            _codeBigText.TextBox.Text = _gaveSAVCode.ToString();
            _keyText.Text = string.Empty;
            Cursor.Current = Cursors.Default;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Setting Cancel rather than OK makes the Closing handler skip the key check. Program
        /// calls this through ICriticalClosingForm when it receives CRITICALCLOSING.
        /// </summary>
        public override void CloseCritically()
        {
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region Private Methods

        private void InitializeMyComponent()
        {
            this._clientPanel.Location = new System.Drawing.Point(_dialogBorderWidth, _dialogBorderWidth);
            // This insets the panel by the border width on every side. For example, a 600 by 400
            // form gets a 596 by 396 panel at (2, 2), which leaves the themed border visible.
            this._clientPanel.Size = new System.Drawing.Size(this.Width - _dialogBorderWidth * 2, this.Height - _dialogBorderWidth * 2);

            this.InitializeClientPanel(this._clientPanel);
            // InitializeTheme and InitializeKeyboard use _titleBar and _keyBigText, so they must
            // run after InitializeClientPanel creates them.
            this.InitializeTheme();
            this.InitializeKeyboard();
        }

        private void InitializeClientPanel(Control parent)
        {
            this._titleBar = new BigTitleBar();
            this._titleBar.Text = ApplicationResources.Instance.GetString("SAVDialog.sTitle");
            parent.Controls.Add(this._titleBar);

            this._resultBar = new BigResultBarOkCancel();
            parent.Controls.Add(this._resultBar);

            this._codeBigText = new BigTextBox(null, null, parent, BigControlBase.VisibleElementsEnum.InfoAndInput);
            this._codeBigText.InfoControl.Text = ApplicationResources.Instance.GetString("SAVDialog.sCodeLabel");
            ((Label)this._codeBigText.InfoControl).TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this._codeBigText.IsInputSquaredRatio = false;
            this._codeBigText.InputControlPercentSize = 70;
            this._codeBigText.InputControlAnchor = AnchorStyles.Right;

            // Passing _keyText makes the designer text box the input of this big control. That is
            // the box the keyboard, the Closing handler and SAVKeyMatch all use.
            this._keyBigText = new BigTextBox(this._keyText, null, parent, BigControlBase.VisibleElementsEnum.InfoAndInput);
            this._keyBigText.InfoControl.Text = ApplicationResources.Instance.GetString("SAVDialog.sKeyLabel");
            ((Label)this._keyBigText.InfoControl).TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this._keyBigText.IsInputSquaredRatio = false;
            this._keyBigText.InputControlPercentSize = 70;
            this._keyBigText.InputControlAnchor = AnchorStyles.Right;

            this._titleBar.SetPercentOfParentSize(100, 0);
            this._titleBar.SetPercentOfScreenSize(0, 7.5); // hauteur = 45 pixels pour une résolution 1024*600

            this._resultBar.SetPercentOfParentSize(100, 0);

            this._codeBigText.MagnetToParent(ControlsSizeHelper.MagneticAlign.CenterHorizontally | ControlsSizeHelper.MagneticAlign.Top);
            this._keyBigText.MagnetToParent(ControlsSizeHelper.MagneticAlign.CenterHorizontally | ControlsSizeHelper.MagneticAlign.Top);

            // The two lists are parallel, with percents[i] belonging to controls[i], so entries
            // must always be added in pairs.
            var controls = new List<Control>();
            var percents = new List<double>();
            controls.Add(this._titleBar); percents.Add(0);
            controls.Add(new LayoutSeparator(parent, 1, 1)); percents.Add(100);
            controls.Add(this._codeBigText); percents.Add(0);
            controls.Add(new LayoutSeparator(parent, 1, 1)); percents.Add(100);
            controls.Add(this._keyBigText); percents.Add(0);
            controls.Add(new LayoutSeparator(parent, 1, 1)); percents.Add(100);
            controls.Add(this._resultBar); percents.Add(0);
            ControlsSizeHelper.LayoutVertically(controls, percents);
        }

        private void InitializeKeyboard()
        {
            // Allowing only non-negative whole numbers keeps the entry comparable with the int's
            // ToString.
            var validator = new Validator();
            validator.SetActive(this._keyText, true);
            validator.SetAllowNegative(this._keyText, false);
            validator.SetDecimalMaxLength(this._keyText, 0);
            this._largeKbdManager = new BigLargeKeyboardManager();
            this._largeKbdManager.Validator = validator;
            this._largeKbdManager.SetActive(this._keyText, true);
            this._largeKbdManager.SetCaption(this._keyText, this._keyBigText.InfoControl.Text);
        }

        private void InitializeTheme()
        {
            AppThemeHelper.SetThemeItem<FormDialogBorderTheme>(this);
            AppThemeHelper.SetThemeItem<FormDialogTheme>(this._clientPanel);
            AppThemeHelper.SetThemeItem<TitleBarTheme>(this._titleBar);
        }

        #endregion

        #region Getting & Setting

        public bool SAVKeyMatch()
        {
            // This is an exact string comparison. For example, an expected key of 4217 matches
            // "4217" but not "04217" or " 4217", and an empty entry never matches.
            return _expectedSAVKey.ToString().Equals(this._keyText.Text);
        }

        #endregion
    }
    internal class fSAVDialogBuilder : BuilderTypeWithActiveFormsStack
    {
        #region Champs

        private static fSAVDialogBuilder _instance;
        #endregion

        #region Constructeurs

        internal fSAVDialogBuilder(Type t) : base(t)
        {
        }
        #endregion

        #region Méthodes

        protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
        {
            return _instance;
        }
        #endregion

        #region Propriétés

        /// <summary>
        /// The builder is created on first read. Until then, GetInternalInstance returns null.
        /// </summary>
        public static fSAVDialogBuilder Instance
        {
            get {
                if (_instance == null)
                {
                    _instance = new fSAVDialogBuilder(typeof(fSAVDialog));
                }
                return _instance;
            }
        }
        #endregion
    }
}
