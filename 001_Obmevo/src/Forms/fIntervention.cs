/*
 * Builds the form's full-screen touch layout in code and manages the edit handlers and saving
 * around the bound intervention. InitializeMyComponent derives spacing and button sizes from the
 * screen size. It then creates the top navigation, the bottom action bar, the left tab buttons and
 * the three tab panels, and finally applies themes and keyboards. LayoutTopCenterPanel places the
 * operation, date and duration fields only once the current database's AppProperties are known,
 * and it runs again after the parameters dialog. RaiseControlChanged detaches and re-attaches the
 * edit handlers around programmatic updates. SaveChanges and SaveChangesOrNot decide whether
 * pending edits are committed or discarded before any navigation.
 */
namespace Obmevo.Forms
{
    using Data;
    using Lanlavik;
    using Lanlavik.Windows.Forms;
    using Dravator.Framework.Drawing;
    using Dravator.Framework.Windows.Forms;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Themes;
    using UIspw;
    using UIspw.Theme;
    using Utils;

    public partial class fIntervention
    {
        #region Methods

        #region Control

        /// <summary>
        /// Runs right after the designer's InitializeComponent and relies on the panels and labels
        /// it created. Sizes are computed first because every Initialize* method below reads them.
        /// </summary>
        private void InitializeMyComponent()
        {
            _spacingWidth = ControlsSizeHelper.GetScreenWidthPercent(_spacingWidthPercent);
            _spacingHeight = ControlsSizeHelper.GetScreenWidthPercent(_spacingHeightPercent);

            // Five bottom buttons share the screen width with six gaps: one before each button and
            // one after the last. For example, with a width of 800 and a spacing of 4, each button
            // is (800 - 24) / 5 = 155 px wide after integer division.
            _buttonSize = new Size((ControlsSizeHelper.ScreenSize.Width - (6 * _spacingWidth)) / _bottomButtons, ControlsSizeHelper.GetScreenHeightPercent(_buttonHeightPercent));
            _textHeight = ControlsSizeHelper.GetScreenHeightPercent(_textHeightPercent);

            // This is the height of the left tab stack built in InitializeLeftPanel: three tab
            // buttons (_bottomButtons - 2), each with a spacing gap above and below, plus four 3
            // px separator lines. With a button height of 60 and a spacing of 10, the result is 3
            // * (60 + 20) + 3 * 4 = 252.
            _leftPanelHeight = (_bottomButtons - 2) * (_buttonSize.Height + 2 * _spacingHeight) + _separatorLineHeight * (_bottomButtons - 1);
            _leftPanelWidth = _buttonSize.Width + 2 * _spacingWidth;

            // The bottom bar holds one button row with a spacing gap above and below it.
            _bottomPanelHeight = _buttonSize.Height + 2 * _spacingHeight;
            // The top band gets whatever height the left stack and the bottom bar leave. The
            // previous and next buttons are centred in this band.
            _topPanelHeight = ControlsSizeHelper.ScreenSize.Height - _leftPanelHeight - _bottomPanelHeight;

            ControlsSizeHelper.MakeFullScreen(this);

            {
                // Order matters. The tab panels are placed using _leftPanelWidth and
                // _bottomPanelHeight. The supply panel reads _plotDataGrid.Top and _plotMsg.Top,
                // so the plot panel must be built before it.
                InitializeTopPanel(this);
                InitializeBottomPanel(this);
                InitializeLeftPanel(this);

                InitializeTabPanels();

                InitializePlotPanel();
                InitializeSupplyPanel();
                InitializeNotePanel();
            }

            // Themes and keyboards refer to controls created above, so they come last.
            InitializeTheme();
            InitializeKeyboard();
        }

        /// <summary>
        /// A single Validator is shared by both keyboard managers. It limits the hours box to a
        /// non-negative integer of at most three digits, limits the minutes box to 0 through 59,
        /// and marks the notes box as left-aligned text.
        /// </summary>
        private void InitializeKeyboard()
        {
            Validator validatorForNumber = new Validator();
            validatorForNumber.SetActive(_dureeHHText, true);
            validatorForNumber.SetAllowNegative(_dureeHHText, false);
            validatorForNumber.SetDecimalMaxLength(_dureeHHText, 0);
            // Hours have a minimum but no maximum value, so the three-digit length is what caps
            // them at 999.
            validatorForNumber.SetIntegerMaxLength(_dureeHHText, 3);
            validatorForNumber.SetNumericMinValue(_dureeHHText, 0);
            validatorForNumber.SetActive(_dureeMMText, true);
            validatorForNumber.SetAllowNegative(_dureeMMText, false);
            validatorForNumber.SetDecimalMaxLength(_dureeMMText, 0);
            // The minutes cap of 59 is enforced only through this keyboard validator.
            // _dureeText_TextChanged still parses whatever text it receives and falls back to 0 if
            // parsing fails.
            validatorForNumber.SetNumericMaxValue(_dureeMMText, 59);
            validatorForNumber.SetNumericMinValue(_dureeMMText, 0);

            validatorForNumber.SetActive(_notesText, true);
            validatorForNumber.SetValidatedType(_notesText, ValidatedTypeEnum.VT_AlignedLeft);

            // The default manager serves both duration boxes and both data grids. The notes box
            // gets its own manager below, with IsSelectedTextOnOpen turned off.
            _defaultKbdManager = new BigLargeKeyboardManager();
            _defaultKbdManager.Validator = validatorForNumber;
            _defaultKbdManager.SetActive(_dureeHHBigText.TextBox, true);
            _defaultKbdManager.SetCaption(_dureeHHBigText.TextBox, ApplicationResources.Instance.GetString("Intervention.sDurationH"));
            _defaultKbdManager.SetActive(_dureeMMBigText.TextBox, true);
            _defaultKbdManager.SetCaption(_dureeMMBigText.TextBox, ApplicationResources.Instance.GetString("Intervention.sDurationM"));
            _plotDataGrid.KeyboardManager = _defaultKbdManager;
            _supplyDataGrid.KeyboardManager = _defaultKbdManager;

            _memoKbdManager = new BigLargeKeyboardManager();
            _memoKbdManager.Validator = validatorForNumber;
            _memoKbdManager.IsSelectedTextOnOpen = false;
            _memoKbdManager.SetActive(_notesBigText.TextBox, true);
            _memoKbdManager.SetCaption(_notesBigText.TextBox, ApplicationResources.Instance.GetString("General.sNotes"));
        }

