/*
 * Shows a full-screen dialog that lists dossiers in a grid and hands the user's choice back
 * through a builder channel. fDossierDialogBuilder keeps one lazily created builder and offers two
 * entry points, import and delete. Each fills an fDossierDialogArgs and passes it to ShowDialogEx.
 * When the channel signals, the form reads those args to set the title, the info text, the
 * selection mode, the columns and the data. Selection changes enable OK and, in compatibility
 * mode, show a message for an incompatible dossier. Closing with OK stores the selected dossiers
 * as the channel's Result.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Lanlavik;

using Dravator.Framework.Drawing;
using Dravator.Framework.Windows.Forms;

using Mivimex.ComponentModel;

using UIspw;
using UIspw.Theme;

using Obmevo.Data;

namespace Obmevo.Forms 
{
  /// <summary>
  /// The dialog's selection only reaches the caller through BuilderChannel_Closing, so it is meant
  /// to be opened via fDossierDialogBuilder rather than shown directly.
  /// </summary>
  [Lanlavik.Windows.Forms.BuilderRegister]
  public class fDossierDialog : Isa360Form
  {
    /// <summary>
    /// Inset of the client panel on every side, so the panel is 2 * 2 = 4 pixels narrower and
    /// shorter than the form.
    /// </summary>
    private const int _dialogBorderWidth = 2;
    /// <summary>
    /// Used as MaxVisibleRows, so the grid shows at most 5 dossiers before it scrolls.
    /// </summary>
    private const int _maxDossiers = 5;
    private BigTitleBar _titleBar;
    private BigResultBarOkCancel _resultBar;

    /// <summary>
    /// The order matters: MakeFullScreen must resize the form before InitializeMyComponent sizes
    /// the client panel from Width and Height. The grid only exists after InitializeMyComponent, so
    /// the handler is attached last.
    /// </summary>
    public fDossierDialog()
    {
      InitializeComponent();
      ControlsSizeHelper.MakeFullScreen(this);
      InitializeMyComponent();
      _dossiersBigGrid.SelectionChanged += new System.EventHandler<BigDataGrid.SelectionChangedEventArgs>(_dossiersBigGrid_SelectionChanged);
    }

    #region Members

    private BigDataGrid _dossiersBigGrid;
    /// <summary>
    /// Vertical gap between the grid's bottom and the message label, measured once after the
    /// initial layout and reused when the grid is rebound.
    /// </summary>
    private int _topOffset;
    /// <summary>
    /// Set by BuilderChannel_Signal and read by the selection handler, so a signal has to arrive
    /// before any selection change.
    /// </summary>
    private fDossierDialogArgs _args;

    private IContainer components = null;
    private Panel _clientPanel;
    private Label _msgLabel;
    private Label _infoLabel;

    #endregion Members

    #region Form Event Methods

    /// <summary>
    /// Only an OK close publishes a result; Cancel, including CloseCritically, leaves the channel's
    /// Result untouched.
    /// </summary>
    protected override void BuilderChannel_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (this.DialogResult == DialogResult.OK)
      {
        List<object> selectedItems = this._dossiersBigGrid.GetSelectedItems();
        List<Dossier> result = selectedItems.Cast<Dossier>().ToList();

        Lanlavik.Windows.Forms.BuilderChannel bc = (Lanlavik.Windows.Forms.BuilderChannel)sender;
        // An empty selection is reported as null rather than as an empty list.
        bc.Result = result.Count == 0 ? null : result;
      }
      // The wait cursor is set only when no live splash screen exists.
      if (Program.SplashScreen == null || Program.SplashScreen.IsDisposed)
      {
        Cursor.Current = Cursors.WaitCursor;
      }
      Program.Temporised = true;
    }

    protected override void BuilderChannel_Signal(object sender, Lanlavik.Windows.Forms.BuilderChannelEventArgs e)
    {
      // e.Data is expected to hold the fDossierDialogArgs built by one of the builder's ShowDialog
      // methods.
      _args = e.Data as fDossierDialogArgs;

      _titleBar.Text = _args.TitleText;
      _infoLabel.Text = _args.InfoText;

      // Multi-selection uses checkboxes, which pairs with the selector column that
      // GetDossierDataGridColumns adds for the same flag.
      _dossiersBigGrid.SelectionMode = _args.MultiSelection ? BigDataGrid.SelectionType.MultiChecked : BigDataGrid.SelectionType.OneRow;

      // Columns are rebuilt on each signal because the set depends on both MultiSelection and
      // Compatibilite.
      _dossiersBigGrid.SetColumns(GetDossierDataGridColumns(_args));
      BindDossiers(_args.Dossiers);

      // Binding can change the grid's height, so the message label is placed again below the
      // grid's new bottom, using the gap measured at layout.
      _msgLabel.Top = _dossiersBigGrid.Top + _dossiersBigGrid.Height + _topOffset;
      _msgLabel.Visible = false;

      // Restores the cursor that BuilderChannel_Closing may have switched to the wait cursor.
      Cursor.Current = Cursors.Default;
    }

    public override void CloseCritically()
    {
      DialogResult = DialogResult.Cancel;
    }

    #endregion Form Event Methods

    #region Grid Event Methods

    private void _dossiersBigGrid_SelectionChanged(object sender, BigDataGrid.SelectionChangedEventArgs e)
    {
      List<Dossier> selectedItems = _dossiersBigGrid.GetSelectedItems().Cast<Dossier>().ToList();

      // Without compatibility checks, OK needs only one selected dossier.
      if (!_args.Compatibilite)
      {
        _resultBar.OkButton.Enabled = selectedItems.Count != 0;
      }
      else
      {
        List<Dossier> incompatibles = selectedItems.Where(d => !d.Compatible).ToList();

        this._msgLabel.Visible = incompatibles.Count != 0;

        if (incompatibles.Count != 0)
        {
          // Only the first incompatible dossier's reason is shown; a value not listed here leaves
          // the previous text in the label.
          switch(incompatibles[0].Compatibilite)
          {
            case PbfCompatibility.CEOutDated: this._msgLabel.Text = ApplicationResources.Instance.GetString("DossierDialog.sCEOutdated", Utils.AppContext.Instance.BoxName); break;
            case PbfCompatibility.PCOutDated: this._msgLabel.Text = ApplicationResources.Instance.GetString("DossierDialog.sPCOutdated"); break;
            case PbfCompatibility.Incompatible: this._msgLabel.Text = ApplicationResources.Instance.GetString("DossierDialog.sIncompatible"); break;
          }
        }

        // OK needs at least one selection and no incompatible one; for example, two selected with
        // one incompatible keeps OK disabled.
        _resultBar.OkButton.Enabled = selectedItems.Count != 0 && incompatibles.Count == 0;
      }
    }

    #endregion Grid Event Methods

    #region Privates Methods

    /// <summary>
    /// Sorts a view by application name, then name, then date. It clears any earlier selection,
    /// then centres the grid again because its width follows the new columns.
    /// </summary>
    private void BindDossiers(List<Dossier> dossiers)
    {
      BindingListView<Dossier> view = new BindingListView<Dossier>(dossiers);
      view.ApplySort("NomAppliPC, Nom, PbfDate");

      _dossiersBigGrid.HaveVerticalScrollBar = BigDataGrid.Visibility.Auto;
      _dossiersBigGrid.ShowEmptyRows = false;
      _dossiersBigGrid.DataSource = view;
      _dossiersBigGrid.ClearSelectedItems();

      ControlsSizeHelper.MagnetToParent(_dossiersBigGrid, ControlsSizeHelper.MagneticAlign.Center);
    }

    /// <summary>
    /// Builds the columns in this order: a selector when multi-selecting, name, a date when
    /// checking compatibility, application, and a compatibility icon when checking compatibility.
    /// The import args give five columns 50 + 300 + 250 + 250 + 75 = 925 wide, while null or the
    /// delete args give only name and application, 550 wide.
    /// </summary>
    private List<BigDataGridColumn> GetDossierDataGridColumns(fDossierDialogArgs args)
    {
      List<BigDataGridColumn> columns = new List<BigDataGridColumn>();

      if (args != null && args.MultiSelection)
      {
        columns.Add(new BigDataGridSelectorColumn() { Width = 50 });
      }

      columns.Add(new BigDataGridTextBoxColumn()
      {
        HeaderText = ApplicationResources.Instance.GetString("DossierDialog.sNameHeader"),
        MemberName = "Nom",
        TextAlign = System.Drawing.ContentAlignment.TopRight,
        Width = 300
      });

      if (args != null && args.Compatibilite)
      {
        columns.Add(new BigDataGridTextBoxColumn()
        {
          HeaderText = ApplicationResources.Instance.GetString("DossierDialog.sDateHeader"),
          MemberName = "PbfDate",
          TextAlign = System.Drawing.ContentAlignment.TopRight,
          Width = 250
        });
      }

      columns.Add(new BigDataGridTextBoxColumn()
      {
        HeaderText = ApplicationResources.Instance.GetString("DossierDialog.sAppliHeader"),
        MemberName = "NomAppliPC",
        TextAlign = System.Drawing.ContentAlignment.TopRight,
        Width = 250
      });

      if (args != null && args.Compatibilite)
      {
        columns.Add(new BigDataGridPictureBoxColumn()
        {
          Adapter = new BigDataGridPictureBoxBooleanAdapter(AlphaImage.GetAlphaImageFromApplicationResource("I_COCHE32.png"),
                                                                AlphaImage.GetAlphaImageFromApplicationResource("I_CROIX32.png")),
          HeaderText = "",
          MemberName = "Compatible",
          Width = 75
        });
      }

      return columns;
    }

    private void InitializeMyComponent()
    {
      // client panel
      _clientPanel.Location = new Point(_dialogBorderWidth, _dialogBorderWidth);
      // On a 1024 x 768 form the panel becomes 1020 x 764 at (2, 2).
      _clientPanel.Size = new Size(Width - 2 * _dialogBorderWidth, Height - 2 * _dialogBorderWidth);

      InitializeClientPanel(_clientPanel);
      InitializeTheme();
    }

    private void InitializeClientPanel(Control parent)
    {
      this._titleBar = new BigTitleBar();
      parent.Controls.Add(this._titleBar);

      // Null args give the two-column default; the real set is applied when the signal arrives.
      this._dossiersBigGrid = new BigDataGrid(parent, GetDossierDataGridColumns(null));
      this._dossiersBigGrid.CurveStyle = Dravator.Framework.Windows.Forms.CurvedPanel.CurveStyleEnum.Pucker;
      this._dossiersBigGrid.HeaderMaxLines = 2;
      this._dossiersBigGrid.HaveVerticalScrollBar = BigDataGrid.Visibility.Yes;
      this._dossiersBigGrid.MaxVisibleRows = _maxDossiers;
      this._dossiersBigGrid.SelectionMode = BigDataGrid.SelectionType.OneRow;

      this._resultBar = new BigResultBarOkCancel();
      parent.Controls.Add(this._resultBar);
      // OK stays disabled until the selection handler finds a valid selection.
      _resultBar.OkButton.Enabled = false;

      _infoLabel.Height = 30;
      _infoLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;

      _msgLabel.Height = 30;
      _msgLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;

      #region Resize

      ControlsSizeHelper.SetPercentOfParentSize(this._titleBar, 100.0, 0);
      // The title bar takes the full parent width and 7.5 percent of the screen height.
      ControlsSizeHelper.SetPercentOfScreenSize(this._titleBar, 0, 7.5);

      ControlsSizeHelper.MagnetToParent(_dossiersBigGrid, ControlsSizeHelper.MagneticAlign.Center);

      ControlsSizeHelper.SetPercentOfParentSize(_infoLabel, 90, 0);
      ControlsSizeHelper.SetPercentOfParentSize(_msgLabel, 90, 0);

      ControlsSizeHelper.MagnetToParent(_infoLabel, ControlsSizeHelper.MagneticAlign.Center);
      ControlsSizeHelper.MagnetToParent(_msgLabel, ControlsSizeHelper.MagneticAlign.Center);

      ControlsSizeHelper.SetPercentOfParentSize(_resultBar, 100.0, 0);

      #endregion Resize

      // The two lists are parallel: each control is paired with 0.0 and each of the four
      // separators with 100.0, so all separators carry the same weight.
      var controls = new List<Control>();
      var heights = new List<double>();

      controls.Add(_titleBar);
      heights.Add(0.0);

      controls.Add(new LayoutSeparator(parent, 1, 1));
      heights.Add(100.0);

      controls.Add(_infoLabel);
      heights.Add(0.0);

      controls.Add(new LayoutSeparator(parent, 1, 1));
      heights.Add(100.0);

      controls.Add(_dossiersBigGrid);
      heights.Add(0.0);

      controls.Add(new LayoutSeparator(parent, 1, 1));
      heights.Add(100.0);

      controls.Add(_msgLabel);
      heights.Add(0.0);

      controls.Add(new LayoutSeparator(parent, 1, 1));
      heights.Add(100.0);

      controls.Add(_resultBar);
      heights.Add(0.0);

      ControlsSizeHelper.LayoutVertically(controls, heights);

      // Measured only after LayoutVertically has placed both controls, since the gap depends on
      // their final positions.
      _topOffset = _msgLabel.Top - (_dossiersBigGrid.Top + _dossiersBigGrid.Height);
    }

    private void InitializeTheme()
    {
      AppThemeHelper.SetThemeItem<FormDialogBorderTheme>(this);
      AppThemeHelper.SetThemeItem<FormTheme>(_clientPanel);
      AppThemeHelper.SetThemeItem<TitleBarTheme>(_titleBar);
      // Both labels receive the same label theme in one call.
      AppThemeHelper.SetThemeItem<LabelTheme>(_infoLabel, _msgLabel);
    }

    #endregion Privates Methods

    #region Designer

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The positions and sizes set here are overridden by InitializeMyComponent and
    /// InitializeClientPanel.
    /// </summary>
    private void InitializeComponent()
    {
      this._clientPanel = new Panel();
      this._infoLabel = new Label();
      this._msgLabel = new Label();
      this._clientPanel.SuspendLayout();
      this.SuspendLayout();
      //
      // _clientPanel
      //
      this._clientPanel.Controls.Add(this._infoLabel);
      this._clientPanel.Controls.Add(this._msgLabel);
      this._clientPanel.Location = new Point(23, 35);
      this._clientPanel.Name = "_clientPanel";
      this._clientPanel.Size = new Size(592, 384);
      //
      // _infoLabel
      //
      this._infoLabel.Location = new Point(168, 72);
      this._infoLabel.Name = "_infoLabel";
      this._infoLabel.Size = new Size(100, 20);
      this._infoLabel.Text = "label1";
      //
      // _msgLabel
      //
      this._msgLabel.Location = new Point(200, 264);
      this._msgLabel.Name = "_msgLabel";
      this._msgLabel.Size = new Size(100, 20);
      this._msgLabel.Text = "Incompatible";
      //
      // fDossierDialog
      //
      this.AutoScaleMode = AutoScaleMode.None;
      this.ClientSize = new Size(638, 455);
      this.ControlBox = false;
      this.Controls.Add(this._clientPanel);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "fDossierDialog";
      this.Text = "fDossierDialog";
      this._clientPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion Designer
  }

  /// <summary>
  /// Carries one request from a builder entry point to BuilderChannel_Signal; Compatibilite drives
  /// the extra columns and the incompatibility checks.
  /// </summary>
  internal class fDossierDialogArgs
  {
    internal List<Dossier> Dossiers { get; set; }
    internal bool MultiSelection { get; set; }
    internal bool Compatibilite { get; set; }
    internal string TitleText { get; set; }
    internal string InfoText { get; set; }
  }

  /// <summary>
  /// Holds the single builder for fDossierDialog; both static entry points go through Instance.
  /// </summary>
  internal class fDossierDialogBuilder : BuilderTypeWithActiveFormsStack
  {
    static private fDossierDialogBuilder _instance = null;

    internal fDossierDialogBuilder(System.Type t) : base(t) { }

    /// <summary>
    /// Returns null until Instance has been read for the first time.
    /// </summary>
    protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
    {
      return _instance;
    }

    /// <summary>
    /// Creates the builder on first access and returns the same one afterwards.
    /// </summary>
    static public fDossierDialogBuilder Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new fDossierDialogBuilder(typeof(fDossierDialog));
        }

        return _instance;
      }
    }

    /// <summary>
    /// Import mode: checkboxes, compatibility columns and checks, and an info text that includes
    /// the box name.
    /// </summary>
    internal static DialogResult ShowDialogPbf(List<Dossier> dossiers, ref object result)
    {
      fDossierDialogArgs args = new fDossierDialogArgs
                                {
                                  Dossiers = dossiers,
                                  Compatibilite = true,
                                  MultiSelection = true,
                                  TitleText = ApplicationResources.Instance.GetString("DossierDialog.sImportTitle"),
                                  InfoText = ApplicationResources.Instance.GetString("DossierDialog.sImportInfo", Utils.AppContext.Instance.BoxName)
                                };

      return Instance.ShowDialogEx(args, ref result);
    }

    /// <summary>
    /// Delete mode: one row at a time and no compatibility checks, so any single selection enables
    /// OK.
    /// </summary>
    internal static DialogResult ShowDialogDelete(List<Dossier> dossiers, ref object result)
    {
      fDossierDialogArgs args = new fDossierDialogArgs
                                {
                                  Dossiers = dossiers,
                                  Compatibilite = false,
                                  MultiSelection = false,
                                  TitleText = ApplicationResources.Instance.GetString("DossierDialog.sDeleteTitle"),
                                  InfoText = ApplicationResources.Instance.GetString("DossierDialog.sDeleteInfo")
                                };

      return Instance.ShowDialogEx(args, ref result);
    }
  }
}
