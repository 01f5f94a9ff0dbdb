/*
 * Runs a full-screen dialog for picking several Appro items: checkable families on the left filter
 * a multi-select grid of Appros on the right, next to a button that creates a new Appro.
 * BuilderChannel_Signal starts each use, building _data from the incoming fInterventionData and a
 * fresh _result, then binding families before Appros. Family checks rebind the grid, and grid
 * selection changes are stored in _data, enable OK and update the footer. On closing, an OK
 * selection goes into _result, which is handed to the channel, and Program.Temporised is set so
 * the create button and result bar ignore later input.
 */
using Lanlavik;
using Lanlavik.Windows.Forms;
using Dravator.Framework.Drawing;
using Dravator.Framework.Windows.Forms;
using Obmevo.Data;
using Obmevo.Utils;
using Obmevo.Themes;
using UIspw;
using UIspw.Theme;
using Mivimex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Obmevo.Forms
{
    /// <summary>
    /// Builds its controls once in the constructor and reuses them for each signal, while _data and
    /// _result are replaced on every signal.
    /// </summary>
    [BuilderRegister]
    public class fIntrantDialog : Isa360Form
    {
        #region constants, enums

        private const int _dialogBorderWidth = 2; // taille de la bordure dessinée par le logiciel (bords foncés)
        private const double _buttonHeightPercent = 12; // hauteur des boutons en pour-cent de la hauteur de l'écran
        private const double _buttonWidthPercent = 19; // largeur des boutons en pour-cent de la largeur de l'écran
        /// <summary>
        /// Number of rows given to the family list in LayoutLeftPanel.
        /// </summary>
        private const int _maxFamilles = 9;
        /// <summary>
        /// Maximum visible rows of the Appro grid, set as MaxVisibleRows in InitializeRightPanel.
        /// </summary>
        private const int _maxAppros = 6;

        #endregion

        #region fields

        private BigResultBarOkCancel _resultBar;
        /// <summary>
        /// Holds the family items and their check states. _famillesBigList displays it, and
        /// BindIntrants filters on its checked items.
        /// </summary>
        private ListViewForBigListBox _famillesList;
        private BigListBox _famillesBigList;
        private BigDataGrid _approsBigGrid;
        private BigButton _createBigButton;
        /// <summary>
        /// Per-signal state built from the channel data. It is null until the first
        /// BuilderChannel_Signal, so the constructor path (GetApproDataGridColumns(true),
        /// LayoutRightPanel(true)) does not read it.
        /// </summary>
        private fIntrantDialogData _data;
        /// <summary>
        /// Outcome handed to the channel in BuilderChannel_Closing; Appros stays null unless the
        /// dialog closes with OK.
        /// </summary>
        private fIntrantDialogResult _result;

        #endregion

        #region controls

        private IContainer components;
        private Panel _clientPanel;
        private Label _familleLabel;
        private Panel _leftPanel;
        private Panel _rightPanel;
        private Label _selectionLabel;

        #endregion

        #region constructors

        /// <summary>
        /// InitializeComponent must run first to create the designer panels, and MakeFullScreen
        /// must size the form before InitializeMyComponent derives the client panel from Width and
        /// Height. Filter_ItemCheck is not attached here, so family checks only rebuild the grid
        /// once BuilderChannel_Signal has attached it.
        /// </summary>
        public fIntrantDialog()
        {
            InitializeComponent();
            ControlsSizeHelper.MakeFullScreen(this);
            InitializeMyComponent();

            _approsBigGrid.CellSynchronized += _approsBigGrid_CellSynchronized;
            _approsBigGrid.SelectionChanged += _approsBigGrid_SelectionChanged;
            _createBigButton.Click += _createBigButton_Click;
        }

        #endregion

        #region methods

        /// <summary>
        /// Only an OK close copies the checked grid rows into _result.Appros; a cancel or critical
        /// close leaves it null. Setting Program.Temporised makes the create button and the result
        /// bar ignore input from here on.
        /// </summary>
        protected override void BuilderChannel_Closing(object sender, CancelEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                _result.Appros = _approsBigGrid
                    .GetSelectedItems()
                    .Cast<Appro>()
                    .ToList();
            }

            BuilderChannel channel = (BuilderChannel)sender;

            channel.Result = _result;
            Cursor.Current = Cursors.WaitCursor;
            Program.Temporised = true;
        }

        /// <summary>
        /// Both handlers are detached while the grid is reset and rebound, so clearing the
        /// selection, replacing columns and binding don't set off a rebind or a selection update
        /// part-way through. The finally block reattaches them even if the data cast fails. _data
        /// must exist before the columns are built with initializing false, which reads
        /// _data.AppProperties.ApproText.
        /// </summary>
        protected override void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e)
        {
            RaiseFilterChanged(false);
            RaiseApprosSelectionChanged(false);

            try
            {
                _data = new fIntrantDialogData((fInterventionData)e.Data);
                _result = new fIntrantDialogResult();

                // BindIntrants reapplies the grid's current selection, so clearing it here keeps a
                // previous use's selection from carrying over.
                _approsBigGrid.ClearSelectedItems();
                _approsBigGrid.SetColumns(GetApproDataGridColumns(false));

                // Families are bound first because BindIntrants filters on the checked families.
                BindFamilles();
                BindIntrants();
            }
            finally
            {
                RaiseApprosSelectionChanged(true);
                RaiseFilterChanged(true);
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Marks the result as a critical close. With DialogResult set to Cancel,
        /// BuilderChannel_Closing leaves Appros null.
        /// </summary>
        public override void CloseCritically()
        {
            _result.CriticallyClosing = true;
            DialogResult = DialogResult.Cancel;
        }

        private void Filter_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // The checked state changes only after ItemCheck returns, so the rebuild is posted
            // to run once the new state is in place.
            BeginInvoke((MethodInvoker)(() => ActionHelper.Execute(() =>
            {
                using( new WaitCursor() )
                {
                    BindIntrants();
                }
            })));
        }

        /// <summary>
        /// Runs for each synchronized grid cell, the sender being that cell. Only the Nom column is
        /// themed, and only when the ControleAppro preference is on. The cell turns red when _data
        /// rates the row's Appro as Colorer and otherwise gets the default theme, so a cell rated
        /// differently earlier loses its red. UpdateVisual applies the chosen theme.
        /// </summary>
        private void _approsBigGrid_CellSynchronized(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                Preference pref = _data.Db.Preference;

                if (!pref.ControleAppro)
                {
                    return;
                }

                BigDataGridCell cell = (BigDataGridCell)sender;

                if (cell.Column.MemberName != "Nom")
                {
                    return;
                }

                Appro appro = (Appro)cell.GetRowItem();
                PreferenceAffichage pa = _data.GetPreferenceAffichage(appro);

                if (pa == PreferenceAffichage.Colorer)
                {
                    AppThemeHelper.SetThemeItem<DataGridCellRedTheme>(cell.Control);
                }
                else
                {
                    cell.SetDefaultTheme();
                }

                cell.UpdateVisual();
            });
        }

        /// <summary>
        /// Detaches itself while it works, so the selection that BindIntrants restores cannot
        /// re-enter this handler; UpdateSupplySelection may call BindIntrants. The finally block
        /// reattaches it. The selection is stored in _data before the footer reads the grid's
        /// selection count.
        /// </summary>
        private void _approsBigGrid_SelectionChanged(object sender, BigDataGrid.SelectionChangedEventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                RaiseApprosSelectionChanged(false);

                try
                {
                    using (new WaitCursor())
                    {
                        // objets sélectionnés
                        List<Appro> selection = _approsBigGrid
                            .GetSelectedItems()
                            .Cast<Appro>()
                            .ToList();

                        // bouton 'ok' activé s'il y a une sélection
                        _resultBar.OkButton.Enabled = (selection.Count != 0);

                        // jeu de sélection
                        UpdateSupplySelection(selection, e.ItemIndex);

                        // libellé du nombre de supports
                        UpdateSupplyFooter();
                    }
                }
                finally
                {
                    RaiseApprosSelectionChanged(true);
                }
            });
        }

        /// <summary>
        /// Ignored once closing has started (Program.Temporised). When the database lacks
        /// SupportCreationIntrant, it only reports that synchronization is needed. The checked
        /// families and the intervention's Appros are passed to the creation dialog, whose result
        /// comes back through the ref argument.
        /// </summary>
        private void _createBigButton_Click(object sender, EventArgs e)
        {
            #region provisoire

            if (Program.Temporised)
            {
                return;
            }

            #endregion

            ActionHelper.Execute(() =>
            {
                using (new WaitCursor())
                {
                    #region stabilité

                    if (!_data.Db.SupportCreationIntrant)
                    {
                        ShowSynchroRequired();
                        return;
                    }

                    #endregion

                    object response = null;

                    List<FamilleAppro> familles = _famillesList
                        .GetCheckedItems()
                        .Cast<FamilleAppro>()
                        .ToList();

                    DialogResult r = fCreateIntrantDialogBuilder.ShowDialogCreateIntrant(familles, _data.InterventionAppros, ref response);
                    fCreateIntrantDialogResult createResult = (fCreateIntrantDialogResult)response;

                    // Nothing changes unless the creation dialog returned a result with OK and was
                    // not closed critically.
                    if (createResult != null && !createResult.CriticallyClosing &&
                        r == DialogResult.OK)
                    {
                        // The filter handler is detached so that ticking the new Appro's family
                        // doesn't post a rebind. BindIntrants is instead called directly once,
                        // after the Appro list has been refreshed.
                        RaiseFilterChanged(false);

                        try
                        {
                            // OR-ed so that a later creation that changed nothing cannot clear a
                            // change recorded by an earlier one.
                            _result.InterventionApprosChanged |= createResult.InterventionApprosChanged;
                            // Must run before BindIntrants so the new Appro is part of the rebound
                            // list.
                            _data.UpdateAppros();

                            Appro appro = createResult.Appro;

                            // coche de la famille concernée

                            if (appro != null && _famillesList.GetCheckedItems().Count > 0)
                            {
                                // The family is ticked only when some family is already checked;
                                // with none checked, the filter is left as it is. The index comes
                                // from the bound family list, and -1 (family not found) ticks nothing.
                                FamilleAppro famAppro = _data.Db.GetFamilleAppro(appro.IDFamille);
                                int indexOfFam = _data.Db.GetFamillesAppro(true).IndexOf(famAppro);

                                if (indexOfFam != -1)
                                {
                                    _famillesList.CheckItem(indexOfFam, true);
                                }
                            }

                            BindIntrants();

                            // sélection et vue sur l'appro créé

                            if (appro != null)
                            {
                                // The new Appro is added to the existing selection rather than
                                // replacing it, then scrolled into view.
                                List<object> newSelection = _approsBigGrid.GetSelectedItems();

                                newSelection.Add(appro);
                                _approsBigGrid.SetSelectedItems(newSelection);
                                _approsBigGrid.ViewItem(appro);
                            }
                        }
                        finally
                        {
                            RaiseFilterChanged(true);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Rebuilds the family list from the database, then resynchronizes the big list that
        /// displays it.
        /// </summary>
        private void BindFamilles()
        {
            _famillesList.Clear();
            _famillesList.AddRangeItems(_data.Db.GetFamillesAppro(true));
            _famillesBigList.ReSynchronizeControls();
        }

        /// <summary>
        /// Rebinds the grid to the Appros of the checked families while keeping the user's
        /// selection: the selection is read before DataSource is replaced and reapplied right
        /// after. It then refreshes the create button's visibility through LayoutRightPanel(false)
        /// and updates the footer text.
        /// </summary>
        private void BindIntrants()
        {
            // liste des familles cochées

            List<FamilleAppro> checkedFams = _famillesList
                .GetCheckedItems()
                .Cast<FamilleAppro>()
                .ToList();

            // nouveau jeu d'appros

            List<Appro> appros = _data.GetAppros(checkedFams);

            // mémoriser la sélection

            List<object> selection = _approsBigGrid.GetSelectedItems();

            // actualiser la grille

            _approsBigGrid.HaveVerticalScrollBar = BigDataGrid.Visibility.Auto;
            _approsBigGrid.ShowEmptyRows = false;
            _approsBigGrid.DataSource = appros;
            _approsBigGrid.SetSelectedItems(selection);

            // mettre à jour la disposition du panneau de droite
            // (pour pouvoir masquer le bouton de création sauf cas particulier)

            LayoutRightPanel(false);

            // libellé nombre d'appros du panneau de droite

            UpdateSupplyFooter();
        }

        /// <summary>
        /// initializing true is for the constructor, when _data does not exist yet, so the first
        /// header comes from the resources; later calls use _data.AppProperties.ApproText. Order
        /// matters: the selector is column 0 and Nom is column 1, the index UpdateSupplySelection
        /// passes to SynchronizeColumn and the column _approsBigGrid_CellSynchronized themes.
        /// Widths total 600 (50 + 290 + 80 + 180).
        /// </summary>
        private List<BigDataGridColumn> GetApproDataGridColumns(bool initializing)
        {
            // principaux paramètres : le titre de la première colonne est variable

            string strInSupply = initializing
                ? ApplicationResources.Instance.GetString("IntrantDialog.sSupplyHeader")
                : _data.AppProperties.ApproText;

            return new List<BigDataGridColumn>
            {
                // appros

                new BigDataGridSelectorColumn
                {
                    Width = 50
                },
                new BigDataGridTextBoxColumn
                {
                    HeaderText = strInSupply,
                    MemberName = "Nom",
                    TextAlign = ContentAlignment.TopCenter,
                    Width = 290
                },
                new BigDataGridTextBoxColumn
                {
                    HeaderText = ApplicationResources.Instance.GetString("IntrantDialog.sUnitHeader"),
                    MemberName = "NomUnite",
                    TextAlign = ContentAlignment.TopCenter,
                    Width = 80
                },
                new BigDataGridTextBoxColumn
                {
                    HeaderText = ApplicationResources.Instance.GetString("IntrantDialog.sFamilyHeader"),
                    MemberName = "NomFamille",
                    TextAlign = ContentAlignment.TopCenter,
                    Width = 180
                }
            };
        }

        #region initialisation de l'écran

        /// <summary>
        /// The client panel is inset by the border on every side: an 800 x 600 form gives a panel
        /// at (2, 2) sized 796 x 596. The client panel is laid out before the inner panels, and the
        /// theme is set last.
        /// </summary>
        private void InitializeMyComponent()
        {
            _clientPanel.Location = new Point(_dialogBorderWidth, _dialogBorderWidth);
            _clientPanel.Size = new Size(Width - 2*_dialogBorderWidth, Height - 2*_dialogBorderWidth);

            InitializeClientPanel(_clientPanel);
            InitializeLeftPanel(_leftPanel);
            InitializeRightPanel(_rightPanel);
            InitializeTheme();
        }

        /// <summary>
        /// OK starts disabled and is enabled by the selection handler once a row is checked. The
        /// controls and percent lists pair index by index, so both are cleared between layout
        /// passes. The passes lay out the left panel alone vertically, then the right panel with
        /// the result bar at weight 0, then both panels side by side with weights 30 and 100.
        /// </summary>
        private void InitializeClientPanel(Control parent)
        {
            // barre de résultat du bas

            _resultBar = new TemporisedBigResultBarOkCancel {OkButton = {Enabled = false}};
            parent.Controls.Add(_resultBar);

            ControlsSizeHelper.SetPercentOfParentSize(_resultBar, 70, 0);

            // disposition du panneau supérieur contenant les 2 panneaux

            List<Control> controls = new List<Control>();
            List<double> hh = new List<double>();

            controls.Add(_leftPanel);
            hh.Add(100);
            ControlsSizeHelper.LayoutVertically(controls, hh);
            controls.Clear();
            hh.Clear();

            controls.Add(_rightPanel);
            hh.Add(100);
            controls.Add(_resultBar);
            hh.Add(0);
            ControlsSizeHelper.LayoutVertically(controls, hh);
            controls.Clear();
            hh.Clear();

            controls.Add(_leftPanel);
            hh.Add(30);
            controls.Add(_rightPanel);
            hh.Add(100);
            ControlsSizeHelper.LayoutHorizontally(controls, hh);

            // dispostion spécifique de la barre de résultat :
            // le bouton annuler est en dehors de l'espace client => il faut traiter le bouton à part

            _resultBar.Left = _rightPanel.Left;
        }

        /// <summary>
        /// Creates the family list and its SPWBigListBox wrapper inside the left panel, showing
        /// only page buttons on its scroll bar. LayoutLeftPanel needs the big list to exist, so it
        /// runs last.
        /// </summary>
        private void InitializeLeftPanel(Control parent)
        {
            // libellé des familles

            _familleLabel.Text = ApplicationResources.Instance.GetString("IntrantDialog.sFamily");

            // liste des familles

            _famillesList = new ListViewForBigListBox();
            _famillesBigList = new SPWBigListBox(_famillesList, parent, true)
            {
                CurveStyle = CurvedPanel.CurveStyleEnum.toutBas,
                MaxLinesInCaption = 2
            };
            _famillesBigList.ScrollBar.ShowNextPreviousPage = true;
            _famillesBigList.ScrollBar.ShowNextPreviousRecord = false;
            LayoutLeftPanel();
        }

        /// <summary>
        /// The grid uses checked multiple selection, which the OK button and the footer rely on.
        /// The create button is sized from screen percentages (12 % of height, 19 % of width)
        /// before LayoutRightPanel(true) places it, because that layout subtracts the button's
        /// width from the label's.
        /// </summary>
        private void InitializeRightPanel(Control parent)
        {
            // grille des intrants

            _approsBigGrid = new BigDataGrid(parent, GetApproDataGridColumns(true))
            {
                CurveStyle = CurvedPanel.CurveStyleEnum.toutBas,
                HeaderMaxLines = 2,
                HaveVerticalScrollBar = BigDataGrid.Visibility.Auto,
                VerticalScrollBarButtons = BigDataGrid.ScrollBarButtons.NextPreviousPage,
                MaxVisibleRows = _maxAppros,
                SelectionMode = BigDataGrid.SelectionType.MultiChecked
            };

            // ligne d'information soit sur la sélection en cours, soit sur le bouton de création.

            _selectionLabel.Height = 30;

            // bouton de création d'un support

            _createBigButton = new BigButton(
                AlphaImage.GetAlphaImageFromApplicationResource("I_NOUVEL_INTRANT.png"),
                AlphaImage.GetAlphaImageFromApplicationResource("I_NOUVEL_INTRANT_I.png"),
                null,
                parent
            );

            _createBigButton.InfoControl.Text = ApplicationResources.Instance.GetString("IntrantDialog.sCreate");
            ((Label)_createBigButton.InfoControl).TextAlign = ContentAlignment.TopCenter;
            _createBigButton.InputControlAnchor = AnchorStyles.Left;
            _createBigButton.InputControlPercentSize = 30;
            _createBigButton.Height = ControlsSizeHelper.GetScreenHeightPercent(_buttonHeightPercent);
            _createBigButton.Width = ControlsSizeHelper.GetScreenWidthPercent(_buttonWidthPercent);
            
            LayoutRightPanel(true);
        }

        private void InitializeTheme()
        {
            AppThemeHelper.SetThemeItem<FormDialogBorderTheme>(this);
            AppThemeHelper.SetThemeItem<FormDialogTheme>(_clientPanel);
            AppThemeHelper.SetThemeItem<LateralBannerTheme>(_leftPanel);
            AppThemeHelper.SetThemeItem<FormTheme>(_rightPanel);
            AppThemeHelper.SetThemeItem<LabelOnBannerTheme>(_familleLabel);
            AppThemeHelper.SetThemeItem<LabelTheme>(_selectionLabel);
        }

        /// <summary>
        /// The label takes the list's left edge and width, with a fixed height of 32. The vertical
        /// pass stacks separator, label, list and separator, giving both separators weight 100 and
        /// the label and list weight 0.
        /// </summary>
        private void LayoutLeftPanel()
        {
            Control parent = _familleLabel.Parent;

            _famillesBigList.NbRows = _maxFamilles;
            ControlsSizeHelper.MagnetToParent(_famillesBigList, ControlsSizeHelper.MagneticAlign.Left | ControlsSizeHelper.MagneticAlign.Top | ControlsSizeHelper.MagneticAlign.HorizontalCenter);

            int lLeft = _famillesBigList.Left;
            Size lSize = new Size(_famillesBigList.Width, 32);

            _familleLabel.Left = lLeft;
            _familleLabel.Size = lSize;

            List<Control> yControls = new List<Control>();
            List<double> yPercents = new List<double>();

            yControls.Add(new LayoutSeparator(parent, 1, 1));
            yPercents.Add(100);

            yControls.Add(_familleLabel);
            yPercents.Add(0);

            yControls.Add(_famillesBigList);
            yPercents.Add(0);

            yControls.Add(new LayoutSeparator(parent, 1, 1));
            yPercents.Add(100);

            ControlsSizeHelper.LayoutVertically(yControls, yPercents);
        }

        /// <summary>
        /// With initializing true, it stacks the grid, the create button and the separators
        /// vertically. Both cases then pin the grid to the top and place the label to the left of
        /// the button, which takes up part of the grid's width: a 600-wide grid and a 150-wide
        /// button leave 450 for the label. Button visibility is skipped while initializing because
        /// _data is still null then.
        /// </summary>
        private void LayoutRightPanel(bool initializing)
        {
            Control parent = _approsBigGrid.Parent;

            if (initializing)
            {
                // grille en bord gauche mais en espace interne du panneau (aérer un peu la disposition)

                ControlsSizeHelper.MagnetToParent(_approsBigGrid, ControlsSizeHelper.MagneticAlign.Left | ControlsSizeHelper.MagneticAlign.HorizontalCenter);

                // disposition verticale

                List<Control> yControls = new List<Control>();
                List<double> yPercents = new List<double>();

                yControls.Add(new LayoutSeparator(parent, 1, 1));
                yPercents.Add(100);

                yControls.Add(_approsBigGrid);
                yPercents.Add(0);

                yControls.Add(new LayoutSeparator(parent, 1, 1));
                yPercents.Add(100);

                yControls.Add(_createBigButton);
                yPercents.Add(0);

                yControls.Add(new LayoutSeparator(parent, 1, 1));
                yPercents.Add(100);

                ControlsSizeHelper.LayoutVertically(yControls, yPercents);
                ControlsSizeHelper.MagnetAtoB(_selectionLabel, _createBigButton, ControlsSizeHelper.MagneticAlign.Left | ControlsSizeHelper.MagneticAlign.HorizontalCenter);
            }

            // dimensions / position des contrôles sous la grille (appros)

            ControlsSizeHelper.MagnetToParent(_approsBigGrid, ControlsSizeHelper.MagneticAlign.Top | ControlsSizeHelper.MagneticAlign.HorizontalCenter);

            _selectionLabel.Left = _approsBigGrid.Left;
            _selectionLabel.Width = _approsBigGrid.Width - _createBigButton.Width;

            ControlsSizeHelper.MagnetAtoB(_createBigButton, _approsBigGrid, ControlsSizeHelper.MagneticAlign.Bottom | ControlsSizeHelper.MagneticAlign.Right);

            if( !initializing )
            {
                // Shown only when the database's AppProperties allow new Appros.
                _createBigButton.Visible = AppProperties.Get(_data.Db).SupportNouvelAppro;
            }
        }

        #endregion

        #region autres

        /// <summary>
        /// Attaches or detaches Filter_ItemCheck. Callers pair false then true around work that
        /// changes checks, with true in a finally block, so the handler ends up attached once.
        /// </summary>
        private void RaiseFilterChanged(bool raise)
        {
            ItemCheckEventHandler handler = Filter_ItemCheck;

            if (raise)
            {
                _famillesList.ItemCheck += handler;
            }
            else
            {
                _famillesList.ItemCheck -= handler;
            }
        }

        /// <summary>
        /// Same pairing as RaiseFilterChanged, applied to the grid selection handler.
        /// </summary>
        private void RaiseApprosSelectionChanged(bool raise)
        {
            EventHandler<BigDataGrid.SelectionChangedEventArgs> handler = _approsBigGrid_SelectionChanged;

            if (raise)
            {
                _approsBigGrid.SelectionChanged += handler;
            }
            else
            {
                _approsBigGrid.SelectionChanged -= handler;
            }
        }

        /// <summary>
        /// Shown by the create button when the database does not support creating an Appro.
        /// </summary>
        private void ShowSynchroRequired()
        {
            string title = ApplicationResources.Instance.GetString("IntrantDialog.sCreateCaption");
            string msg = ApplicationResources.Instance.GetString("IntrantDialog.sCreateMessage");

            BigMessageBox.Show(msg, title);
        }

        /// <summary>
        /// Hides the label when nothing is checked. One checked row uses sSelection1 with
        /// ApproText; any other count uses sSelectionN with ApprosText. Both texts are lowercased
        /// and passed with the count, so 3 rows give sSelectionN formatted with 3 and the
        /// lowercased ApprosText.
        /// </summary>
        private void UpdateSupplyFooter()
        {
            List<object> selection = _approsBigGrid.GetSelectedItems();
            int nbSelection = selection.Count;

            _selectionLabel.Visible = (nbSelection != 0);

            if (nbSelection != 0)
            {
                // libellé de la sélection en cours

                string strFormatKey = "IntrantDialog.sSelectionN";

                switch (nbSelection)
                {
                    case 1:
                        strFormatKey = "IntrantDialog.sSelection1";
                        break;
                }

                // libellé variable selon les options d'affichage

                string strInSupply = (nbSelection == 1 ? _data.AppProperties.ApproText : _data.AppProperties.ApprosText).ToLower();

                _selectionLabel.Text = ApplicationResources.Instance.GetString(strFormatKey, nbSelection, strInSupply);
            }
        }

        /// <summary>
        /// Stores the selection in _data, then acts only when the ControleMelange preference is on,
        /// according to its display mode. Colorer resynchronizes column 1, the Nom column. Masquer
        /// rebinds the whole grid: the row at itemIndex is fetched first because rebinding replaces
        /// the rows, and that row is scrolled back into view. itemIndex -1 means no row, so nothing
        /// is scrolled.
        /// </summary>
        private void UpdateSupplySelection(List<Appro> selection, int itemIndex)
        {
            // mémoriser la sélection
            _data.SetSelection(selection);

            // Contrôle des mélanges

            Preference pref = _data.Db.Preference;

            if (!pref.ControleMelange)
            {
                return;
            }

            // synchroniser la colonne du nom des supports

            if (pref.TypeAffichageMelange == PreferenceAffichage.Colorer)
            {
                _approsBigGrid.SynchronizeColumn(1);
            }
            else if (pref.TypeAffichageMelange == PreferenceAffichage.Masquer)
            {
                // appro ayant l'index de ligne en question (-1 si aucune)

                object itemWithFocus = (itemIndex == -1) ? null : _approsBigGrid.GetItem(itemIndex);

                // reset des supports...

                BindIntrants();

                // ...suivi d'une vue sur uniquement l'appro ponctuel ayant eu le focus.

                if (itemWithFocus != null)
                {
                    _approsBigGrid.ViewItem(itemWithFocus);
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Later code overrides several of these values: InitializeMyComponent resizes the client
        /// panel, InitializeLeftPanel sets the family label text and UpdateSupplyFooter sets the
        /// selection label text.
        /// </summary>
        private void InitializeComponent()
        {
            this._familleLabel = new System.Windows.Forms.Label();
            this._clientPanel = new System.Windows.Forms.Panel();
            this._leftPanel = new System.Windows.Forms.Panel();
            this._rightPanel = new System.Windows.Forms.Panel();
            this._selectionLabel = new System.Windows.Forms.Label();
            this._clientPanel.SuspendLayout();
            this._leftPanel.SuspendLayout();
            this._rightPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _familleLabel
            // 
            this._familleLabel.Location = new System.Drawing.Point(56, 48);
            this._familleLabel.Name = "_familleLabel";
            this._familleLabel.Size = new System.Drawing.Size(100, 20);
            this._familleLabel.Text = "Type";
            // 
            // _clientPanel
            // 
            this._clientPanel.Controls.Add(this._leftPanel);
            this._clientPanel.Controls.Add(this._rightPanel);
            this._clientPanel.Location = new System.Drawing.Point(24, 32);
            this._clientPanel.Name = "_clientPanel";
            this._clientPanel.Size = new System.Drawing.Size(592, 384);
            // 
            // _leftPanel
            // 
            this._leftPanel.Controls.Add(this._familleLabel);
            this._leftPanel.Location = new System.Drawing.Point(32, 16);
            this._leftPanel.Name = "_leftPanel";
            this._leftPanel.Size = new System.Drawing.Size(244, 352);
            // 
            // _rightPanel
            // 
            this._rightPanel.Controls.Add(this._selectionLabel);
            this._rightPanel.Location = new System.Drawing.Point(328, 16);
            this._rightPanel.Name = "_rightPanel";
            this._rightPanel.Size = new System.Drawing.Size(244, 352);
            // 
            // _selectionLabel
            // 
            this._selectionLabel.Location = new System.Drawing.Point(40, 48);
            this._selectionLabel.Name = "_selectionLabel";
            this._selectionLabel.Size = new System.Drawing.Size(100, 20);
            this._selectionLabel.Text = "label1";
            // 
            // fIntrantDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.Controls.Add(this._clientPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fIntrantDialog";
            this.Text = "fIntrantDialog";
            this._clientPanel.ResumeLayout(false);
            this._leftPanel.ResumeLayout(false);
            this._rightPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion

        #region Nested type: TemporisedBigResultBarOkCancel

        /// <summary>
        /// Result bar whose commands are ignored while Program.Temporised is set, the same guard as
        /// the create button; otherwise the base bar handles them.
        /// </summary>
        private class TemporisedBigResultBarOkCancel : BigResultBarOkCancel
        {
            protected override void DoCommand(int indexOfCommand)
            {
                #region provisoire

                if (Program.Temporised)
                {
                    return;
                }

                #endregion

                base.DoCommand(indexOfCommand);
            }
        }

        #endregion
    }
}