        /// <summary>
        /// The top band is laid out as a horizontal row: gap, previous button, gap, the centre
        /// panel, gap, next button, gap. The centre panel is the only entry with a non-zero
        /// percent.
        /// </summary>
        private void InitializeTopPanel(Control parent)
        {
            _previousBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_PRECEDENT_PV.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_PRECEDENT_PV_I.png"), null, parent, BigControlBase.VisibleElementsEnum.All);
            _previousBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("Intervention.sPrevious");
            _previousBigButton.InputControlAnchor = AnchorStyles.Left;
            _nextBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_SUIVANT_PV.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_SUIVANT_PV_I.png"), null, parent, BigControlBase.VisibleElementsEnum.All);
            _nextBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("Intervention.sNext");
            _nextBigButton.InputControlAnchor = AnchorStyles.Right;

            BigButton[] buttons = new BigButton[] { _previousBigButton, _nextBigButton };
            foreach (BigButton button in buttons)
            {
                ((Label)button.InfoControl).TextAlign = ContentAlignment.TopCenter;
                button.InputControlPercentSize = 30;
                // Centres the buttons vertically in the top band. For example, a band of 100 and a
                // button height of 60 give a Top of 20.
                button.Top = (_topPanelHeight - _buttonSize.Height) / 2;
                button.Size = _buttonSize;
            }

            // Insets the centre panel by 4 px at the top and 4 px at the bottom of the band.
            topCenterPanel.Top = 4;
            topCenterPanel.Height = _topPanelHeight - 8;

            // controls and percents are parallel lists, so every Add to one needs a matching Add
            // to the other at the same index. This pattern is repeated in every layout below.
            List<Control> controls = new List<Control>();
            List<double> percents = new List<double>();
            controls.Add(new LayoutSeparator(parent, _spacingWidth, 1));
            percents.Add(0);
            controls.Add(_previousBigButton);
            percents.Add(0);
            controls.Add(new LayoutSeparator(parent, _spacingWidth, 1));
            percents.Add(0);
            controls.Add(topCenterPanel);
            percents.Add(100);
            controls.Add(new LayoutSeparator(parent, _spacingWidth, 1));
            percents.Add(0);
            controls.Add(_nextBigButton);
            percents.Add(0);
            controls.Add(new LayoutSeparator(parent, _spacingWidth, 1));
            percents.Add(0);
            ControlsSizeHelper.LayoutHorizontally(controls, percents);

            // This only creates and sizes the centre fields. Their positions are set later by
            // LayoutTopCenterPanel, once it is known whether operation and duration are shown.
            InitializeTopCenterPanel(topCenterPanel);
        }

