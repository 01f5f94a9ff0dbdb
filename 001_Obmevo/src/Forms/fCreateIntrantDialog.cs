/*
 * Shows a full-screen touch dialog that creates, edits, browses and deletes supply records: name,
 * code, family and unit, a seed section (crop or species, variety, grains per dose, grain weight)
 * and a fertiliser section (product type and a one-row grid of nutrient contents). The constructor
 * builds and sizes every control from screen percentages. BuilderChannel_Signal then receives the
 * arguments, builds the data wrapper over the binding source and starts on a new record. Control
 * events write user edits into _data. UpdateBindings writes the current record back into the
 * controls with those events detached. Buttons run SaveChangesOrNot first, and
 * BuilderChannel_Closing returns the result and releases _data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;

using Lanlavik;
using Lanlavik.Windows.Forms;
using Dravator.Framework.Drawing;
using Dravator.Framework.Windows.Forms;
using UIspw.Theme;

using Obmevo.Data;
using Obmevo.Utils;

using UIspw;

namespace Obmevo.Forms
{
  /// <summary>
  /// Fenêtre de création d'un apport.
  /// </summary>
  [BuilderRegister]
  public class fCreateIntrantDialog : Isa360Form
  {
    #region Fields

    /// <summary>
    /// Pixel inset between the form edge and _clientPanel; InitializeMyComponent subtracts it twice
    /// from each dimension, so a 800x600 form gives a 796x596 client panel.
    /// </summary>
    private const int _dialogBorderWidth = 2;
    private const int _separatorLineHeight = 3;
    /// <summary>
    /// Percentages passed to ControlsSizeHelper, not pixels; they become the pixel sizes cached in
    /// the fields below when InitializeMyComponent runs.
    /// </summary>
    private const double _spacingWidthPercent = 0.5;
    private const double _spacingHeightPercent = 1.8;
    private const double _buttonHeightPercent = 12.00;
    private const double _textHeightPercent = 10.00;
    private const double _panelHeightPercent = 0.4;
    /// <summary>
    /// Number of buttons in the bottom bar; the button width formula divides the screen width by
    /// it, so it must match the five buttons built in InitializeBottomPanel.
    /// </summary>
    private const int _bottomButtons = 5;

    /// <summary>
    /// Wraps the binding source and the current record; null until BuilderChannel_Signal calls
    /// BindData and null again after CloseData, so every event handler depends on a signal having
    /// arrived first.
    /// </summary>
    private fCreateIntrantDialogData _data;
    private fCreateIntrantDialogArgs _args;
    /// <summary>
    /// Created on each signal and returned through the builder channel when the dialog closes with
    /// OK, or flagged by CloseCritically.
    /// </summary>
    private fCreateIntrantDialogResult _result;
    /// <summary>
    /// When true, the next UpdateBindings preselects the family passed in the arguments and
    /// initialises the record from it, then clears the flag; set on the first signal, after a new
    /// record and after deleting the last one.
    /// </summary>
    private bool _initialize;
    /// <summary>
    /// True while the latest action created a record that has not been saved; when true, closing
    /// does not copy the current record into the result.
    /// </summary>
    private bool _newAppro;

    /// <summary>
    /// Row height and column width shared by the center, seed and fertiliser panels; set once in
    /// InitializeCenterPanel, so the later panel builders must run after it.
    /// </summary>
    private int _heightControl;
    private int _widthControl;

    /// <summary>
    /// Pixel spacings and sizes derived from the percentage constants in InitializeMyComponent,
    /// before any panel is laid out.
    /// </summary>
    private int _spacingWidth;
    private Size _buttonSize;
    private int _spacingHeight;
    private int _textHeight;
    private int _bottomPanelHeight;

    /// <summary>
    /// Builds the six nutrient columns of the content grid, one per element, in display order N, P,
    /// K, Mg, Ca, S. Each column is keyed by its MemberName, shows 0 for a null value, refuses
    /// negatives, and displays two decimals while editing with up to fifteen, since "0." plus
    /// fifteen '#' gives "0.###############". The keyboard caption reuses one resource string
    /// formatted with the element symbol.
    /// </summary>
    private BigDataGridColumn[] GetContentGridColumns()
    {
      // Nit
      BigDataGridTextBoxColumn nColumn = new BigDataGridTextBoxColumn()
      {
        HeaderText = "N",
        KeyboardCaption = ApplicationResources.Instance.GetString("CreateIntrantDialog.sTeneur", "N"),
        TextAlign = ContentAlignment.TopCenter,
        MemberName = "TeneurN",
        NullValue = 0,
        DisplayFormat = "0.00",
        EditionFormat = "0." + new string('#', 15),
        Width = 100,
        AllowNegative = false,
      };

      // Phosphore
      BigDataGridTextBoxColumn pColumn = new BigDataGridTextBoxColumn()
      {
        HeaderText = "P",
        KeyboardCaption = ApplicationResources.Instance.GetString("CreateIntrantDialog.sTeneur", "P"),
        TextAlign = ContentAlignment.TopCenter,
        MemberName = "TeneurP",
        NullValue = 0,
        DisplayFormat = "0.00",
        EditionFormat = "0." + new string('#', 15),
        Width = 100,
        AllowNegative = false,
      };

      // Potassium
      BigDataGridTextBoxColumn kColumn = new BigDataGridTextBoxColumn()
      {
        HeaderText = "K",
        KeyboardCaption = ApplicationResources.Instance.GetString("CreateIntrantDialog.sTeneur", "K"),
        TextAlign = ContentAlignment.TopCenter,
        MemberName = "TeneurK",
        NullValue = 0,
        DisplayFormat = "0.00",
        EditionFormat = "0." + new string('#', 15),
        Width = 100,
        AllowNegative = false,
      };

      // Magnesium
      BigDataGridTextBoxColumn mgColumn = new BigDataGridTextBoxColumn()
      {
        HeaderText = "Mg",
        KeyboardCaption = ApplicationResources.Instance.GetString("CreateIntrantDialog.sTeneur", "Mg"),
        TextAlign = ContentAlignment.TopCenter,
        MemberName = "TeneurMg",
        NullValue = 0,
        DisplayFormat = "0.00",
        EditionFormat = "0." + new string('#', 15),
        Width = 100,
        AllowNegative = false,
      };

      // Calcium
      BigDataGridTextBoxColumn caColumn = new BigDataGridTextBoxColumn()
      {
        HeaderText = "Ca",
        KeyboardCaption = ApplicationResources.Instance.GetString("CreateIntrantDialog.sTeneur", "Ca"),
        TextAlign = ContentAlignment.TopCenter,
        MemberName = "TeneurCa",
        NullValue = 0,
        DisplayFormat = "0.00",
        EditionFormat = "0." + new string('#', 15),
        Width = 100,
        AllowNegative = false,
      };

      // Soufre
      BigDataGridTextBoxColumn sColumn = new BigDataGridTextBoxColumn()
      {
        HeaderText = "S",
        KeyboardCaption = ApplicationResources.Instance.GetString("CreateIntrantDialog.sTeneur", "S"),
        TextAlign = ContentAlignment.TopCenter,
        MemberName = "TeneurS",
        NullValue = 0,
        DisplayFormat = "0.00",
        EditionFormat = "0." + new string('#', 15),
        Width = 100,
        AllowNegative = false,
      };

      // The array order is the column order of the grid built in InitializeFertilisantPanel.
      return new BigDataGridColumn[]
      {
          nColumn,
          pColumn,
          kColumn,
          mgColumn,
          caColumn,
          sColumn
      };
    }

    /// <summary>
    /// Container for designer components; only the binding source is registered in it, and Dispose
    /// releases it.
    /// </summary>
    private System.ComponentModel.IContainer _components = null;
    #endregion

    #region Controls
    /// <summary>
    /// Designer-created panels and text boxes; their designer positions and sizes are only starting
    /// values, since the Initialize methods resize and reposition them from the screen size.
    /// </summary>
    private Panel _centerPanel;
    private Panel _fertilisantPanel;
    private Lanlavik.Windows.Forms.GroupBox _groupBox;
    private Panel _semencePanel;
    private System.Windows.Forms.TextBox _grainsText;
    private System.Windows.Forms.TextBox _varieteText;
    private System.Windows.Forms.TextBox _cultureText;
    private Panel _bottomPanel;
    private Panel _clientPanel;
    private System.Windows.Forms.TextBox _codeText;
    private System.Windows.Forms.TextBox _nomText;
    private System.Windows.Forms.TextBox _uniteText;
    private System.Windows.Forms.TextBox _familleText;
    private System.Windows.Forms.TextBox _produitText;
    /// <summary>
    /// Handed to fCreateIntrantDialogData in BindData; the previous button compares its Count
    /// before and after saving.
    /// </summary>
    private BindingSource _approsBindingSource;
    private System.Windows.Forms.TextBox _poidsGrainsText;

    /// <summary>
    /// Touch-sized wrappers built in code; each Big control wraps one of the plain text boxes or
    /// combo boxes and adds its caption label.
    /// </summary>
    private BigTitleBar _titleBar;
    private BigButton _deleteBigButton;
    private BigButton _previousBigButton;
    private BigButton _newBigButton;
    private BigButton _nextBigButton;
    private BigButton _closeBigButton;
    private BigTextBox _nomBigText;
    private BigTextBox _codeBigText;
    private BigTextBox _familleBigText;
    private System.Windows.Forms.ComboBox _familleCombo;
    private BigComboBox _familleBigCombo;
    private BigTextBox _uniteBigText;
    private System.Windows.Forms.ComboBox _uniteCombo;
    private BigComboBox _uniteBigCombo;
    private BigTextBox _cultureBigText;
    private System.Windows.Forms.ComboBox _cultureCombo;
    private BigComboBox _cultureBigCombo;
    private BigTextBox _varieteBigText;
    private System.Windows.Forms.ComboBox _varieteCombo;
    private BigComboBox _varieteBigCombo;
    private BigTextBox _grainsBigText;
    private BigTextBox _poidsGrainsBigText;
    private BigTextBox _produitBigText;
    private System.Windows.Forms.ComboBox _produitCombo;
    private BigComboBox _produitBigCombo;
    private BigDataGrid _contentBigGrid;
    /// <summary>
    /// Shared on-screen keyboard for name, code, grain fields and the content grid; created in
    /// InitializeKeyboard.
    /// </summary>
    private BigLargeKeyboardManager _defaultKbdManager;

    protected override void Dispose(bool disposing)
    {
      // Only the component container is disposed here; the base class handles the rest of the
      // form.
      if (disposing && (_components != null))
      {
        _components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: builds the panel tree (client panel holding center and bottom panels,
    /// center holding the seed and fertiliser panels, both hidden at first) and the plain text
    /// boxes that the Big wrappers later take over.
    /// </summary>
    private void InitializeComponent()
    {
      this._components = new System.ComponentModel.Container();
      this._centerPanel = new System.Windows.Forms.Panel();
      this._familleText = new System.Windows.Forms.TextBox();
      this._uniteText = new System.Windows.Forms.TextBox();
      this._codeText = new System.Windows.Forms.TextBox();
      this._nomText = new System.Windows.Forms.TextBox();
      this._fertilisantPanel = new System.Windows.Forms.Panel();
      this._produitText = new System.Windows.Forms.TextBox();
      this._groupBox = new Lanlavik.Windows.Forms.GroupBox();
      this._semencePanel = new System.Windows.Forms.Panel();
      this._poidsGrainsText = new System.Windows.Forms.TextBox();
      this._grainsText = new System.Windows.Forms.TextBox();
      this._varieteText = new System.Windows.Forms.TextBox();
      this._cultureText = new System.Windows.Forms.TextBox();
      this._bottomPanel = new System.Windows.Forms.Panel();
      this._clientPanel = new System.Windows.Forms.Panel();
      this._approsBindingSource = new System.Windows.Forms.BindingSource(this._components);
      this._centerPanel.SuspendLayout();
      this._fertilisantPanel.SuspendLayout();
      this._semencePanel.SuspendLayout();
      this._clientPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._approsBindingSource)).BeginInit();
      this.SuspendLayout();
      // 
      // _centerPanel
      // 
      this._centerPanel.Controls.Add(this._familleText);
      this._centerPanel.Controls.Add(this._uniteText);
      this._centerPanel.Controls.Add(this._codeText);
      this._centerPanel.Controls.Add(this._nomText);
      this._centerPanel.Controls.Add(this._fertilisantPanel);
      this._centerPanel.Controls.Add(this._semencePanel);
      this._centerPanel.Location = new System.Drawing.Point(3, 47);
      this._centerPanel.Name = "_centerPanel";
      this._centerPanel.Size = new System.Drawing.Size(626, 329);
      // 
      // _familleText
      // 
      this._familleText.Location = new System.Drawing.Point(424, 24);
      this._familleText.Name = "_familleText";
      this._familleText.Size = new System.Drawing.Size(100, 23);
      this._familleText.TabIndex = 12;
      // 
      // _uniteText
      // 
      this._uniteText.Location = new System.Drawing.Point(424, 97);
      this._uniteText.Name = "_uniteText";
      this._uniteText.Size = new System.Drawing.Size(100, 23);
      this._uniteText.TabIndex = 9;
      // 
      // _codeText
      // 
      this._codeText.Location = new System.Drawing.Point(150, 80);
      this._codeText.Name = "_codeText";
      this._codeText.Size = new System.Drawing.Size(100, 23);
      this._codeText.TabIndex = 3;
      // 
      // _nomText
      // 
      this._nomText.Location = new System.Drawing.Point(150, 24);
      this._nomText.Name = "_nomText";
      this._nomText.Size = new System.Drawing.Size(100, 23);
      this._nomText.TabIndex = 2;
      // 
      // _fertilisantPanel
      // 
      this._fertilisantPanel.Controls.Add(this._produitText);
      this._fertilisantPanel.Controls.Add(this._groupBox);
      this._fertilisantPanel.Location = new System.Drawing.Point(30, 224);
      this._fertilisantPanel.Name = "_fertilisantPanel";
      this._fertilisantPanel.Size = new System.Drawing.Size(585, 82);
      this._fertilisantPanel.Visible = false;
      // 
      // _produitText
      // 
      this._produitText.Location = new System.Drawing.Point(62, 17);
      this._produitText.Name = "_produitText";
      this._produitText.Size = new System.Drawing.Size(100, 23);
      this._produitText.TabIndex = 1;
      // 
      // _groupBox
      // 
      this._groupBox.BorderSingleColor = System.Drawing.SystemColors.ControlText;
      this._groupBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this._groupBox.Location = new System.Drawing.Point(50, 36);
      this._groupBox.Name = "_groupBox";
      this._groupBox.Size = new System.Drawing.Size(372, 45);
      this._groupBox.TabIndex = 0;
      this._groupBox.Text = "teneurs";
      // 
      // _semencePanel
      // 
      this._semencePanel.Controls.Add(this._poidsGrainsText);
      this._semencePanel.Controls.Add(this._grainsText);
      this._semencePanel.Controls.Add(this._varieteText);
      this._semencePanel.Controls.Add(this._cultureText);
      this._semencePanel.Location = new System.Drawing.Point(27, 131);
      this._semencePanel.Name = "_semencePanel";
      this._semencePanel.Size = new System.Drawing.Size(589, 81);
      this._semencePanel.Visible = false;
      // 
      // _poidsGrainsText
      // 
      this._poidsGrainsText.Location = new System.Drawing.Point(169, 55);
      this._poidsGrainsText.Name = "_poidsGrainsText";
      this._poidsGrainsText.Size = new System.Drawing.Size(100, 23);
      this._poidsGrainsText.TabIndex = 7;
      // 
      // _grainsText
      // 
      this._grainsText.Location = new System.Drawing.Point(53, 55);
      this._grainsText.Name = "_grainsText";
      this._grainsText.Size = new System.Drawing.Size(100, 23);
      this._grainsText.TabIndex = 6;
      // 
      // _varieteText
      // 
      this._varieteText.Location = new System.Drawing.Point(309, 19);
      this._varieteText.Name = "_varieteText";
      this._varieteText.Size = new System.Drawing.Size(100, 23);
      this._varieteText.TabIndex = 5;
      this._varieteText.Text = "variete";
      // 
      // _cultureText
      // 
      this._cultureText.Location = new System.Drawing.Point(53, 19);
      this._cultureText.Name = "_cultureText";
      this._cultureText.Size = new System.Drawing.Size(100, 23);
      this._cultureText.TabIndex = 2;
      this._cultureText.Text = "culture";
      // 
      // _bottomPanel
      // 
      this._bottomPanel.Location = new System.Drawing.Point(3, 382);
      this._bottomPanel.Name = "_bottomPanel";
      this._bottomPanel.Size = new System.Drawing.Size(626, 64);
      // 
      // _clientPanel
      // 
      this._clientPanel.Controls.Add(this._bottomPanel);
      this._clientPanel.Controls.Add(this._centerPanel);
      this._clientPanel.Location = new System.Drawing.Point(3, 3);
      this._clientPanel.Name = "_clientPanel";
      this._clientPanel.Size = new System.Drawing.Size(632, 449);
      // 
      // fCreateIntrantDialog
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(638, 455);
      this.ControlBox = false;
      this.Controls.Add(this._clientPanel);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "fCreateIntrantDialog";
      this.Text = "fCreateIntrantDialog";
      this._centerPanel.ResumeLayout(false);
      this._fertilisantPanel.ResumeLayout(false);
      this._semencePanel.ResumeLayout(false);
      this._clientPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this._approsBindingSource)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    #region Initialization

    /// <summary>
    /// Builds the runtime layout on top of the designer controls. The order matters: sizes are
    /// cached first, the client panel must be sized before the center panel can take its width, the
    /// center panel sets the shared row sizes that the seed and fertiliser panels use, and the
    /// keyboard reads captions that the panels have just set.
    /// </summary>
    private void InitializeMyComponent()
    {
      _spacingWidth = ControlsSizeHelper.GetScreenWidthPercent(_spacingWidthPercent);
      _spacingHeight = ControlsSizeHelper.GetScreenWidthPercent(_spacingHeightPercent);
      // Five buttons share the screen width minus six gaps; with a 800-pixel screen and 4-pixel
      // spacing, (800 - 6*4) / 5 = 155 pixels per button, using integer division.
      _buttonSize = new Size((ControlsSizeHelper.ScreenSize.Width - (_bottomButtons + 1) * _spacingWidth) / _bottomButtons, ControlsSizeHelper.GetScreenHeightPercent(_buttonHeightPercent));
      _textHeight = ControlsSizeHelper.GetScreenHeightPercent(_textHeightPercent);
      // Button height plus a gap above and below; for example 72 + 2*14 = 100 pixels.
      _bottomPanelHeight = _buttonSize.Height + 2 * _spacingHeight;

      this._clientPanel.Location = new Point(_dialogBorderWidth, _dialogBorderWidth);
      // Depends on this.Width and this.Height, which the constructor has already set to full
      // screen through MakeFullScreen.
      this._clientPanel.Size = new Size(this.Width - 2 * _dialogBorderWidth, this.Height - 2 * _dialogBorderWidth);

      InitializeClientPanel(_clientPanel);
      InitializeBottomPanel(_bottomPanel);
      InitializeCenterPanel(_centerPanel);
      InitializeSemencePanel(_semencePanel);
      InitializeFertilisantPanel(_fertilisantPanel);

      // Theme and keyboard come last because they address controls that only exist after the panel
      // builders have run.
      InitializeTheme();
      InitializeKeyboard();
    }

    private void InitializeKeyboard()
    {
      // Numeric rules for the seed fields: grains per dose must be a non-negative whole number
      // (zero decimals), grain weight must be non-negative but may have decimals.
      Validator numPad4Validator = new Validator();
      numPad4Validator.SetActive(_grainsText, true);
      numPad4Validator.SetAllowNegative(_grainsText, false);
      numPad4Validator.SetDecimalMaxLength(_grainsText, 0);
      numPad4Validator.SetNumericMinValue(_grainsText, 0);

      numPad4Validator.SetActive(_poidsGrainsText, true);
      numPad4Validator.SetAllowNegative(_poidsGrainsText, false);
      numPad4Validator.SetNumericMinValue(_poidsGrainsText, 0);

      _defaultKbdManager = new BigLargeKeyboardManager();
      // The validator is attached to the shared manager, so the numeric rules apply when the
      // on-screen keyboard edits those fields.
      _defaultKbdManager.Validator = numPad4Validator;

      // _nomText.
      this._nomText.MaxLength = 30;
      this._defaultKbdManager.SetActive(_nomText, true);
      // Keyboard captions copy the label texts set in InitializeCenterPanel and
      // InitializeSemencePanel, so this must run after them.
      this._defaultKbdManager.SetCaption(this._nomText, _nomBigText.InfoControl.Text);

      // _codeText.
      this._codeText.MaxLength = 20;
      this._defaultKbdManager.SetActive(_codeText, true);
      this._defaultKbdManager.SetCaption(this._codeText, _codeBigText.InfoControl.Text);

      this._defaultKbdManager.SetActive(this._grainsText, true);
      this._defaultKbdManager.SetCaption(this._grainsText, this._grainsBigText.InfoControl.Text);

      this._defaultKbdManager.SetActive(this._poidsGrainsText, true);
      this._defaultKbdManager.SetCaption(this._poidsGrainsText, this._poidsGrainsBigText.InfoControl.Text);

      // The grid shares this keyboard manager for editing nutrient values.
      _contentBigGrid.KeyboardManager = _defaultKbdManager;
    }

    /// <summary>
    /// Création des composants de la page client, le titre et les 4 parties. 
    /// </summary>
    private void InitializeClientPanel(Control parent)
    {
      // Titre.
      _titleBar = new BigTitleBar();
      // Title bar: full parent width and 7.5 percent of the screen height.
      _titleBar.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sTitle");
      parent.Controls.Add(_titleBar);

      Dravator.Framework.Windows.Forms.ControlsSizeHelper.SetPercentOfParentSize(_titleBar, 100.0, 0.0);
      Dravator.Framework.Windows.Forms.ControlsSizeHelper.SetPercentOfScreenSize(_titleBar, 0.0, 7.5);

      // The bottom panel gets its fixed height here before the vertical layout stacks it under the
      // center panel.
      this._bottomPanel.Height = _bottomPanelHeight;

      // All four panels are aligned to the title bar, so panel widths follow the title bar width
      // computed just above.
      this._fertilisantPanel.Width = this._semencePanel.Width = this._centerPanel.Width = this._bottomPanel.Width = _titleBar.Width;
      this._fertilisantPanel.Left = this._semencePanel.Left = this._centerPanel.Left = this._bottomPanel.Left = _titleBar.Left;

      // Layout vertical.
      List<Control> verticalControls = new List<Control>();
      // Weights paired by index with verticalControls: 0.0 for the title bar and bottom panel,
      // 100.0 for the center panel, which is the one given the stretch weight.
      List<double> verticalPercentsSize = new List<double>();

      verticalControls.Add(_titleBar);// haut
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(_centerPanel);// centre
      verticalPercentsSize.Add(100.0);

      verticalControls.Add(_bottomPanel);// bas
      verticalPercentsSize.Add(0.0);

      ControlsSizeHelper.LayoutVertically(verticalControls, verticalPercentsSize);
    }

    /// <summary>
    /// De haut en bas, "_familleCombo" la liste déroulante des catégories d'apports (engrais, semence ...),
    /// "_nom" le champ de modification du nom de l'intrant apport (qui peut etre remplit automatiquement),
    /// "_code" le champ de modification du code de l'intrant apport (peut etre rempli),
    /// la grille.
    /// </summary>
    private void InitializeCenterPanel(Control parent)
    {
      // for ComboBoxes
      _familleCombo = new ComboBox();
      // The family combo is created first because its default height becomes _heightControl for
      // every row of this and the later panels.
      _familleBigCombo = new BigComboBox(_familleCombo, parent, AnchorStyles.Bottom);
      ((Label)_familleBigCombo.InfoControl).TextAlign = ContentAlignment.TopCenter;
      _familleBigCombo.IsInputSquaredRatio = true;
      _familleBigCombo.InputControlAnchor = AnchorStyles.Right;
      _familleBigCombo.BLB.CurveStyle = Dravator.Framework.Windows.Forms.CurvedPanel.CurveStyleEnum.None;
      _familleBigCombo.BLB.MaxLinesInCaption = 2;
      _familleBigCombo.BLB.ScrollBar.ShowNextPreviousPage = true;
      _familleBigCombo.BLB.ScrollBar.ShowNextPreviousRecord = false;
      _heightControl = _familleBigCombo.Height;
      // Two columns of fields with three row heights of margin; for a 800-pixel panel and 40-pixel
      // rows, (800 - 120) / 2 = 340 pixels per column.
      _widthControl = (_centerPanel.Width - 3 * _heightControl) / 2;
      // A column is split into a one-third label and a two-thirds combo: with 340 pixels, 226 for
      // the combo and 113 for the label, by integer division.
      _familleBigCombo.Size = new Size(2 * _widthControl / 3, _heightControl);
      // Family label shown alone (info part only), placed beside the combo to its left.
      _familleBigText = new BigTextBox(_familleText, null, parent, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InfoControl);
      _familleText.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sFamily");
      _familleBigText.IsInputSquaredRatio = false;
      _familleBigText.Size = new Size(_widthControl / 3, _heightControl);
      _nomBigText = new BigTextBox(_nomText, null, parent);
      _nomBigText.InfoControl.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sName");
      ((Label)_nomBigText.InfoControl).TextAlign = ContentAlignment.TopCenter;
      _nomBigText.IsInputSquaredRatio = false;
      // Name and code boxes keep their caption on the left third and the input on the right two
      // thirds.
      _nomBigText.InputControlPercentSize = 66.66;
      _nomBigText.InputControlAnchor = AnchorStyles.Right;
      _nomBigText.Size = new Size(_widthControl, _heightControl);
      _codeBigText = new BigTextBox(_codeText, null, parent);
      _codeBigText.InfoControl.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sCode");
      ((Label)_codeBigText.InfoControl).TextAlign = ContentAlignment.TopCenter;
      _codeBigText.IsInputSquaredRatio = false;
      _codeBigText.InputControlPercentSize = 66.66;
      _codeBigText.InputControlAnchor = AnchorStyles.Right;
      _codeBigText.Size = new Size(_widthControl, _heightControl);
      _uniteCombo = new ComboBox();
      _uniteBigCombo = new BigComboBox(_uniteCombo, parent, AnchorStyles.Bottom);
      ((Label)_uniteBigCombo.InfoControl).TextAlign = ContentAlignment.TopCenter;
      _uniteBigCombo.IsInputSquaredRatio = true;
      _uniteBigCombo.InputControlAnchor = AnchorStyles.Right;
      _uniteBigCombo.BLB.CurveStyle = Dravator.Framework.Windows.Forms.CurvedPanel.CurveStyleEnum.None;
      _uniteBigCombo.BLB.MaxLinesInCaption = 2;
      _uniteBigCombo.BLB.ScrollBar.ShowNextPreviousPage = true;
      _uniteBigCombo.BLB.ScrollBar.ShowNextPreviousRecord = false;
      _uniteBigCombo.Size = new Size(2 * _widthControl / 3, _heightControl);
      _uniteBigText = new BigTextBox(_uniteText, null, parent, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InfoControl);
      _uniteText.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sUnit");
      _uniteBigText.IsInputSquaredRatio = false;
      _uniteBigText.Size = new Size(_widthControl / 3, _heightControl);

      // First pass, vertical: half-row gaps, name row, code row, then the seed panel with the
      // stretch weight filling the rest.
      List<Control> verticalControls = new List<Control>();
      List<double> verticalPercentsSize = new List<double>();

      verticalControls.Add(new Dravator.Framework.Windows.Forms.LayoutSeparator(parent, 1, _heightControl / 2));
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(_nomBigText);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(new Dravator.Framework.Windows.Forms.LayoutSeparator(parent, 1, _heightControl / 2));
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(_codeBigText);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(new LayoutSeparator(parent, 1, _heightControl / 2));
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(_semencePanel);
      verticalPercentsSize.Add(100.0);

      // Family sits on the name row and unit on the code row, so they take those tops after the
      // vertical pass.
      ControlsSizeHelper.LayoutVertically(verticalControls, verticalPercentsSize);

      _familleBigText.Top = _familleBigCombo.Top = _nomBigText.Top;
      _uniteBigText.Top = _uniteBigCombo.Top = _codeBigText.Top;

      // The fertiliser panel occupies exactly the seed panel's place; UpdatePanel shows at most
      // one of them at a time for a given family.
      _fertilisantPanel.Top = _semencePanel.Top;
      _fertilisantPanel.Size = _semencePanel.Size;

      // Second pass, horizontal, reusing the lists: equal-weight gaps around the name box and the
      // family label and combo pair, which centres both columns on the panel.
      verticalControls.Clear();
      verticalPercentsSize.Clear();

      verticalControls.Add(new LayoutSeparator(parent, 1, 1));
      verticalPercentsSize.Add(100);

      verticalControls.Add(_nomBigText);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(new LayoutSeparator(parent, 1, 1));
      verticalPercentsSize.Add(100.0);

      verticalControls.Add(_familleBigText);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(_familleBigCombo);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(new LayoutSeparator(parent, 1, 1));
      verticalPercentsSize.Add(100.0);

      ControlsSizeHelper.LayoutHorizontally(verticalControls, verticalPercentsSize);

      // Code and unit copy the lefts of name and family so the second row aligns under the first.
      _codeBigText.Left = _nomBigText.Left;
      _uniteBigText.Left = _familleBigText.Left;
      _uniteBigCombo.Left = _familleBigCombo.Left;
      // Labels are nudged right by the combo border width so their text lines up with the combo
      // contents.
      _familleBigText.Left = _familleBigText.Left + _familleBigCombo.BorderWidth;
      _uniteBigText.Left = _uniteBigText.Left + _uniteBigCombo.BorderWidth;
    }

    /// <summary>
    /// De haut en bas, "_cultureCombo" la liste déroulante des espèces-cultures (seulement pour les semence),
    /// "_varieteCombo" la liste déroulante des variétés-espèces (seulement pour les semences)
    /// selon l'espèce sélectionnée, "_grainsText" le champ de modifification des grains semés,
    /// les boutons.
    /// </summary>
    private void InitializeSemencePanel(Control parent)
    {
      // for ComboBoxes
      _cultureCombo = new ComboBox();
      // Seed panel rows: crop or species with variety on the first row, grains per dose and grain
      // weight on the second, sized with the shared row metrics.
      _cultureBigCombo = new BigComboBox(_cultureCombo, parent, AnchorStyles.Bottom);
      ((Label)_cultureBigCombo.InfoControl).TextAlign = ContentAlignment.TopCenter;
      _cultureBigCombo.IsInputSquaredRatio = true;
      _cultureBigCombo.InputControlAnchor = AnchorStyles.Right;
      _cultureBigCombo.BLB.CurveStyle = Dravator.Framework.Windows.Forms.CurvedPanel.CurveStyleEnum.None;
      _cultureBigCombo.BLB.MaxLinesInCaption = 2;
      _cultureBigCombo.BLB.ScrollBar.ShowNextPreviousPage = true;
      _cultureBigCombo.BLB.ScrollBar.ShowNextPreviousRecord = false;
      _cultureBigCombo.Size = new Size(2 * _widthControl / 3, _heightControl);
      _cultureBigText = new BigTextBox(_cultureText, null, parent, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InfoControl);
      _cultureText.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sCulture");
      _cultureBigText.IsInputSquaredRatio = false;
      _cultureBigText.Size = new Size(_widthControl / 3, _heightControl);

      // Variety label shown alone (info part only), before its combo.
      _varieteBigText = new BigTextBox(_varieteText, null, parent, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InfoControl);
      _varieteText.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sVariety");
      _varieteBigText.IsInputSquaredRatio = false;
      _varieteBigText.Size = new Size(_widthControl / 3, _heightControl);
      _varieteCombo = new ComboBox();
      _varieteBigCombo = new BigComboBox(_varieteCombo, parent, AnchorStyles.Bottom);
      ((Label)_varieteBigCombo.InfoControl).TextAlign = ContentAlignment.TopCenter;
      _varieteBigCombo.CurveStyle = Dravator.Framework.Windows.Forms.CurvedPanel.CurveStyleEnum.None;
      _varieteBigCombo.IsInputSquaredRatio = true;
      _varieteBigCombo.BLB.CurveStyle = Dravator.Framework.Windows.Forms.CurvedPanel.CurveStyleEnum.None;
      _varieteBigCombo.BLB.MaxLinesInCaption = 2;
      _varieteBigCombo.BLB.ScrollBar.ShowNextPreviousPage = true;
      _varieteBigCombo.BLB.ScrollBar.ShowNextPreviousRecord = false;
      _varieteBigCombo.Size = new Size(2 * _widthControl / 3, _heightControl);

      // Grain fields keep their input on the right third of a full column.
      _grainsBigText = new BigTextBox(_grainsText, null, parent);
      _grainsBigText.InfoControl.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sGrainsByDose");
      ((Label)_grainsBigText.InfoControl).TextAlign = ContentAlignment.TopCenter;
      _grainsBigText.IsInputSquaredRatio = false;
      _grainsBigText.InputControlPercentSize = 33.33;
      _grainsBigText.InputControlAnchor = AnchorStyles.Right;
      _grainsBigText.Size = new Size(_widthControl, _heightControl);

      _poidsGrainsBigText = new BigTextBox(_poidsGrainsText, null, parent);
      _poidsGrainsBigText.InfoControl.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sPGM");
      ((Label)_poidsGrainsBigText.InfoControl).TextAlign = ContentAlignment.TopCenter;
      _poidsGrainsBigText.IsInputSquaredRatio = false;
      _poidsGrainsBigText.InputControlPercentSize = 33.33;
      _poidsGrainsBigText.InputControlAnchor = AnchorStyles.Right;
      _poidsGrainsBigText.Size = new Size(_widthControl, _heightControl);

      // Vertical pass stacks the crop row, a half-row gap, then the grain row, with the remaining
      // space left below.
      List<Control> verticalControls = new List<Control>();
      List<double> verticalPercentsSize = new List<double>();

      verticalControls.Add(_cultureBigCombo);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(new LayoutSeparator(parent, 1, _heightControl / 2));
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(_grainsBigText);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(new LayoutSeparator(parent, 1, 1));
      verticalPercentsSize.Add(100);

      ControlsSizeHelper.LayoutVertically(verticalControls, verticalPercentsSize);

      // Variety shares the crop row and grain weight shares the grain row; only crop and grain
      // rows take part in the vertical pass.
      _varieteBigCombo.Top = _cultureBigCombo.Top;

      // Horizontal pass: equal-weight gaps between the crop pair and the variety pair spread the
      // two pairs across the panel.
      verticalControls.Clear();
      verticalPercentsSize.Clear();

      verticalControls.Add(new LayoutSeparator(parent, 1, 1));
      verticalPercentsSize.Add(100);

      verticalControls.Add(_cultureBigText);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(_cultureBigCombo);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(new LayoutSeparator(parent, 1, 1));
      verticalPercentsSize.Add(100);

      verticalControls.Add(_varieteBigText);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(_varieteBigCombo);
      verticalPercentsSize.Add(0.0);

      verticalControls.Add(new LayoutSeparator(parent, 1, 1));
      verticalPercentsSize.Add(100);

      ControlsSizeHelper.LayoutHorizontally(verticalControls, verticalPercentsSize);

      _poidsGrainsBigText.Top = _grainsBigText.Top;

      // Labels shifted right by the border width, as in the center panel.
      _cultureBigText.Left = _cultureBigText.Left + _cultureBigCombo.BorderWidth;
      _varieteBigText.Left = _varieteBigText.Left + _varieteBigCombo.BorderWidth;

      // Both grain fields start at the crop label's left, so they overlap when both are shown;
      // UpdatePanel decides which of them is visible.
      _poidsGrainsBigText.Left = _grainsBigText.Left = _cultureBigText.Left;
    }

    /// <summary>
    /// De haut en bas, "_typeProduitCombo" la liste déroulante des types de produit (solide, liquide ...)
    /// (seulement pour les fertilisants qui peuvent avoir des types de produit suivant les pays actuels de l'appro),
    /// "_teneurDataGrid" la liste de toutes les teneurs (le libellé de la teneur, la valeur).
    /// </summary>
    private void InitializeFertilisantPanel(Control parent)
    {
      // for ComboBoxes
      _produitCombo = new ComboBox();
      // Product-type combo and label, sized like the other combo rows; they are only laid out when
      // the data has a product type.
      _produitBigCombo = new BigComboBox(_produitCombo, parent, AnchorStyles.Bottom);
      ((Label)_produitBigCombo.InfoControl).TextAlign = ContentAlignment.TopCenter;
      _produitBigCombo.CurveStyle = Dravator.Framework.Windows.Forms.CurvedPanel.CurveStyleEnum.None;
      _produitBigCombo.IsInputSquaredRatio = true;
      _produitBigCombo.BLB.CurveStyle = Dravator.Framework.Windows.Forms.CurvedPanel.CurveStyleEnum.None;
      _produitBigCombo.BLB.MaxLinesInCaption = 2;
      _produitBigCombo.BLB.ScrollBar.ShowNextPreviousPage = true;
      _produitBigCombo.BLB.ScrollBar.ShowNextPreviousRecord = false;
      _produitBigCombo.Size = new Size(2 * _widthControl / 3, _heightControl);
      _produitBigText = new BigTextBox(_produitText, null, parent, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InfoControl);
      _produitText.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sProductType");
      _produitBigText.IsInputSquaredRatio = false;
      _produitBigText.Size = new Size(_widthControl / 3, _heightControl);

      // The group box is inset by the crop label's left on both sides of the fertiliser panel.
      _groupBox.Left = _cultureText.Left;
      _groupBox.Width = _fertilisantPanel.Width - 2 * _groupBox.Left;
      // The grid is created with the fertiliser panel as parent and shows one row, matching the
      // single object bound in BindTeneurs.
      _contentBigGrid = new BigDataGrid(parent, GetContentGridColumns());
      _contentBigGrid.HaveVerticalScrollBar = BigDataGrid.Visibility.Yes;
      _contentBigGrid.CurveStyle = Dravator.Framework.Windows.Forms.CurvedPanel.CurveStyleEnum.None;
      _contentBigGrid.MaxVisibleRows = 1;
      _contentBigGrid.HeaderMaxLines = 1;
      _contentBigGrid.SelectionMode = BigDataGrid.SelectionType.OneRow;

      // At this point _data is still null, so the layout takes the default branch without the
      // product-type row.
      LayoutFertilisantPanel();
    }

    /// <summary>
    /// Lays out the fertiliser panel for the current data. With product types supported and
    /// present, the product-type row sits above a gap and the group box stretches over the rest;
    /// otherwise only a quarter-row gap sits above the group box. The grid is then placed inside
    /// the group box. It runs at construction, when binding, and from UpdatePanel whenever product
    /// types are supported.
    /// </summary>
    private void LayoutFertilisantPanel()
    {
      List<Control> verticalControls = new List<Control>();
      List<double> verticalPercentsSize = new List<double>();

      AppProperties appProperties = AppProperties.Get(DataCenter.CurrentDb);
      // The null case covers calls made before BindData has created the data wrapper.
      if (_data != null)
      {
        if (appProperties.SupportApproTypesProduit && _data.IsTypeProduit)
        {
          verticalControls.Clear();
          verticalPercentsSize.Clear();

          verticalControls.Add(_produitBigText); // "Type de produit"
          verticalPercentsSize.Add(0.0);

          verticalControls.Add(new LayoutSeparator(_fertilisantPanel, 1, _heightControl / 4));
          verticalPercentsSize.Add(0.0);

          verticalControls.Add(_groupBox); // "Teneurs :"
          verticalPercentsSize.Add(100.0);

          ControlsSizeHelper.LayoutVertically(verticalControls, verticalPercentsSize);

          // The product-type row lines up with the crop row of the seed panel, which occupies the
          // same place.
          _produitBigText.Left = _cultureBigText.Left; // "Type de produit"
          _produitBigCombo.Left = _cultureBigCombo.Left;
        }
        else
        {
          verticalControls.Clear();
          verticalPercentsSize.Clear();

          verticalControls.Add(new LayoutSeparator(_fertilisantPanel, 1, _heightControl / 4));
          verticalPercentsSize.Add(0.0);

          verticalControls.Add(_groupBox); // "Teneurs :"
          verticalPercentsSize.Add(0.0);

          ControlsSizeHelper.LayoutVertically(verticalControls, verticalPercentsSize);
        }
      }
      else
      {
        verticalControls.Clear();
        verticalPercentsSize.Clear();

        verticalControls.Add(new LayoutSeparator(_fertilisantPanel, 1,  _heightControl / 4));
        verticalPercentsSize.Add(0.0);

        verticalControls.Add(_groupBox); // "Teneurs :"
        verticalPercentsSize.Add(0.0);

        ControlsSizeHelper.LayoutVertically(verticalControls, verticalPercentsSize);
      }
      // The group box is one row taller than the grid to leave room for its caption.
      this._groupBox.Height = this._contentBigGrid.Height + _heightControl;
      ControlsSizeHelper.MagnetToParent(this._contentBigGrid, ControlsSizeHelper.MagneticAlign.Center);
      // The 7-pixel shift is applied after centring and before aligning to the group box, so
      // removing it moves the grid relative to the caption.
      this._contentBigGrid.Top += 7;
      ControlsSizeHelper.MagnetAtoB(this._contentBigGrid, this._groupBox, ControlsSizeHelper.MagneticAlign.BottomRightInsideTB);
      // The grid and group box are siblings, so bringing the grid to the front keeps it drawn over
      // the box.
      this._contentBigGrid.BringToFront();
    }

    /// <summary>
    /// Les boutons en bas.
    /// </summary>
    private void InitializeBottomPanel(Control parent)
    {
      // Boutons
      _deleteBigButton = new BigButton(
        AlphaImage.GetAlphaImageFromApplicationResource("I_SUPPRIMER.png"),
        AlphaImage.GetAlphaImageFromApplicationResource("I_SUPPRIMER_I.png"),
        null, parent, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InputControl | Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InfoControl);
      // Each button takes a normal and an alternate image from application resources plus a
      // localised caption.
      _deleteBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sSupplyDelete");

      _previousBigButton = new BigButton(
        AlphaImage.GetAlphaImageFromApplicationResource("I_PRECEDENT_PV.png"),
        AlphaImage.GetAlphaImageFromApplicationResource("I_PRECEDENT_PV_I.png"),
        null, parent, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InputControl | Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InfoControl);
      _previousBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sSupplyPrevious");

      _newBigButton = new BigButton(
        AlphaImage.GetAlphaImageFromApplicationResource("I_NOUVEL_INTRANT.png"),
        AlphaImage.GetAlphaImageFromApplicationResource("I_NOUVEL_INTRANT_I.png"),
        null, parent, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InputControl | Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InfoControl);
      _newBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sSupplyNew");

      _nextBigButton = new BigButton(
        AlphaImage.GetAlphaImageFromApplicationResource("I_SUIVANT_PV.png"),
        AlphaImage.GetAlphaImageFromApplicationResource("I_SUIVANT_PV_I.png"),
        null, parent, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InputControl | Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InfoControl);
      _nextBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sSupplyNext");

      _closeBigButton = new BigButton(
        AlphaImage.GetAlphaImageFromApplicationResource("I_PORTE.png"),
        AlphaImage.GetAlphaImageFromApplicationResource("I_PORTE_I.png"),
        null, parent, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InputControl | Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InfoControl);
      _closeBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sClose");

      // Order here is both the left-to-right order of the bar and the loop order below.
      BigButton[] bottomButtons = new BigButton[]
			{
				_deleteBigButton, _previousBigButton, _newBigButton, _nextBigButton, _closeBigButton,
			};

      foreach (BigButton bigButtonInList in bottomButtons)
      {
        ((Label)bigButtonInList.InfoControl).TextAlign = ContentAlignment.TopCenter;
        // Every button shows its image on the left except next, whose image is anchored on the
        // right.
        if (bigButtonInList != _nextBigButton)
          bigButtonInList.InputControlAnchor = AnchorStyles.Left;
        else
          bigButtonInList.InputControlAnchor = AnchorStyles.Right;

        bigButtonInList.InputControlPercentSize = 30.0;
        bigButtonInList.Height = _buttonSize.Height;
      }
      // The close button gives its image a larger share than the 30 percent set in the loop.
      _closeBigButton.InputControlPercentSize = 40.0;

      // Layout
      {
        // First a vertical pass on the delete button alone: a stretching gap above, the button,
        // then a fixed _spacingHeight gap below, which places it at the bottom of the panel.
        List<Control> horizontalControls = new List<Control>();
        {
          List<double> horizontalPercentsSize = new List<double>();
          // Separator
          horizontalControls.Add(new LayoutSeparator(parent, 1, 1));
          // Stretch weight for the top separator so the button sinks to the bottom.
          horizontalPercentsSize.Add(100.0);
          horizontalControls.Add(_deleteBigButton);
          horizontalPercentsSize.Add(0.0);

          horizontalControls.Add(new LayoutSeparator(parent, 1, _spacingHeight));
          horizontalPercentsSize.Add(0.0);

          ControlsSizeHelper.LayoutVertically(horizontalControls, horizontalPercentsSize);

          horizontalControls.Clear();
          horizontalPercentsSize.Clear();

          foreach (BigButton bigButtonInList in bottomButtons)
          {
            // All other buttons copy the delete button's top, so only one vertical pass is needed.
            if (bigButtonInList != _deleteBigButton)
              bigButtonInList.Top = _deleteBigButton.Top;

            // Horizontal pass: a fixed _spacingWidth gap before each button, each button with
            // weight 100, so the five share the remaining width equally; the final gap gives six
            // gaps in all, as in _buttonSize.
            horizontalControls.Add(new LayoutSeparator(parent, _spacingWidth, 1));
            horizontalPercentsSize.Add(0.0);

            horizontalControls.Add(bigButtonInList);
            horizontalPercentsSize.Add(100.0);
          }

          // Last separator
          horizontalControls.Add(new LayoutSeparator(parent, _spacingWidth, 1));
          // Closing gap on the right edge.
          horizontalPercentsSize.Add(0.0);

          ControlsSizeHelper.LayoutHorizontally(horizontalControls, horizontalPercentsSize);
        }
      }
    }

    /// <summary>
    /// La configuration du thème : couleur et images de fond des panels et des contrôles.
    /// </summary>
    private void InitializeTheme()
    {
      // Theme items per area: the form border, the client and bottom panels as banners, the title
      // bar, the content panels and the group box caption.
      AppThemeHelper.SetThemeItem<FormDialogBorderTheme>(this);
      AppThemeHelper.SetThemeItem<LateralBannerTheme>(this._clientPanel);
      AppThemeHelper.SetThemeItem<TitleBarTheme>(this._titleBar);
      AppThemeHelper.SetThemeItem<LateralBannerTheme>(this._bottomPanel);

      AppThemeHelper.SetThemeItem<FormTheme>(this._centerPanel, this._semencePanel, this._fertilisantPanel);
      AppThemeHelper.SetThemeItem<LabelTheme>(this._groupBox);
    }
    #endregion

    #region Data
    /// <summary>
    /// Loads lists and starts the dialog on a new record. It needs _args set, because the data
    /// wrapper takes the intervention supplies from it. UpdateBindings runs after AddNew so the
    /// controls show the new record, and it is also the first point where the control change
    /// handlers get attached.
    /// </summary>
    private void BindData()
    {
      // Load data.
      Database db = DataCenter.CurrentDb;
      AppProperties appProperties = AppProperties.Get(db);

      // Runs before the data wrapper is replaced, so it uses the previous wrapper if any, or the
      // default layout when _data is null.
      LayoutFertilisantPanel();
      _data = new fCreateIntrantDialogData(db, _approsBindingSource, _args.InterventionAppros);

      BindGlobal();

      // The crop or species list is only filled when either kind is supported; otherwise the crop
      // combo stays empty.
      if (appProperties.SupportApproCulture || appProperties.SupportApproEspeceEDI)
        BindCultures();

      if (appProperties.SupportApproTypesProduit)
        BindTypesProduit();

      // The dialog always opens on a fresh record, whatever the intervention supplies hold.
      _data.AddNew();

      UpdateBindings();
      // Button states follow the position and mode reached after AddNew.
      UpdateButtonsState();
    }

    /// <summary>
    /// On met la combo des catégories d'apports en première valeur.
    /// </summary>
    private void BindGlobal()
    {
      // Refills family and unit combos; setting SelectedIndex to -1 before clearing avoids keeping
      // a selection from the previous list.
      Database db = DataCenter.CurrentDb;

      // Familles
      _familleCombo.SelectedIndex = -1;
      _familleCombo.Items.Clear();
      // The boolean argument is passed straight to GetFamillesApproEnCreation.
      _familleCombo.Items.AddRange(db.GetFamillesApproEnCreation(true));

      var familleBigComboBuilderList = _familleBigCombo.BLB;
      // The drop-down shows at most five rows; with 8 families it shows 5 and turns on the scroll
      // bar, with 3 it shows 3 and none, with 0 it shows 0 and none.
      familleBigComboBuilderList.NbRows = Math.Min(_familleCombo.Items.Count, 5);
      familleBigComboBuilderList.HaveScrollBar = _familleCombo.Items.Count > familleBigComboBuilderList.NbRows;
      if (familleBigComboBuilderList.HaveScrollBar)
      {
        familleBigComboBuilderList.ScrollBar.ShowNextPreviousPage = true;
        familleBigComboBuilderList.ScrollBar.ShowNextPreviousRecord = false;
      }
      // The Big wrapper is resynchronised and its widths adjusted after the items change so the
      // drop-down reflects the new list.
      familleBigComboBuilderList.ReSynchronizeControls();
      _familleBigCombo.AdjustElementsWidth();

      // Unites
      _uniteCombo.SelectedIndex = -1;
      _uniteCombo.Items.Clear();
      _uniteCombo.Items.AddRange(db.Unites);

      var uniteBigComboBuilderList = _uniteBigCombo.BLB;
      // Units use a four-row limit; same rule: scroll bar only when the count exceeds the rows
      // shown.
      uniteBigComboBuilderList.NbRows = Math.Min(_uniteCombo.Items.Count, 4);
      uniteBigComboBuilderList.HaveScrollBar = _uniteCombo.Items.Count > uniteBigComboBuilderList.NbRows;
      if (uniteBigComboBuilderList.HaveScrollBar)
      {
        uniteBigComboBuilderList.ScrollBar.ShowNextPreviousPage = true;
        uniteBigComboBuilderList.ScrollBar.ShowNextPreviousRecord = false;
      }
      uniteBigComboBuilderList.ReSynchronizeControls();
      _uniteBigCombo.AdjustElementsWidth();
    }

    /// <summary>
    /// On met la combo des cultures en première valeur.
    /// </summary>
    private void BindCultures()
    {
      // Fills the crop combo with crops or with species, depending on which the properties
      // support.
      Database db = DataCenter.CurrentDb;
      AppProperties appProperties = AppProperties.Get(db);

      // Especes-cultures.
      _cultureCombo.SelectedIndex = -1;
      _cultureCombo.Items.Clear();
      // Crops are listed only when crops are supported and species are not; in every other case,
      // including both supported, the species list is used.
      if (appProperties.SupportApproCulture && !appProperties.SupportApproEspeceEDI)
        _cultureCombo.Items.AddRange(db.Cultures);
      else
        _cultureCombo.Items.AddRange(db.EspecesEDI);

      var cultureBigComboBuilderList = _cultureBigCombo.BLB;
      // Three-row drop-down, with the scroll bar only beyond three items.
      cultureBigComboBuilderList.NbRows = Math.Min(_cultureCombo.Items.Count, 3);
      cultureBigComboBuilderList.HaveScrollBar = _cultureCombo.Items.Count > cultureBigComboBuilderList.NbRows;
      if (cultureBigComboBuilderList.HaveScrollBar)
      {
        cultureBigComboBuilderList.ScrollBar.ShowNextPreviousPage = true;
        cultureBigComboBuilderList.ScrollBar.ShowNextPreviousRecord = false;
      }
      cultureBigComboBuilderList.ReSynchronizeControls();
      _cultureBigCombo.AdjustElementsWidth();

      // "Espèce ou Culture" ?
      UpdateCultureText();
    }

    /// <summary>
    /// Les variétés des espèces-cultures.
    /// </summary>
    private void BindVarietes(string idCulture)
    {
      // Reloads the varieties of one crop; called whenever the crop changes or a record is
      // rebound, and it always clears the current variety selection.
      Database db = DataCenter.CurrentDb;

      // Varietes.
      _varieteCombo.SelectedIndex = -1;
      _varieteCombo.Items.Clear();
      _varieteCombo.Items.AddRange(db.GetVarietes(idCulture));

      var varieteBigComboBuilderList = _varieteBigCombo.BLB;
      // Three-row drop-down, with the scroll bar only beyond three items.
      varieteBigComboBuilderList.NbRows = Math.Min(_varieteCombo.Items.Count, 3);
      varieteBigComboBuilderList.HaveScrollBar = _varieteCombo.Items.Count > varieteBigComboBuilderList.NbRows;
      if (varieteBigComboBuilderList.HaveScrollBar)
      {
        varieteBigComboBuilderList.ScrollBar.ShowNextPreviousPage = true;
        varieteBigComboBuilderList.ScrollBar.ShowNextPreviousRecord = false;
      }
      varieteBigComboBuilderList.ReSynchronizeControls();
      _varieteBigCombo.AdjustElementsWidth();

      // With no variety for the crop, both the combo and its label are disabled.
      _varieteBigCombo.Enabled = _varieteCombo.Items.Count > 0;
      _varieteBigText.Enabled = _varieteCombo.Items.Count > 0;
    }

    /// <summary>
    /// Binds the grid to a one-element list holding the current fertiliser data, so the grid shows
    /// that single row; rebuilt on each UpdatePanel for a fertiliser.
    /// </summary>
    private void BindTeneurs()
    {
      _contentBigGrid.DataSource = new List<ApproFertilisant>() { _data.ApproFertilisant };
    }

    /// <summary>
    /// On met la combo des types de produit en première valeur.
    /// </summary>
    private void BindTypesProduit()
    {
      // Fills the product-type combo, using the same refill pattern as the other combos.
      Database db = DataCenter.CurrentDb;

      // Types de produit.
      _produitCombo.SelectedIndex = -1;
      _produitCombo.Items.Clear();
      _produitCombo.Items.AddRange(db.TypesProduit);

      var produitBigComboBuilderList = _produitBigCombo.BLB;
      // Three-row drop-down, with the scroll bar only beyond three items.
      produitBigComboBuilderList.NbRows = Math.Min(_produitCombo.Items.Count, 3);
      produitBigComboBuilderList.HaveScrollBar = _produitCombo.Items.Count > produitBigComboBuilderList.NbRows;
      if (produitBigComboBuilderList.HaveScrollBar)
      {
        produitBigComboBuilderList.ScrollBar.ShowNextPreviousPage = true;
        produitBigComboBuilderList.ScrollBar.ShowNextPreviousRecord = false;
      }
      produitBigComboBuilderList.ReSynchronizeControls();
      _produitBigCombo.AdjustElementsWidth();
    }
    #endregion

    #region Events

    #region GUI events
    /// <summary>
    /// Bouton de suppression en cours.
    /// </summary>
    private void _deleteBigButton_Click(object sender, EventArgs e)
    {
      // Deleting or moving ends the new-record state, so closing afterwards returns the current
      // record.
      this._newAppro = false;
      ActionHelper.Execute(()=>
      {
        // A supply that belongs to the intervention is never deleted here; a message is shown
        // instead.
        if (_data.IsInIntervention)
        {
          ShowNotDeleteAppro();
          return;
        }

        // Only an explicit Yes deletes; No and Cancel both leave the record.
        if (ConfirmDeleteAppro() != DialogResult.Yes)
          return;

        using (new WaitCursor())
        {
          // When the removal succeeds and leaves the list empty, a new record is added so the
          // dialog always has a current record, and _initialize makes that record take the
          // argument family again.
          if (_data.RemoveCurrent())
          {
            if (_data.Count == 0)
            {
              _data.AddNew();
              _initialize = true;
            }
            UpdateBindings();
          }

          // Button states are refreshed even when the removal fails.
          UpdateButtonsState();
        }
      });
    }

    /// <summary>
    /// Bouton appro précédent.
    /// </summary>
    private void _previousBigButton_Click(object sender, EventArgs e)
    {
      // Compares the binding source count before and after SaveChangesOrNot. Discarding a record
      // that was being created removes it, so a drop of exactly one means the position already
      // changed; the code then only rebinds instead of also moving back. For example, 4 records
      // with the new one discarded leave 3, and MovePrevious is skipped.
      this._newAppro = false;
      ActionHelper.Execute(()=>
      {
        int oldCount = _approsBindingSource.Count;

        SaveChangesOrNot();

        using (new WaitCursor())
        {
          if (_approsBindingSource.Count == oldCount - 1)
            UpdateBindings();
          else if (_data.MovePrevious())
            UpdateBindings();

          UpdateButtonsState();
        }
      });
    }

    /// <summary>
    /// Bouton nouvel appro.
    /// </summary>
    private void _newBigButton_Click(object sender, EventArgs e)
    {
      // Saves or discards the current record, adds a new one and rebinds it with the argument
      // family preselected through _initialize.
      ActionHelper.Execute(()=>
      {
        SaveChangesOrNot();

        if (_data.AddNew())
        {
          _initialize = true;
          UpdateBindings();
        }

        UpdateButtonsState();

        // Set last, after SaveChangesOrNot may have cleared it, so the new record is treated as
        // unsaved until saved.
        this._newAppro = true;
      });
    }

    /// <summary>
    /// Bouton appro suivant.
    /// </summary>
    private void _nextBigButton_Click(object sender, EventArgs e)
    {
      // Saves or discards, then moves to the next record; bindings change only when the move
      // succeeds.
      this._newAppro = false;
      ActionHelper.Execute(()=>
      {
        SaveChangesOrNot();

        using (new WaitCursor())
        {
          if (_data.MoveNext())
            UpdateBindings();

          UpdateButtonsState();
        }
      });
    }

    /// <summary>
    /// Fermeture de la fenêtre.
    /// </summary>
    private void _closeBigButton_Click(object sender, EventArgs e)
    {
      // The wait cursor is reset only on failure; on success it stays until
      // BuilderChannel_Closing, which sets it again.
      ActionHelper.Execute(()=>
      {
        try
        {
          Cursor.Current = Cursors.WaitCursor;
          SaveChangesOrNot();
          // Setting the dialog result to OK is what lets BuilderChannel_Closing copy the record
          // and return the result.
          this.DialogResult = DialogResult.OK;
        }
        catch
        {
          Cursor.Current = Cursors.Default;
          throw;
        }
      });
    }

    /// <summary>
    /// Changement du nom de l'appro.
    /// </summary>
    private void _nomText_TextChanged(object sender, EventArgs e)
    {
      // The record stores the trimmed name while the text box keeps what was typed.
      ActionHelper.Execute(()=>
      {
        string nom = _nomText.Text;
        if (nom != null)
          nom = nom.Trim();
        _data.Appro.Nom = nom;
      });
    }

    /// <summary>
    /// Changement du code de l'appro.
    /// </summary>
    private void _codeText_TextChanged(object sender, EventArgs e)
    {
      ActionHelper.Execute(()=>
      {
        // The code is stored as typed, without trimming.
        _data.Appro.Code = _codeText.Text;
      });
    }

    /// <summary>
    /// Changement de la famille d'appro.
    /// </summary>
    private void _familleCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
      ActionHelper.Execute(()=>
      {
        // Copies both ID and name of the selected family into the record; a null selection clears
        // both.
        FamilleAppro familleAppro = _familleCombo.SelectedItem as FamilleAppro;
        _data.Appro.IDFamille = familleAppro == null ? null : familleAppro.ID;
        _data.Appro.NomFamille = familleAppro == null ? null : familleAppro.Nom;

        // Visibilit auto
        _codeBigText.Visible = true;
        // The code field is shown by default and hidden only when the current family's type does
        // not support a code.
        if (_data.IsCurrentFamille)
        {
          AppProperties appProperties = AppProperties.Get(_data.Db);
          _codeBigText.Visible = appProperties.SupportApproCode(_data.GetTypeFamilleAppro());
        }

        // Panel visibility depends on family and unit, so the panels are refreshed when grain
        // weight is supported or family and unit are both set.
        if (AppProperties.Get(_data.Db).SupportApproPMG || _data.IsCurrentFamilleUnite)
          UpdatePanel();
      });
    }

    /// <summary>
    /// Changement de l'unité d'appro.
    /// </summary>
    private void _uniteCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
      ActionHelper.Execute(()=>
      {
        // Copies unit ID and name into the record, clearing both on a null selection, then
        // refreshes the panels once family and unit are both set.
        Unite unite = _uniteCombo.SelectedItem as Unite;
        _data.Appro.IDUnite = unite == null ? null : unite.ID;
        _data.Appro.NomUnite = unite == null ? null : unite.Nom;
        if (_data.IsCurrentFamilleUnite)
          UpdatePanel();
      });
    }

    /// <summary>
    /// Changement de la culture ou de l'espèce EDI d'appro.
    /// </summary>
    private void _cultureCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The crop and species branches are independent; when both properties are on, both run.
      AppProperties appProperties = AppProperties.Get(DataCenter.CurrentDb);

      // Culture
      if (appProperties.SupportApproCulture)
      {
        // The selected item is stored as the crop of the seed data, or null if it is not a crop.
        ActionHelper.Execute(()=>
        {
          Culture culture = _cultureCombo.SelectedItem as Culture;
          _data.ApproSemence.IDCulture = culture == null ? null : culture.ID;
        });
        // Runs outside ActionHelper.Execute and reloads the varieties for the crop just stored,
        // which also clears the variety selection.
        BindVarietes(_data.ApproSemence.IDCulture); // Mise à jour des variétés de l'espèce sélectionnée.
      }

      // Espèce EDI
      if (appProperties.SupportApproEspeceEDI)
      {
        // A species selection is stored in the same IDCulture field as a crop.
        ActionHelper.Execute(()=>
        {
          EspeceEDI especeEDI = _cultureCombo.SelectedItem as EspeceEDI;
          _data.ApproSemence.IDCulture = especeEDI == null ? null : especeEDI.ID;
        });

        // PMG.
        if (appProperties.SupportApproPMG)
          UpdatePanel();
      }
    }

    /// <summary>
    /// Changement de la variété d'appro.
    /// </summary>
    private void _varieteCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Stores the variety ID, or null when nothing is selected.
      ActionHelper.Execute(()=>
      {
        Variete variete = _varieteCombo.SelectedItem as Variete;
        _data.ApproSemence.IDVariete = variete == null ? null : variete.ID;
      });
    }

    /// <summary>
    /// Changement du nombre de grain semé.
    /// </summary>
    private void _grainsText_TextChanged(object sender, EventArgs e)
    {
      ActionHelper.Execute(()=>
      {
        // float.Parse uses the current culture; the text is expected to satisfy the validator
        // rules set in InitializeKeyboard.
        _data.ApproSemence.NbGrainDose = float.Parse(this._grainsText.Text);
      });
    }

    /// <summary>
    /// Changement du poids de grain.
    /// </summary>
    private void _poidsGrainsText_TextChanged(object sender, EventArgs e)
    {
      ActionHelper.Execute(()=>
      {
        // Grain weight is parsed the same way and may carry decimals.
        _data.ApproSemence.PMG = float.Parse(this._poidsGrainsText.Text);
      });
    }

    /// <summary>
    /// Changement du type de produit d'appro.
    /// </summary>
    private void _typeProduitCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
      ActionHelper.Execute(()=>
      {
        // Stores the product type ID on the fertiliser data, or null when nothing is selected.
        TypeProduit typeProduit = _produitCombo.SelectedItem as TypeProduit;
        _data.ApproFertilisant.IDTypeProduit = typeProduit == null ? null : typeProduit.ID;
      });
    }

    /// <summary>
    /// Clic d'une ligne d'une teneur.
    /// </summary>
    private void _contentDataGrid_CellClick(object sender, EventArgs e)
    {
      // Clearing the selection on every click keeps the single content row from staying
      // highlighted.
      this._contentBigGrid.ClearSelectedItems();
    }
    #endregion

    /// <summary>
    /// Active ou désactive des évènements. Pratique pour certains Begin/End.
    /// </summary>
    private void RaiseControlChanged(bool raise)
    {
      // Attaches or detaches every field change handler. Calls must alternate: attaching twice
      // would make each edit run its handler twice. Detaching a handler that is not attached has
      // no effect, which is what makes the first UpdateBindings and CloseData calls harmless.
      if (raise)
      {
        this._nomText.TextChanged += new EventHandler(_nomText_TextChanged);
        this._codeText.TextChanged += new EventHandler(_codeText_TextChanged);

        this._familleCombo.SelectedIndexChanged += new EventHandler(_familleCombo_SelectedIndexChanged);
        this._uniteCombo.SelectedIndexChanged += new EventHandler(_uniteCombo_SelectedIndexChanged);
        this._cultureCombo.SelectedIndexChanged += new EventHandler(_cultureCombo_SelectedIndexChanged);
        this._varieteCombo.SelectedIndexChanged += new EventHandler(_varieteCombo_SelectedIndexChanged);

        this._grainsText.TextChanged += new EventHandler(_grainsText_TextChanged);
        this._poidsGrainsText.TextChanged += new EventHandler(_poidsGrainsText_TextChanged);

        this._produitCombo.SelectedIndexChanged += new EventHandler(_typeProduitCombo_SelectedIndexChanged);
      }
      else
      {
        // Removal works with new delegate instances because delegates to the same method on the
        // same object compare equal.
        this._nomText.TextChanged -= new EventHandler(_nomText_TextChanged);
        this._codeText.TextChanged -= new EventHandler(_codeText_TextChanged);

        this._familleCombo.SelectedIndexChanged -= new EventHandler(_familleCombo_SelectedIndexChanged);
        this._uniteCombo.SelectedIndexChanged -= new EventHandler(_uniteCombo_SelectedIndexChanged);
        this._cultureCombo.SelectedIndexChanged -= new EventHandler(_cultureCombo_SelectedIndexChanged);
        this._varieteCombo.SelectedIndexChanged -= new EventHandler(_varieteCombo_SelectedIndexChanged);

        this._grainsText.TextChanged -= new EventHandler(_grainsText_TextChanged);
        this._poidsGrainsText.TextChanged -= new EventHandler(_poidsGrainsText_TextChanged);

        this._produitCombo.SelectedIndexChanged -= new EventHandler(_typeProduitCombo_SelectedIndexChanged);
      }
    }

    /// <summary>
    /// Mises à jour de tous les contrôles d'un appro.
    /// </summary>
    private void UpdateBindings()
    {
      // Handlers are detached while fields are filled from the record, otherwise each assignment
      // would write back into the record and could trigger further panel updates; the finally
      // block re-attaches them even if filling throws.
      RaiseControlChanged(false);
      try
      {
        AppProperties appProperties = AppProperties.Get(_data.Db);
        Appro appro = _data.Appro;
        // Without a current record every field is emptied and every combo cleared.
        if (appro == null)
        {
          _nomBigText.TextBox.Text = string.Empty;
          _codeBigText.TextBox.Text = string.Empty;
          _familleCombo.SelectedItem = null;
          _uniteCombo.SelectedItem = null;
          _cultureCombo.SelectedItem = null;
          _varieteCombo.SelectedItem = null;
          _grainsBigText.TextBox.Text = string.Empty;
          _poidsGrainsBigText.TextBox.Text = string.Empty;
          _produitCombo.SelectedItem = null;
        }
        else
        {
          _nomBigText.TextBox.Text = _data.Appro.Nom;
          _codeBigText.TextBox.Text = _data.Appro.Code;

          // The argument family is preselected only if it has a type and that type is not hidden
          // during creation.
          bool isVisibleTypeFam = false;
          if (_args.FamilleAppro != null && _args.FamilleAppro.IDTypeFamille != null)
          {
            isVisibleTypeFam = !appProperties.TypeFamilleApproMasqueEnCreation(_args.FamilleAppro.IDTypeFamille);
          }

          // Preselection happens once per new record: _initialize is cleared so later rebinds of
          // the same record read the family from the data.
          if (isVisibleTypeFam && _initialize)
          {
            _familleCombo.SelectedItem = _args.FamilleAppro;
            // The combo is set while handlers are detached, so the record is initialised from the
            // family explicitly here.
            _data.InitializeFamilleAppro(_args.FamilleAppro);

            _initialize = false;

            // Visibilit auto.
            _codeBigText.Visible = true;
            if (_data.IsCurrentFamille)
            {
              _codeBigText.Visible = appProperties.SupportApproCode(_data.GetTypeFamilleAppro());
            }
          }
          else
          {
            // Otherwise the family shown is the record's own, or none when the list is empty.
            _familleCombo.SelectedItem = _familleCombo.Items.Count == 0 ? null : _data.GetFamilleAppro();
          }

          _uniteCombo.SelectedItem = _uniteCombo.Items.Count == 0 ? null : _data.GetUnite();
          // Seed fields are filled according to what is supported: crops with variety and grains
          // per dose, species with optional grain weight, or nothing.
          if (appProperties.SupportApproCulture)
          {
            _cultureCombo.SelectedItem = _cultureCombo.Items.Count == 0 ? null : _data.GetCulture();
            if (_data.GetCulture() != null)
            {
              // Varieties must be reloaded for the record's crop before selecting its variety,
              // because BindVarietes clears the list and selection.
              BindVarietes(_data.GetCulture().ID);// Mise à jour des variétés de l'espèce sélectionnée.
            }
            _varieteCombo.SelectedItem = _varieteCombo.Items.Count == 0 ? null : _data.GetVariete();

            // Grains per dose is shown with the default float formatting.
            _grainsBigText.TextBox.Text = _data.ApproSemence.NbGrainDose.ToString();
          }
          else if (appProperties.SupportApproEspeceEDI)
          {
            _cultureCombo.SelectedItem = _cultureCombo.Items.Count == 0 ? null : _data.GetEspeceEDI();
            // PMG.
            if (appProperties.SupportApproPMG)
              _poidsGrainsBigText.TextBox.Text = _data.ApproSemence.PMG.ToString();
          }
          else
          {
            // Neither crops nor species supported: the crop combo has no selection.
            _cultureCombo.SelectedItem = null;
          }

          _produitCombo.SelectedItem = _produitCombo.Items.Count == 0 ? null : _data.GetTypeProduit();
        }

        // Panels are updated inside the try, so their visibility matches the fields just filled
        // before handlers are re-attached.
        UpdatePanel();
      }
      finally
      {
        RaiseControlChanged(true);
      }
    }

    /// <summary>
    /// Mise à jour du panel des semences si appro semence ou du panel
    /// des fertilisants si appro fertilisant.
    /// </summary>
    private void UpdatePanel()
    {
      // Shows the seed panel, the fertiliser panel, or neither, and the fields inside them, from
      // the current record's kind and the supported properties. Seed visibility needs the family
      // alone when grain weight is supported, and family and unit otherwise. The fertiliser panel
      // always needs a fertiliser with family and unit set.
      AppProperties appProperties = AppProperties.Get(DataCenter.CurrentDb);
      if (appProperties.SupportApproPMG)
        _semencePanel.Visible = _data.IsSemence && _data.IsCurrentFamille && appProperties.SupportApproSemence;
      else
        _semencePanel.Visible = _data.IsSemence && _data.IsCurrentFamilleUnite && appProperties.SupportApproSemence;

      _fertilisantPanel.Visible = _data.IsFertilisant && _data.IsCurrentFamilleUnite;

      // Grains per dose needs a dose-based seed and crop support; grain weight needs a
      // grain-weight seed and grain-weight support; they share a position, so normally one shows.
      _grainsBigText.Visible = _data.IsDoseSemence && appProperties.SupportApproCulture;
      _poidsGrainsBigText.Visible = _data.IsPMG && appProperties.SupportApproPMG;

      // Semence
      if (_data.IsSemence && appProperties.SupportApproSemence)
      {
        // Variety only exists with crop support, and is enabled only when a crop is set and it has
        // varieties.
        _varieteBigText.Visible = appProperties.SupportApproCulture;
        _varieteBigCombo.Visible = appProperties.SupportApproCulture;
        if (appProperties.SupportApproCulture)
        {
          _varieteBigText.Enabled = _data.IsCurrentCulture && _varieteCombo.Items.Count > 0;
          _varieteBigCombo.Enabled = _data.IsCurrentCulture && _varieteCombo.Items.Count > 0;
        }
      }

      // Fertilisant
      if (_data.IsFertilisant)
      {
        // The content grid is rebound each time so it shows the current record's fertiliser data.
        BindTeneurs();

        // The product-type row is visible only when the data has a product type.
        _produitBigText.Visible = _data.IsTypeProduit;
        _produitBigCombo.Visible = _data.IsTypeProduit;
        // With product types supported the caption uses the generic content text and the panel is
        // laid out again for the product-type row; otherwise the caption includes the unit name.
        if (appProperties.SupportApproTypesProduit)
        {
          _groupBox.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sContentIn");
          LayoutFertilisantPanel();
        }
        else
        {
          _groupBox.Text = ApplicationResources.Instance.GetString("CreateIntrantDialog.sContentBy", _data.Appro.NomUnite);
        }
      }
    }

    /// <summary>
    /// Mise à jour de l'état des boutons en bas.
    /// </summary>
    private void UpdateButtonsState()
    {
      // Previous is enabled past the first position and next before the last: with 3 records at
      // position 0 only next is enabled, at position 2 only previous.
      int count = _data.Count;
      int position = _data.Position;

      _previousBigButton.Enabled = position > 0;
      _nextBigButton.Enabled = position < count - 1;

      bool isNew = _data.IsCreating;
      bool isEdit = _data.IsEditing;
      // Delete is enabled in every mode except creating without editing.
      _deleteBigButton.Enabled = isEdit || (!isNew && !isEdit);
    }

    /// <summary>
    /// Picks the crop label resource; a specific AppProperties subtype switches it to the species
    /// caption.
    /// </summary>
    private void UpdateCultureText()
    {
      string label = "CreateIntrantDialog.sCulture";
      AppProperties appProperties = AppProperties.Get(_data.Db);
      if (appProperties is AgrimapProperties)
      {
        label = "CreateIntrantDialog.sCultureEDI";
      }

      _cultureText.Text = ApplicationResources.Instance.GetString(label);
    }
    #endregion

    #region Messages

    /// <summary>
    /// Confirmation de sauvegarde de l'appro.
    /// </summary>
    private DialogResult ConfirmSaveAppro()
    {
      // Save prompt with Yes, No and Cancel; SaveChangesOrNot gives each its own handling.
      string title = ApplicationResources.Instance.GetString("CreateIntrantDialog.sSaveCaption");
      string message = ApplicationResources.Instance.GetString("CreateIntrantDialog.sSaveQuestion");
      return BigMessageBox.Show(message, title, fConfirm.ResultBarType.YesNoCancel);
    }

    /// <summary>
    /// Confirmation de suppression de l'intrant-appro.
    /// </summary>
    private DialogResult ConfirmDeleteAppro()
    {
      // The delete prompt and error message embed the current record's name.
      string title = ApplicationResources.Instance.GetString("CreateIntrantDialog.sDeleteCaption");
      string message = ApplicationResources.Instance.GetString("CreateIntrantDialog.sDeleteQuestion", this._data.Appro.Nom);
      return BigMessageBox.Show(message, title, fConfirm.ResultBarType.YesNoCancel);
    }
    
    /// <summary>
    /// Ne peut pas supprimer l'intrant-appro.
    /// </summary>
    private void ShowNotDeleteAppro()
    {
      string title = ApplicationResources.Instance.GetString("CreateIntrantDialog.sDeleteCaption");
      string message = ApplicationResources.Instance.GetString("CreateIntrantDialog.sDeleteErrorMessage", this._data.Appro.Nom);
      BigMessageBox.Show(message, title, fConfirm.ResultBarType.OK);
    }

    /// <summary>
    /// Message affichant que l'unité de l'appro a changé.
    /// </summary>
    private void ShowUnitChanged()
    {
      // Informational messages shown by SaveChanges before saving, one for a changed unit and one
      // for a changed family type.
      string title = ApplicationResources.Instance.GetString("CreateIntrantDialog.sUseApproCaption");
      string message = ApplicationResources.Instance.GetString("CreateIntrantDialog.sUseApproUnitMessage");
      BigMessageBox.Show(message, title, fConfirm.ResultBarType.OK);
    }

    /// <summary>
    /// Message affichant que le type de famille de l'appro a changé.
    /// </summary>
    private void ShowTypeFamilleChanged()
    {
      string title = ApplicationResources.Instance.GetString("CreateIntrantDialog.sUseApproCaption");
      string message = ApplicationResources.Instance.GetString("CreateIntrantDialog.sUseApproFertilizerMessage");
      BigMessageBox.Show(message, title, fConfirm.ResultBarType.OK);
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Constructeur.
    /// </summary>
    public fCreateIntrantDialog()
    {
      // Load datas.
      InitializeComponent();
      // Full-screen sizing must happen before InitializeMyComponent, which derives the client
      // panel size from the form size.
      ControlsSizeHelper.MakeFullScreen(this);

      // Creates all Big controls, so the button and grid events below can only be attached after
      // it.
      InitializeMyComponent();

      // Events
      this._deleteBigButton.Click += new EventHandler(_deleteBigButton_Click);
      // Field change handlers are not attached here; UpdateBindings attaches them once data
      // exists.
      this._previousBigButton.Click += new EventHandler(_previousBigButton_Click);
      this._newBigButton.Click += new EventHandler(_newBigButton_Click);
      this._nextBigButton.Click += new EventHandler(_nextBigButton_Click);
      this._closeBigButton.Click += new EventHandler(_closeBigButton_Click);

      // _teneurDataGrid.
      this._contentBigGrid.CellClick += new EventHandler(_contentDataGrid_CellClick);

      // Add event to collapse all combos when click on another controls.
      BigComboBoxEx.CollapseAllOnControlClick(this);
    }

    /// <summary>
    /// Fermeture propre et sauvegarde du résultat.
    /// </summary>
    protected override void BuilderChannel_Closing(object sender, CancelEventArgs e)
    {
      // Only an OK close returns data; other results skip the result and the data release here.
      if (this.DialogResult == DialogResult.OK)
      {
        // The current record is returned unless the last action created a record that was not
        // saved.
        if (!this._newAppro)
          this._result.Appro = this._data.Appro;
        // Releases the data wrapper after the record reference has been copied into the result.
        CloseData();

        // The sender is assumed to be the builder channel that receives the result.
        BuilderChannel builderChannel = (BuilderChannel)sender;
        builderChannel.Result = this._result;
      }

      // The wait cursor is set whatever the dialog result.
      Cursor.Current = Cursors.WaitCursor;
      Program.Temporised = true;
    }

    /// <summary>
    /// Arguments.
    /// </summary>
    protected override void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e)
    {
      // Each signal starts a fresh result and reads new arguments; a null or other data type
      // leaves _args null.
      this._result = new fCreateIntrantDialogResult();
      this._args = e.Data as fCreateIntrantDialogArgs;
      // The first new record takes the argument family, and closing before any save returns no
      // record.
      this._initialize = true; // Init famille at FIRST new appro.
      this._newAppro = true;

      // BindData needs _args, so it must follow the assignments above.
      BindData();

      Cursor.Current = Cursors.Default;
    }

    public override void CloseCritically()
    {
      // Marks the result as a critical close and cancels, so the closing handler neither copies
      // the record nor releases the data.
      this._result.CriticallyClosing = true;
      this.DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Sauvegardes des données.
    /// </summary>
    private void SaveChanges()
    {
      // Warnings about a changed family type or unit are shown before the save, whatever its
      // outcome.
      if (_data.IsOldEngraisOrganiqueChanged)
        this.ShowTypeFamilleChanged();
      if (_data.IsOldUniteChanged)
        this.ShowUnitChanged();
      // Only a successful save of a record used by the intervention flags the intervention
      // supplies as changed in the result.
      if (_data.SaveChanges())
      {
        if (_data.IsInIntervention)
          this._result.InterventionApprosChanged = true;
      }
    }

    /// <summary>
    /// Si en creation, on supprime l'appro en cours.
    /// Si en edition, on sauvegarde les données.
    /// </summary>
    private void SaveChangesOrNot()
    {
      // Editing asks Yes, No or Cancel; creating is always discarded without asking; in any other
      // mode the result stays Cancel and nothing happens.
      DialogResult dialogResult = DialogResult.Cancel;
      if (_data.IsEditing)
        dialogResult = ConfirmSaveAppro();
      else if (_data.IsCreating)
        dialogResult = DialogResult.No;

      // Yes saves and ends the new-record state. No discards the pending changes, which for a new
      // record removes it. Cancel keeps them pending while the caller still goes on to move or
      // close.
      if (dialogResult == DialogResult.Yes)
      {
        SaveChanges();
        this._newAppro = false;
      }
      else if (dialogResult == DialogResult.No)
      {
        _data.CancelChanges();
      }
    }

    /// <summary>
    /// Dispose on account closing.
    /// </summary>
    private void CloseData()
    {
      // Handlers are detached first so no field change reaches a disposed or null data wrapper.
      RaiseControlChanged(false);
      if (this._data != null)
      {
        // The wrapper is closed and cleared; any later use of _data needs a new signal to rebuild
        // it.
        this._data.Close();
        this._data = null;
      }
    }
    #endregion
  }
}