        /// <summary>
        /// Each BigComboBox wraps a plain ComboBox that holds the items. BindData fills those items
        /// later and sizes the drop-down's row count.
        /// </summary>
        private void InitializeTopCenterPanel(Control parent)
        {
            _operationLabel.Text = ApplicationResources.Instance.GetString("Intervention.sOperation") + " ";
            _operationLabel.Height = 30;
            _operationCombo = new ComboBox();
            _operationBigCombo = new BigComboBox(_operationCombo, parent, AnchorStyles.Bottom);
            ((Label)_operationBigCombo.InfoControl).TextAlign = ContentAlignment.TopCenter;
            _operationBigCombo.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _operationBigCombo.IsInputSquaredRatio = true;
            _operationBigCombo.BLB.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _operationBigCombo.BLB.MaxLinesInCaption = 2;
            _operationBigCombo.BLB.ScrollBar.ShowNextPreviousPage = true;
            _operationBigCombo.BLB.ScrollBar.ShowNextPreviousRecord = false;

            _dateLabel.Text = ApplicationResources.Instance.GetString("Intervention.sDate") + " ";
            _dateLabel.Height = 30;
            _dateBigText = new BigTextBox(null, null, parent, BigControlBase.VisibleElementsEnum.Input);
            _dateBigText.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _dateBigText.IsInputSquaredRatio = false;
            _dateBigText.Size = new Size(ControlsSizeHelper.GetScreenWidthPercent(15), _textHeight);
            _dateBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_CALENDRIER.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_CALENDRIER.png"), null, parent, BigControlBase.VisibleElementsEnum.Input);
            _dateBigButton.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            // The calendar button is a square whose side equals the date box height. Clicking
            // either the button or the date box opens the calendar.
            _dateBigButton.Size = new Size(_dateBigText.Height, _dateBigText.Height);

            _dureeLabel.Text = ApplicationResources.Instance.GetString("Intervention.sDuration") + " ";
            _dureeLabel.Height = 30;
            // The duration BigTextBoxes wrap the designer TextBoxes _dureeHHText and _dureeMMText.
            // Those inner boxes are the ones RaiseControlChanged hooks for TextChanged.
            _dureeHHBigText = new BigTextBox(_dureeHHText, null, parent, BigControlBase.VisibleElementsEnum.Input);
            _dureeHHBigText.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _dureeHHBigText.Size = new Size(ControlsSizeHelper.GetScreenWidthPercent(6), _textHeight);
            _heuresLabel.Height = 30;
            _dureeMMBigText = new BigTextBox(_dureeMMText, null, parent, BigControlBase.VisibleElementsEnum.Input);
            _dureeMMBigText.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _dureeMMBigText.Size = new Size(ControlsSizeHelper.GetScreenWidthPercent(6), _textHeight);
        }

        /// <summary>
        /// The three tab buttons are toggles in one radio group. With CanUnselectByClick false,
        /// clicking the selected tab does not clear it. _tabGroup_SelectedControlChanged shows the
        /// matching panel.
        /// </summary>
        private void InitializeLeftPanel(Control parent)
        {
            _tabGroup = new BigControlBaseRadioGroup();
            _tabGroup.CanUnselectByClick = false;

            _plotBigButton = new BigButton(null, null, null, parent, BigControlBase.VisibleElementsEnum.Info);
            _plotBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("General.sPlots");
            _supplyBigButton = new BigButton(null, null, null, parent, BigControlBase.VisibleElementsEnum.Info);
            _supplyBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("General.sSupplies");
            _noteBigButton = new BigButton(null, null, null, parent, BigControlBase.VisibleElementsEnum.Info);
            _noteBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("General.sNotes");

            BigButton[] buttons = new BigButton[] { _plotBigButton, _supplyBigButton, _noteBigButton };
            foreach (BigButton button in buttons)
            {
                _tabGroup.AddControl(button);
                ((Label)button.InfoControl).TextAlign = ContentAlignment.TopCenter;
                button.IsToggle = true;
                button.Left = _spacingWidth;
                button.Size = _buttonSize;
            }

            Color separatorColor = _plotBigButton.EnabledBorderColor;
            // The separator lines are 6 px narrower than the left panel and start at Left 3, which
            // leaves a 3 px margin on each side.
            Size separatorSize = new Size(_leftPanelWidth - 6, _separatorLineHeight);

            List<Control> controls = new List<Control>();
            List<double> percents = new List<double>();
            // The leading entry is stretched and the trailing gap has the height of the bottom
            // bar. The stack is therefore pushed down to sit just above the bottom bar. Each tab
            // adds a line, a gap, the button and another gap, and one closing line follows.
            // Together these add up to _leftPanelHeight.
            controls.Add(new LayoutSeparator(parent, 1, 1));
            percents.Add(100);

            Label separator;
            foreach (BigButton button in buttons)
            {
                separator = new Label { Left = 3, Size = separatorSize, BackColor = separatorColor };
                parent.Controls.Add(separator);
                controls.Add(separator);
                percents.Add(0);
                controls.Add(new LayoutSeparator(parent, 1, _spacingHeight));
                percents.Add(0);
                controls.Add(button);
                percents.Add(0);
                controls.Add(new LayoutSeparator(parent, 1, _spacingHeight));
                percents.Add(0);
            }
            separator = new Label { Left = 3, Size = separatorSize, BackColor = separatorColor };
            parent.Controls.Add(separator);
            controls.Add(separator);
            percents.Add(0);
            controls.Add(new LayoutSeparator(parent, 1, _bottomPanelHeight));
            percents.Add(0);
            ControlsSizeHelper.LayoutVertically(controls, percents);
        }

        /// <summary>
        /// The first, vertical pass lays out only the delete button, to find the Top that places it
        /// one spacing gap above the form's bottom edge. The other four buttons then copy that Top.
        /// A horizontal pass then spreads all five buttons with equal shares and a _spacingWidth
        /// gap between them.
        /// </summary>
        private void InitializeBottomPanel(Control parent)
        {
            _deleteBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_SUPPRIMER.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_SUPPRIMER_I.png"), null, parent, BigControlBase.VisibleElementsEnum.All);
            _deleteBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("Intervention.sDelete");
            _paramBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_PARAMETRES.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_PARAMETRES_I.png"), null, parent, BigControlBase.VisibleElementsEnum.All);
            _paramBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("Intervention.sParameters");
            _saveBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_ENREGISTRER.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_ENREGISTRER_I.png"), null, parent, BigControlBase.VisibleElementsEnum.All);
            _saveBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("Intervention.sSave");
            _createBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_NOUVELLE_INT.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_NOUVELLE_INT_I.png"), null, parent, BigControlBase.VisibleElementsEnum.All);
            _createBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("Intervention.sCreate");
            _closeBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_QUITTER.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_QUITTER_I.png"), null, parent, BigControlBase.VisibleElementsEnum.All);
            _closeBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("Intervention.sExit");

            BigButton[] buttons = new BigButton[] { _deleteBigButton, _paramBigButton, _saveBigButton, _createBigButton, _closeBigButton };
            foreach (BigButton button in buttons)
            {
                ((Label)button.InfoControl).TextAlign = ContentAlignment.TopCenter;
                button.InputControlAnchor = AnchorStyles.Left;
                button.InputControlPercentSize = 30;
                button.Height = _buttonSize.Height;
            }
            // Set after the loop so that it overrides the 30 applied to every button.
            _deleteBigButton.InputControlPercentSize = 25;

            List<Control> controls = new List<Control>();
            List<double> percents = new List<double>();
            controls.Add(new LayoutSeparator(parent, 1, 1));
            percents.Add(100);
            controls.Add(_deleteBigButton);
            percents.Add(0);
            controls.Add(new LayoutSeparator(parent, 1, _spacingHeight));
            percents.Add(0);
            ControlsSizeHelper.LayoutVertically(controls, percents);

            // The same lists are cleared and reused for the horizontal pass, so the earlier
            // vertical entries do not leak into it.
            controls.Clear();
            percents.Clear();
            foreach (BigButton button in buttons)
            {
                if (button != _deleteBigButton)
                    button.Top = _deleteBigButton.Top;
                controls.Add(new LayoutSeparator(parent, _spacingWidth, 1));
                percents.Add(0);
                controls.Add(button);
                percents.Add(100);
            }
            controls.Add(new LayoutSeparator(parent, _spacingWidth, 1));
            percents.Add(0);
            ControlsSizeHelper.LayoutHorizontally(controls, percents);
        }

        /// <summary>
        /// Horizontally, tabPanel starts just right of the left tab stack and leaves one spacing
        /// gap on the right. Vertically, it takes the fixed height _leftPanelHeight and sits above
        /// the bottom bar, so its top lines up with the top of the tab stack.
        /// </summary>
        private void InitializeTabPanels()
        {
            List<Control> controls = new List<Control>();
            List<double> percents = new List<double>();
            controls.Add(new LayoutSeparator(this, _leftPanelWidth, 1));
            percents.Add(0);
            controls.Add(tabPanel);
            percents.Add(100);
            controls.Add(new LayoutSeparator(this, _spacingWidth, 1));
            percents.Add(0);
            ControlsSizeHelper.LayoutHorizontally(controls, percents);

            controls.Clear();
            percents.Clear();
            tabPanel.Height = _leftPanelHeight;
            controls.Add(new LayoutSeparator(this, 1, 1));
            percents.Add(100);
            controls.Add(tabPanel);
            percents.Add(0);
            controls.Add(new LayoutSeparator(this, 1, _bottomPanelHeight));
            percents.Add(0);
            ControlsSizeHelper.LayoutVertically(controls, percents);

            // The three content panels share identical bounds, inset by _tabBorderWidth on every
            // side. For example, a 600 x 300 tabPanel gives panels of 592 x 292 at (4, 4). Only
            // one of them is made visible at a time, by the tab handler.
            plotPanel.Bounds = supplyPanel.Bounds = notePanel.Bounds =
                new Rectangle(_tabBorderWidth, _tabBorderWidth, tabPanel.Width - 2 * _tabBorderWidth, tabPanel.Height - 2 * _tabBorderWidth);
        }

        /// <summary>
        /// The plot grid allows multi-checked selection, which _plotRemoveBigButton_Click reads
        /// through GetSelectedItems, and shows at most _maxPlots rows. The vertical pass centres
        /// the grid and the footer message between stretched gaps.
        /// </summary>
        private void InitializePlotPanel()
        {
            _plotDataGrid = new BigDataGrid(plotPanel, GetPlotDataGridColumns());
            _plotDataGrid.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _plotDataGrid.HeaderMaxLines = 2;
            _plotDataGrid.HaveVerticalScrollBar = BigDataGrid.Visibility.Yes;
            _plotDataGrid.SelectionMode = BigDataGrid.SelectionType.MultiChecked;
            _plotDataGrid.MaxVisibleRows = _maxPlots;

            _plotAddBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_PLUS_HOVER.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_PLUS_HOVER.png"), null, plotPanel, BigControlBase.VisibleElementsEnum.Input);
            _plotAddBigButton.CurveWidth = 10;
            _plotAddBigButton.Size = new Size(52, 52);
            _plotRemoveBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_MOINS_HOVER.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_MOINS_HOVER.png"), null, plotPanel, BigControlBase.VisibleElementsEnum.Input);
            _plotRemoveBigButton.CurveWidth = 10;
            _plotRemoveBigButton.Size = new Size(52, 52);

            _plotMsg.Height = 30;
            _plotMsg.Text = ApplicationResources.Instance.GetString("Intervention.sPlotAddMessage");

            List<Control> controls = new List<Control>();
            List<double> percents = new List<double>();
            controls.Add(new LayoutSeparator(plotPanel, 1, 1));
            percents.Add(100);
            controls.Add(_plotDataGrid);
            percents.Add(0);
            controls.Add(new LayoutSeparator(plotPanel, 1, 1));
            percents.Add(100);
            controls.Add(_plotMsg);
            percents.Add(0);
            controls.Add(new LayoutSeparator(plotPanel, 1, 1));
            percents.Add(100);
            ControlsSizeHelper.LayoutVertically(controls, percents);

            _plotAddBigButton.Top = _plotDataGrid.Top;
            // The remove button sits below the add button with a half spacing gap. With a spacing
            // of 10, its Top is the add button's Top + 52 + 5.
            _plotRemoveBigButton.Top = _plotAddBigButton.Top + _plotAddBigButton.Height + _spacingHeight / 2;

            controls.Clear();
            percents.Clear();
            // The horizontal pass places the add button to the left of the grid. The remove button
            // is not part of this pass, so it copies the add button's Left below.
            controls.Add(new LayoutSeparator(plotPanel, 1, 1));
            percents.Add(100);
            controls.Add(_plotAddBigButton);
            percents.Add(0);
            controls.Add(new LayoutSeparator(plotPanel, 1, 1));
            percents.Add(100);
            controls.Add(_plotDataGrid);
            percents.Add(0);
            controls.Add(new LayoutSeparator(plotPanel, 1, 1));
            percents.Add(100);
            ControlsSizeHelper.LayoutHorizontally(controls, percents);

            _plotRemoveBigButton.Left = _plotAddBigButton.Left;
            // The footer message takes the grid's Left and Width so that its text lines up with
            // the grid.
            _plotMsg.Left = _plotDataGrid.Left;
            _plotMsg.Width = _plotDataGrid.Width;
        }

        /// <summary>
        /// The supply grid allows multi-checked selection and shows at most _maxSupplies rows.
        /// Below it is a row for the burying mode and delay combos, which UpdateSupplyFooter shows
        /// only when the intervention has an organic fertilizer.
        /// </summary>
        private void InitializeSupplyPanel()
        {
            _supplyDataGrid = new BigDataGrid(supplyPanel, GetSupplyDataGridColumns());
            _supplyDataGrid.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _supplyDataGrid.HeaderMaxLines = 2;
            _supplyDataGrid.HaveVerticalScrollBar = BigDataGrid.Visibility.Yes;
            _supplyDataGrid.SelectionMode = BigDataGrid.SelectionType.MultiChecked;
            _supplyDataGrid.MaxVisibleRows = _maxSupplies;

            _supplyAddBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_PLUS_HOVER.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_PLUS_HOVER.png"), null, supplyPanel, BigControlBase.VisibleElementsEnum.Input);
            _supplyAddBigButton.CurveWidth = 10;
            _supplyAddBigButton.Size = new Size(52, 52);
            _supplyRemoveBigButton = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_MOINS_HOVER.png"), AlphaImage.GetAlphaImageFromApplicationResource("I_MOINS_HOVER.png"), null, supplyPanel, BigControlBase.VisibleElementsEnum.Input);
            _supplyRemoveBigButton.CurveWidth = 10;
            _supplyRemoveBigButton.Size = new Size(52, 52);

            _supplyMsg.Height = 30;

            _modeEnfouisLabel.Height = 60;
            _modeEnfouisLabel.Text = ApplicationResources.Instance.GetString("Intervention.sSupplyMode");
            _modeEnfouisCombo = new ComboBox();
            _modeEnfouisBigCombo = new BigComboBox(_modeEnfouisCombo, supplyPanel, AnchorStyles.Top);
            ((Label)_modeEnfouisBigCombo.InfoControl).TextAlign = ContentAlignment.TopCenter;
            _modeEnfouisBigCombo.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _modeEnfouisBigCombo.IsInputSquaredRatio = true;
            _modeEnfouisBigCombo.Width = 200;
            _modeEnfouisBigCombo.BLB.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _modeEnfouisBigCombo.BLB.MaxLinesInCaption = 2;

            _delaiEnfouisLabel.Height = 60;
            _delaiEnfouisLabel.Text = ApplicationResources.Instance.GetString("Intervention.sSupplyDelay");
            _delaiEnfouisCombo = new ComboBox();
            _delaiEnfouisBigCombo = new BigComboBox(_delaiEnfouisCombo, supplyPanel, AnchorStyles.Top);
            ((Label)_delaiEnfouisBigCombo.InfoControl).TextAlign = ContentAlignment.TopCenter;
            _delaiEnfouisBigCombo.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _delaiEnfouisBigCombo.IsInputSquaredRatio = true;
            _delaiEnfouisBigCombo.Width = 200;
            _delaiEnfouisBigCombo.BLB.CurveStyle = CurvedPanel.CurveStyleEnum.Normal;
            _delaiEnfouisBigCombo.BLB.MaxLinesInCaption = 2;

            List<Control> controls = new List<Control>();
            List<double> percents = new List<double>();
            // A fixed gap equal to _plotDataGrid.Top puts the supply grid at the same height as
            // the plot grid, so the two grids do not shift when tabs are switched. This requires
            // InitializePlotPanel to have run first.
            controls.Add(new LayoutSeparator(supplyPanel, 1, _plotDataGrid.Top));
            percents.Add(0);
            controls.Add(_supplyDataGrid);
            percents.Add(0);
            controls.Add(new LayoutSeparator(supplyPanel, 1, 1));
            percents.Add(100);
            controls.Add(_modeEnfouisBigCombo);
            percents.Add(0);
            controls.Add(new LayoutSeparator(supplyPanel, 1, 1));
            percents.Add(100);
            ControlsSizeHelper.LayoutVertically(controls, percents);

            _supplyAddBigButton.Top = _supplyDataGrid.Top;
            _supplyRemoveBigButton.Top = _supplyAddBigButton.Top + _supplyAddBigButton.Height + _spacingHeight / 2;
            // Only the mode combo takes part in the vertical pass, so the delay combo copies its
            // Top and the two combos share one row.
            _delaiEnfouisBigCombo.Top = _modeEnfouisBigCombo.Top;
            ControlsSizeHelper.MagnetAtoB(_modeEnfouisLabel, _modeEnfouisBigCombo, ControlsSizeHelper.MagneticAlign.LeftMiddle);
            ControlsSizeHelper.MagnetAtoB(_delaiEnfouisLabel, _delaiEnfouisBigCombo, ControlsSizeHelper.MagneticAlign.LeftMiddle);
            // Lines the supply footer up with the plot footer across the two tabs.
            _supplyMsg.Top = _plotMsg.Top;

            controls.Clear();
            percents.Clear();
            controls.Add(new LayoutSeparator(supplyPanel, 1, 1));
            percents.Add(100);
            controls.Add(_supplyAddBigButton);
            percents.Add(0);
            controls.Add(new LayoutSeparator(supplyPanel, 1, 1));
            percents.Add(100);
            controls.Add(_supplyDataGrid);
            percents.Add(0);
            controls.Add(new LayoutSeparator(supplyPanel, 1, 1));
            percents.Add(100);
            ControlsSizeHelper.LayoutHorizontally(controls, percents);

            _supplyRemoveBigButton.Left = _supplyAddBigButton.Left;
            _supplyMsg.Left = _supplyDataGrid.Left;
            _supplyMsg.Width = _supplyDataGrid.Width;

            // The last pass sets the combo row horizontally: mode label and combo, a stretched
            // gap, then delay label and combo, with stretched margins at both ends.
            controls.Clear();
            percents.Clear();
            controls.Add(new LayoutSeparator(supplyPanel, 1, 1));
            percents.Add(100);
            controls.Add(_modeEnfouisLabel);
            percents.Add(0);
            controls.Add(_modeEnfouisBigCombo);
            percents.Add(0);
            controls.Add(new LayoutSeparator(supplyPanel, 1, 1));
            percents.Add(100);
            controls.Add(_delaiEnfouisLabel);
            percents.Add(0);
            controls.Add(_delaiEnfouisBigCombo);
            percents.Add(0);
            controls.Add(new LayoutSeparator(supplyPanel, 1, 1));
            percents.Add(100);
            ControlsSizeHelper.LayoutHorizontally(controls, percents);
        }

        /// <summary>
        /// The notes box fills the note panel, minus one spacing gap on each side in both
        /// directions, and displays up to 10 lines.
        /// </summary>
        private void InitializeNotePanel()
        {
            _notesBigText = new BigTextBox(_notesText, null, notePanel, BigControlBase.VisibleElementsEnum.Input);
            _notesBigText.InputTextAlign = ContentAlignment.TopLeft;
            _notesBigText.TopRightCornerIsCurved = true;
            _notesBigText.BottomRightCornerIsCurved = true;
            _notesBigText.MaxLinesInValue = 10;

            List<Control> controls = new List<Control>();
            List<double> percents = new List<double>();
            controls.Add(new LayoutSeparator(notePanel, 1, _spacingHeight));
            percents.Add(0);
            controls.Add(_notesBigText);
            percents.Add(100);
            controls.Add(new LayoutSeparator(notePanel, 1, _spacingHeight));
            percents.Add(0);
            ControlsSizeHelper.LayoutVertically(controls, percents);

            controls.Clear();
            percents.Clear();
            controls.Add(new LayoutSeparator(notePanel, _spacingWidth, 1));
            percents.Add(0);
            controls.Add(_notesBigText);
            percents.Add(100);
            controls.Add(new LayoutSeparator(notePanel, _spacingWidth, 1));
            percents.Add(0);
            ControlsSizeHelper.LayoutHorizontally(controls, percents);
        }

        /// <summary>
        /// Each call assigns one theme class to the listed controls. The plus and minus buttons are
        /// themed through their InputPanel rather than the button itself.
        /// </summary>
        private void InitializeTheme()
        {
            // Themes de classe.
            AppThemeHelper.SetThemeItem<LateralBannerTheme>(new Control[] { this });

            AppThemeHelper.SetThemeItem<FormTheme>(new Control[] { topCenterPanel });

            AppThemeHelper.SetThemeItem<LabelTheme>(new Control[] { _operationLabel, _dateLabel, _dureeLabel, _heuresLabel });

            AppThemeHelper.SetThemeItem<ButtonOnWhitePanelTheme>(new Control[] { _dateBigButton });

            AppThemeHelper.SetThemeItem<TabPanelTheme>(new Control[] { tabPanel });

            AppThemeHelper.SetThemeItem<FormTheme>(new Control[] { plotPanel, supplyPanel, notePanel });

            AppThemeHelper.SetThemeItem<TabButtonTheme>(new Control[] { _plotBigButton, _supplyBigButton, _noteBigButton });

            AppThemeHelper.SetThemeItem<PlusMinusButtonOnWhitePanelTheme>(new Control[] { _plotAddBigButton.InputPanel, _plotRemoveBigButton.InputPanel });
            AppThemeHelper.SetThemeItem<LabelTheme>(new Control[] { _plotMsg });

            AppThemeHelper.SetThemeItem<PlusMinusButtonOnWhitePanelTheme>(new Control[] { _supplyAddBigButton.InputPanel, _supplyRemoveBigButton.InputPanel });
            AppThemeHelper.SetThemeItem<LabelTheme>(new Control[] { _supplyMsg, _modeEnfouisLabel, _delaiEnfouisLabel });
        }

        /// <summary>
        /// Runs after the database is open, from BuilderChannel_Signal and again after the
        /// parameters dialog, because it reads AppProperties from DataCenter.CurrentDb. It hides
        /// the operation or duration fields when the properties do not support them, then re-lays
        /// the whole centre panel. Running it again therefore reflects a changed setting.
        /// </summary>
        private void LayoutTopCenterPanel()
        {
            Control parent = _operationLabel.Parent;
            AppProperties appProperties = AppProperties.Get(DataCenter.CurrentDb);

            bool showOperation = appProperties.SupportInterventionOperation;
            _operationLabel.Visible = showOperation;
            _operationBigCombo.Visible = showOperation;

            bool showDuree = appProperties.SupportInterventionDuree;
            _dureeLabel.Visible = _heuresLabel.Visible = showDuree;
            _dureeHHBigText.Visible = _dureeMMBigText.Visible = showDuree;

            List<Control> controls = new List<Control>();
            List<double> percents = new List<double>();
            // Vertically, the operation combo, if shown, sits above the date box with stretched
            // gaps around both. Without the operation combo, the date box is centred alone.
            controls.Add(new LayoutSeparator(parent, 1, 1));
            percents.Add(100);
            if (showOperation)
            {
                controls.Add(_operationBigCombo);
                percents.Add(0);
                controls.Add(new LayoutSeparator(parent, 1, 1));
                percents.Add(100);
            }
            controls.Add(_dateBigText);
            percents.Add(0);
            controls.Add(new LayoutSeparator(parent, 1, 1));
            percents.Add(100);
            ControlsSizeHelper.LayoutVertically(controls, percents);

            if (showOperation)
                ControlsSizeHelper.MagnetAtoB(_operationLabel, _operationBigCombo, ControlsSizeHelper.MagneticAlign.LeftMiddle);
            ControlsSizeHelper.MagnetAtoB(_dateLabel, _dateBigText, ControlsSizeHelper.MagneticAlign.LeftMiddle);
            _dateBigButton.Top = _dateBigText.Top;

            if (showDuree)
            {
                // The duration fields reuse the date row's Top, so they share that line.
                _dureeLabel.Top = _heuresLabel.Top = _dateLabel.Top;
                _dureeHHBigText.Top = _dureeMMBigText.Top = _dateBigText.Top;
            }

            if (showOperation)
            {
                controls.Clear();
                percents.Clear();
                controls.Add(new LayoutSeparator(parent, 1, 1));
                percents.Add(100);
                controls.Add(_operationLabel);
                percents.Add(0);
                controls.Add(_operationBigCombo);
                percents.Add(0);
                controls.Add(new LayoutSeparator(parent, 1, 1));
                percents.Add(100);
                ControlsSizeHelper.LayoutHorizontally(controls, percents);
            }

            controls.Clear();
            percents.Clear();
            // When the operation row is shown without duration, the date row starts so that the
            // date box begins under the combo's left edge, and the date box plus the calendar
            // button match the combo's width. For example, with the combo at Left 200 and width
            // 300, a date label 56 wide and a 40 px button, the gap is 144 and the date box is 260
            // wide. In every other case the date row is simply centred.
            if (!showOperation || showDuree)
            {
                controls.Add(new LayoutSeparator(parent, 1, 1));
                percents.Add(100);
            }
            else
            {
                controls.Add(new LayoutSeparator(parent, _operationBigCombo.Left - _dateLabel.Width, 1));
                percents.Add(0);
                _dateBigText.Width = _operationBigCombo.Width - _dateBigButton.Width;
            }
            controls.Add(_dateLabel);
            percents.Add(0);
            controls.Add(_dateBigText);
            percents.Add(0);
            controls.Add(_dateBigButton);
            percents.Add(0);
            if (showDuree)
            {
                controls.Add(new LayoutSeparator(parent, _spacingWidth, 1));
                percents.Add(0);
                controls.Add(_dureeLabel);
                percents.Add(0);
                controls.Add(_dureeHHBigText);
                percents.Add(0);
                controls.Add(_heuresLabel);
                percents.Add(0);
                controls.Add(_dureeMMBigText);
                percents.Add(0);
            }
            controls.Add(new LayoutSeparator(parent, 1, 1));
            percents.Add(100);
            ControlsSizeHelper.LayoutHorizontally(controls, percents);
        }

        #endregion

        #region Actions

        /// <summary>
        /// Passing false detaches the handlers that copy control values into _data.Intervention.
        /// UpdateBindings and CloseData do this before setting controls in code, so those
        /// assignments do not write back or change button state. Removing a newly built delegate
        /// works because delegates compare equal by target and method. Calls must alternate: two
        /// true calls in a row would attach each handler twice, and it would then run twice per
        /// change.
        /// </summary>
        private void RaiseControlChanged(bool raise)
        {
            if (raise)
            {
                AppProperties appProperties = null;
                if (DataCenter.CurrentDb != null)
                    appProperties = AppProperties.Get(DataCenter.CurrentDb);

                _operationCombo.SelectedIndexChanged += new EventHandler(_operationCombo_SelectedIndexChanged);
                // Duration handlers are attached only when a database is open and it supports
                // intervention duration. The false branch removes them unconditionally, which does
                // nothing if they were not attached.
                if (appProperties != null && appProperties.SupportInterventionDuree)
                {
                    _dureeHHText.TextChanged += new EventHandler(_dureeText_TextChanged);
                    _dureeMMText.TextChanged += new EventHandler(_dureeText_TextChanged);
                }
                _modeEnfouisCombo.SelectedIndexChanged += new EventHandler(_modeEnfouisCombo_SelectedIndexChanged);
                _delaiEnfouisCombo.SelectedIndexChanged += new EventHandler(_delaiEnfouisCombo_SelectedIndexChanged);
                _notesText.TextChanged += new EventHandler(_notesText_TextChanged);
            }
            else
            {
                _operationCombo.SelectedIndexChanged -= new EventHandler(_operationCombo_SelectedIndexChanged);
                _dureeHHText.TextChanged -= new EventHandler(_dureeText_TextChanged);
                _dureeMMText.TextChanged -= new EventHandler(_dureeText_TextChanged);
                _modeEnfouisCombo.SelectedIndexChanged -= new EventHandler(_modeEnfouisCombo_SelectedIndexChanged);
                _delaiEnfouisCombo.SelectedIndexChanged -= new EventHandler(_delaiEnfouisCombo_SelectedIndexChanged);
                _notesText.TextChanged -= new EventHandler(_notesText_TextChanged);
            }
        }

        /// <summary>
        /// When saving raises a Warning, the tab holding the offending data is selected first:
        /// plots for a PlotWarning, supplies for a SupplyWarning. The warning is then rethrown with
        /// its stack intact. Callers such as the navigation handlers therefore stop before moving
        /// to another record.
        /// </summary>
        private void SaveChanges()
        {
            try
            {
                _data.SaveChanges();
            }
            catch (Warning warning)
            {
                if (warning is PlotWarning)
                    _tabGroup.SelectedControl = _plotBigButton;
                else if (warning is SupplyWarning)
                    _tabGroup.SelectedControl = _supplyBigButton;
                throw;
            }
        }

        /// <summary>
        /// Three cases. An edited record, whether new or existing, asks the user: Yes saves, No
        /// discards. A record that is only being created, with no edits, is discarded without
        /// asking. Otherwise the result stays Cancel and nothing happens. IsEditing is checked
        /// first, so a new record that has been edited does get the question.
        /// </summary>
        private void SaveChangesOrNot()
        {
            DialogResult result = DialogResult.Cancel;
            if (_data.IsEditing)
                result = ConfirmSaveIntervention();
            else if (_data.IsCreating)
                result = DialogResult.No;

            if (result == DialogResult.Yes)
                SaveChanges();
            else if (result == DialogResult.No)
                _data.CancelChanges();
        }

        /// <summary>
        /// Called when a supply row's NonConforme cell is clicked. Only the first cached alert is
        /// shown, and nothing happens if the row has no alerts. The message box height is 80 for a
        /// homologation alert and 60 for any other type.
        /// </summary>
        private void ShowAlerteMessage(InterventionAppro interventionAppro)
        {
            List<AlerteSaisie> alertes = _data.CacheIntervention.GetAlertesAppro(interventionAppro);
            if (alertes == null || alertes.Count == 0)
                return;

            AlerteSaisie alerte = alertes[0];
            double percentHeight = alerte.TypeAlerte == TypeAlerteSaisie.ApproHomologation ? 80 : 60;
            BigMessageBox.Show(alerte.Message, alerte.Titre, percentHeight);
        }

        #endregion

        #endregion
    }
}
