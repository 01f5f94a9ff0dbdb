namespace Obmevo.Forms
{
    using Lanlavik;
    using Lanlavik.Windows.Forms;
    using Dravator.Framework.Drawing;
    using Dravator.Framework.Windows.Forms;
    using Obmevo.Data;
    using Obmevo.Themes;
    using Obmevo.Utils;
    using Mivimex.Linq;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using UIspw;
    using UIspw.Theme;

    [BuilderRegister]
    public partial class fIntervention : Isa360Form
    {
        #region Constantes

        private const int _maxPlots = 4;
        private const int _maxSupplies = 3;

        private const double _spacingWidthPercent = 0.5;
        private const double _spacingHeightPercent = 1.8;
        private const double _buttonHeightPercent = 12.0;
        private const double _textHeightPercent = 10.0;

        private const int _bottomButtons = 5;

        private const int _separatorLineHeight = 3;

        private const int _tabBorderWidth = 4;

        #endregion

        #region Champs

        private int _spacingWidth;
        private int _spacingHeight;

        private Size _buttonSize;
        private int _textHeight;

        private int _topPanelHeight;
        private int _leftPanelWidth;
        private int _leftPanelHeight;
        private int _bottomPanelHeight;

        private BigButton _previousBigButton;
        private BigButton _nextBigButton;
        private ComboBox _operationCombo;
        private BigComboBox _operationBigCombo;
        private BigTextBox _dateBigText;
        private BigButton _dateBigButton;
        private BigTextBox _dureeHHBigText;
        private BigTextBox _dureeMMBigText;
        private BigButton _plotBigButton;
        private BigButton _supplyBigButton;
        private BigButton _noteBigButton;
        private BigControlBaseRadioGroup _tabGroup;
        private BigDataGrid _plotDataGrid;
        private BigButton _plotAddBigButton;
        private BigButton _plotRemoveBigButton;
        private BigDataGrid _supplyDataGrid;
        private BigButton _supplyAddBigButton;
        private BigButton _supplyRemoveBigButton;
        private ComboBox _modeEnfouisCombo;
        private BigComboBox _modeEnfouisBigCombo;
        private ComboBox _delaiEnfouisCombo;
        private BigComboBox _delaiEnfouisBigCombo;
        private BigTextBox _notesBigText;
        private BigButton _deleteBigButton;
        private BigButton _paramBigButton;
        private BigButton _saveBigButton;
        private BigButton _createBigButton;
        private BigButton _closeBigButton;
        private BigLargeKeyboardManager _defaultKbdManager;
        private BigLargeKeyboardManager _memoKbdManager;

        private fInterventionData _data;

        #endregion

        #region Constructeur

        public fIntervention()
        {
            // Constructeur VS
            InitializeComponent();

            // Constructeur évolution
            InitializeMyComponent();

            // Evènements read et write
            _previousBigButton.Click += new EventHandler(_previousBigButton_Click);
            _nextBigButton.Click += new EventHandler(_nextBigButton_Click);
            _previousBigButton.LongClick += new EventHandler(_previousBigButton_LongClick);
            _nextBigButton.LongClick += new EventHandler(_nextBigButton_LongClick);
            _dateBigButton.Click += new EventHandler(_dateBigButton_Click);
            _dateBigText.Click += new EventHandler(_dateBigButton_Click);
            _tabGroup.SelectedControlChanged += new EventHandler(_tabGroup_SelectedControlChanged);
            _plotDataGrid.CellBindingComboBox += new EventHandler<BigDataGrid.BindingEventArgs>(_plotDataGrid_CellBindingComboBox);
            _plotDataGrid.CellChanged += new EventHandler<BigDataGrid.CellChangedEventArgs>(_plotDataGrid_CellChanged);
            _plotAddBigButton.Click += new EventHandler(_plotAddBigButton_Click);
            _plotRemoveBigButton.Click += new EventHandler(_plotRemoveBigButton_Click);
            _supplyDataGrid.CellBindingComboBox += new EventHandler<BigDataGrid.BindingEventArgs>(_supplyDataGrid_CellBindingComboBox);
            _supplyDataGrid.CellChanged += new EventHandler<BigDataGrid.CellChangedEventArgs>(_supplyDataGrid_CellChanged);
            _supplyDataGrid.CellClick += new EventHandler(_supplyDataGrid_CellClick);
            _supplyDataGrid.CellSynchronized += new EventHandler(_supplyDataGrid_CellSynchronized);
            _supplyDataGrid.GettingComputedValue += new EventHandler<BigDataGrid.ValueEventArgs>(_supplyDataGrid_GettingComputedValue);
            _supplyAddBigButton.Click += new EventHandler(_supplyAddBigButton_Click);
            _supplyRemoveBigButton.Click += new EventHandler(_supplyRemoveBigButton_Click);
            _deleteBigButton.Click += new EventHandler(_deleteBigButton_Click);
            _paramBigButton.Click += new EventHandler(_paramBigButton_Click);
            _paramBigButton.LongClick += new EventHandler(_paramBigButton_LongClick);
            _saveBigButton.Click += new EventHandler(_saveBigButton_Click);
            _createBigButton.Click += new EventHandler(_createBigButton_Click);
            _closeBigButton.Click += new EventHandler(_closeBigButton_Click);

            // Gestion du click sur le formulaire qui collapse tous les combos
            BigComboBoxEx.CollapseAllOnControlClick(this);
        }

        #endregion

        #region Override Isa360Form

        protected override void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e)
        {
            // Valeurs par défauts
            _tabGroup.SelectedControl = _plotBigButton;
            LayoutTopCenterPanel();
            BindData();
            Cursor.Current = Cursors.Default;

            // Pour jouer en douceur le fade-out de l'écran synoptique derrière.
            if ((Program.SplashScreen != null) && !Program.SplashScreen.IsDisposed)
                Program.SplashScreen.HideSplash();
        }

        public override void CloseCritically()
        {
            DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region Events

        #region Click

        private void _closeBigButton_Click(object sender, EventArgs e)
        {
            if (Program.Temporised)
                return;

            ActionHelper.Execute(() =>
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    SaveChangesOrNot();

                    DialogResult = DialogResult.OK;
                }
                catch
                {
                    Cursor.Current = Cursors.Default;
                    throw;
                }
            });
        }

        private void _createBigButton_Click(object sender, EventArgs e)
        {
            if (Program.Temporised)
                return;

            ActionHelper.Execute(() =>
            {
                using (new WaitCursor())
                {
                    SaveChangesOrNot();
                    _tabGroup.SelectedControl = _plotBigButton;
                    if (_data.AddNew())
                        UpdateBindings();
                    UpdateButtonsState();
                }
            });
        }

        private void _deleteBigButton_Click(object sender, EventArgs e)
        {
            if (Program.Temporised)
                return;

            ActionHelper.Execute(() =>
            {
                using (new WaitCursor())
                {
                    if (ConfirmDeleteIntervention() != DialogResult.Yes)
                        return;

                    if (_data.RemoveCurrent())
                    {
                        if (_data.Count == 0)
                            _data.AddNew();

                        UpdateBindings();
                    }

                    UpdateButtonsState();
                }
            });
        }

        private void _nextBigButton_Click(object sender, EventArgs e)
        {
            if (Program.Temporised)
                return;

            ActionHelper.Execute(() =>
            {
                using (new WaitCursor())
                {
                    SaveChangesOrNot();
                    if (_data.MoveNext())
                        UpdateBindings();
                    UpdateButtonsState();
                }
            });
        }

        private void _nextBigButton_LongClick(object sender, EventArgs e)
        {
            if (Program.Temporised)
                return;

            ActionHelper.Execute(() =>
            {
                using (new WaitCursor())
                {
                    SaveChangesOrNot();
                    if (_data.MoveLast())
                        UpdateBindings();
                    UpdateButtonsState();
                }
            });
        }

        private void _paramBigButton_Click(object sender, EventArgs e)
        {
            if (Program.Temporised)
                return;

            ActionHelper.Execute(() =>
            {
                using (new WaitCursor())
                {
                    SaveChangesOrNot();
                    Dossier previousDossier = DataCenter.CurrentDb.Dossier;
                    CloseData();

                    object result = null;
                    DialogResult dr =
                        UIspw.BuilderTypeWithActiveFormsStackEx.ShowDialogEx(fParamDialogBuilder.Instance, previousDossier, ref result);
                    if (dr == DialogResult.OK)
                    {
                        DataCenter.OpenCurrentDb();

                        _tabGroup.SelectedControl = _plotBigButton;
                        LayoutTopCenterPanel();

                        BindData();
                    }
                    else
                    {
                        DialogResult = DialogResult.Cancel;
                    }
                }
            });
        }

        private void _previousBigButton_Click(object sender, EventArgs e)
        {
            if (Program.Temporised)
                return;

            ActionHelper.Execute(() =>
            {
                using (new WaitCursor())
                {
                    int count = _interventionsBindingSource.Count;
                    SaveChangesOrNot();
                    if (_interventionsBindingSource.Count == count - 1)
                        UpdateBindings();
                    else
                        if (_data.MovePrevious())
                            UpdateBindings();
                    UpdateButtonsState();
                }
            });
        }

        private void _previousBigButton_LongClick(object sender, EventArgs e)
        {
            if (Program.Temporised)
                return;

            ActionHelper.Execute(() =>
            {
                using (new WaitCursor())
                {
                    SaveChangesOrNot();
                    if (_data.MoveFirst())
                        UpdateBindings();
                    UpdateButtonsState();
                }
            });
        }

        private void _saveBigButton_Click(object sender, EventArgs e)
        {
            if (Program.Temporised)
                return;

            ActionHelper.Execute(() =>
            {
                using (new WaitCursor())
                {
                    InterventionParcelle itemPlot = (InterventionParcelle)_plotDataGrid.GetCurrentItem();
                    InterventionAppro itemSupply = (InterventionAppro)_supplyDataGrid.GetCurrentItem();

                    SaveChanges();

                    UpdateBindings();
                    UpdateButtonsState();

                    if (itemPlot != null)
                        _plotDataGrid.SetCurrentItem(itemPlot);
                    if (itemSupply != null)
                        _supplyDataGrid.SetCurrentItem(itemSupply);
                }
            });
        }

        #endregion

        #region SelectedControlChanged

        private void _tabGroup_SelectedControlChanged(object sender, EventArgs e)
        {
            if (_tabGroup.SelectedControl == null)
                return;

            ActionHelper.Execute(() =>
            {
                plotPanel.Visible = supplyPanel.Visible = notePanel.Visible = false;

                // On cache les legers troubles creés par le curve de 4 pixels.
                _plotBigButton.Width = _supplyBigButton.Width = _noteBigButton.Width = _buttonSize.Width;

                if (_tabGroup.SelectedControl == _plotBigButton)
                {
                    using (new WaitCursor())
                    {
                        plotPanel.Visible = true;
                        plotPanel.BringToFront();
                        _supplyBigButton.TopRightCornerIsCurved = _noteBigButton.TopRightCornerIsCurved = true;
                        _supplyBigButton.BottomRightCornerIsCurved = _noteBigButton.BottomRightCornerIsCurved = true;
                    }
                }
                else
                if (_tabGroup.SelectedControl == _supplyBigButton)
                {
                    using (new WaitCursor())
                    {
                        supplyPanel.Visible = true;
                        supplyPanel.BringToFront();
                        _plotBigButton.TopRightCornerIsCurved = _noteBigButton.TopRightCornerIsCurved = true;
                        _plotBigButton.BottomRightCornerIsCurved = _noteBigButton.BottomRightCornerIsCurved = true;

                        // Faire les vérifications des homologations pour les appros s'il n'y a pas déjà eu.
                        if (!_data.CacheIntervention.ContainsAlertesAppros)
                            _data.CheckAlertesAppros();
                        _supplyDataGrid.SynchronizeCells();
                    }
                }
                else
                if (_tabGroup.SelectedControl == _noteBigButton)
                {
                    using (new WaitCursor())
                    {
                        notePanel.Visible = true;
                        notePanel.BringToFront();
                        _plotBigButton.TopRightCornerIsCurved = _supplyBigButton.TopRightCornerIsCurved = true;
                        _plotBigButton.BottomRightCornerIsCurved = _supplyBigButton.BottomRightCornerIsCurved = true;
                    }
                }

                // On debord de la surface normale de 4 pixels sur la droite pour cacher le curve.
                BigButton button = _tabGroup.SelectedControl as BigButton;
                if (button != null)
                {
                    button.Width += _spacingWidth;
                    button.TopRightCornerIsCurved = button.BottomRightCornerIsCurved = false;
                }


            });
        }

        #endregion

        #region Plot

        private void _plotDataGrid_CellBindingComboBox(object sender, BigDataGrid.BindingEventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                BigDataGridComboBoxCell cell = sender as BigDataGridComboBoxCell;
                InterventionParcelle item =
                    (InterventionParcelle)cell.GetRowItem();
                if (cell.Column.MemberName == "IDTypeSurface")
                {
                    e.DataSource = _data.GetTypesSurface(item);
                }
                else
                if (cell.Column.MemberName == "IDStadeVegetatif")
                {
                    e.DataSource = _data.GetStadesVegetatif(item);
                }
            });
        }

        private void _plotDataGrid_CellChanged(object sender, BigDataGrid.CellChangedEventArgs e)
        {
            if (sender is BigDataGridSelectorCell)
                return;

            ActionHelper.Execute(() =>
                {
                    BigDataGridCell cell = (BigDataGridCell)sender;
                    InterventionParcelle item =
                        (InterventionParcelle)cell.GetRowItem();
                    if (cell.Column.MemberName == "IDTypeSurface")
                    {
                        _data.UpdateSurfaceTravaillee(item);
                        _data.UpdateQuantiteAppros();
                        _plotDataGrid.SynchronizeRow(cell.RowIndex, "SurfaceTravaillee");
                    }
                    else
                        if (cell.Column.MemberName == "SurfaceTravaillee")
                        {
                            _data.UpdateQuantiteAppros();
                        }
                        else
                            if (cell.Column.MemberName == "IDStadeVegetatif")
                            {
                                _data.UpdateStadesVegetatifs(item);
                                _plotDataGrid.SynchronizeColumn(cell.Column);
                            }

                    UpdatePlotFooter();
                    UpdateButtonsState();
                });
        }

        private void _plotAddBigButton_Click(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
                {
                    using (new WaitCursor())
                    {
                        // Ajouter parcelle(s)
                        fParcelleDialogResult result;
                        {
                            object obj = null;
                            DialogResult dr =
                                UIspw.BuilderTypeWithActiveFormsStackEx.ShowDialogEx(fParcelleDialogBuilder.Instance, _data, ref obj);
                            result = (fParcelleDialogResult)obj;
                            if (result != null)
                            {
                                if (!result.CriticallyClosing)
                                    if (dr == DialogResult.OK)
                                    {
                                        _data.AddParcelles(result.Parcelles);
                                        _plotDataGrid.ReSynchronizeCells(true);
                                        UpdatePlotFooter();
                                        UpdateButtonsState();
                                    }
                            }
                        }
                    }
                });
        }

        private void _plotRemoveBigButton_Click(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
                {
                    if (_data.InterventionParcelles.Count == 0)
                        return;

                    List<InterventionParcelle> selectedPlots = ((List<object>)_plotDataGrid.GetSelectedItems()).Cast<InterventionParcelle>().ToList();
                    if (selectedPlots.Count == 0)
                        return;

                    using (new WaitCursor())
                    {
                        if (ConfirmRemovePlots(selectedPlots.Count) != DialogResult.Yes)
                            return;

                        _data.RemoveParcelles(selectedPlots);
                        _plotDataGrid.ReSynchronizeCells(true);
                        UpdatePlotFooter();
                        UpdateButtonsState();
                    }
                });
        }

        #endregion

        #region Supply

        private void _supplyDataGrid_CellBindingComboBox(object sender, BigDataGrid.BindingEventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                BigDataGridComboBoxCell cell = sender as BigDataGridComboBoxCell;
                InterventionAppro item =
                    (InterventionAppro)cell.GetRowItem();
                if (cell.Column.MemberName == "IDCible")
                {
                    List<Cible> cibles = _data.GetCibles(item);
                    _data.UpdateCibleAppro(item, cibles);
                    e.DataSource = cibles;
                }
            });
        }

        private void _supplyDataGrid_CellChanged(object sender, BigDataGrid.CellChangedEventArgs e)
        {
            if (sender is BigDataGridSelectorCell)
                return;

            ActionHelper.Execute(() =>
                {
                    using (new WaitCursor())
                    {
                        List<string> columnsToSynchonize = null;
                        BigDataGridCell cell = (BigDataGridCell)sender;
                        InterventionAppro item = (InterventionAppro)cell.GetRowItem();
                        if (cell.Column.MemberName == "Dose")
                        {
                            _data.UpdateQuantiteAppro(item);
                            _data.CheckAlertesDoseHomologuee(item);
                            columnsToSynchonize = new List<string>
                            {
                                "Quantite"
                            };
                        }
                        else
                            if (cell.Column.MemberName == "Quantite")
                            {
                                _data.UpdateDoseAppro(item);
                                _data.CheckAlertesDoseHomologuee(item);
                                columnsToSynchonize = new List<string>
                                {
                                    "Dose"
                                };
                            }
                            else
                                if (cell.Column.MemberName == "IDCible")
                                {
                                    _data.UpdateDoseHomologuee(item, (string)e.OldValue);
                                    _data.CheckAlertesAppro(item);
                                    columnsToSynchonize = new List<string>
                                {
                                    "NomAppro",
                                    "Dose",
                                    "Quantite"
                                };
                                }

                        if (columnsToSynchonize != null)
                        {
                            if (_data.Db.Preference.ControleAppro)
                                columnsToSynchonize.Add("NonConforme");

                            _supplyDataGrid.SynchronizeRow(cell.RowIndex, columnsToSynchonize.ToArray());
                        }

                        UpdateSupplyFooter();
                        UpdateButtonsState();
                    }
                });
        }

        private void _supplyDataGrid_CellClick(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
                {
                    BigDataGridCell cell = (BigDataGridCell)sender;
                    if (cell.RowIndex != -1 && cell.Column.MemberName == "NonConforme")
                    {
                        using (new WaitCursor())
                        {
                            InterventionAppro item = (InterventionAppro)cell.GetRowItem();
                            // Affichage des alertes
                            ShowAlerteMessage(item);
                        }
                    }
                });
        }

        private void _supplyDataGrid_CellSynchronized(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
                {
                    if (!_data.Db.Preference.ControleAppro)
                        return;

                    BigDataGridCell cell = (BigDataGridCell)sender;
                    List<TypeAlerteSaisie> types = null;
                    switch (cell.Column.MemberName)
                    {
                        case "NomAppro":
                            types = new List<TypeAlerteSaisie>
                            {
                                TypeAlerteSaisie.ApproMelange,
                                TypeAlerteSaisie.ApproHomologation
                            };
                            break;
                        case "Dose":
                        case "Quantite":
                            types = new List<TypeAlerteSaisie>
                            {
                                TypeAlerteSaisie.ApproDoseHomologuee
                            };
                            break;
                        default:
                            return;
                    }

                    InterventionAppro item = (InterventionAppro)cell.GetRowItem();
                    List<AlerteSaisie> alertes = _data.CacheIntervention.GetAlertesAppro(item);
                    if (alertes != null && alertes.Count > 0)
                    {
                        List<TypeAlerteSaisie> localtypesAlertes = alertes.Select(a => a.TypeAlerte).ToList();
                        if (localtypesAlertes.ContainsAny(types))
                        {
                            AppThemeHelper.SetThemeItem<DataGridCellRedTheme>(new Control[] { cell.Control });
                        }
                        else
                        {
                            cell.SetDefaultTheme();
                        }
                    }
                    else
                    {
                        cell.SetDefaultTheme();
                    }
                    cell.UpdateVisual();
                });
        }

        private void _supplyDataGrid_GettingComputedValue(object sender, BigDataGrid.ValueEventArgs e)
        {
            ActionHelper.Execute(() =>
                {
                    BigDataGridCell cell = (BigDataGridCell)sender;
                    if (cell.Column.MemberName == "NonConforme")
                    {
                        InterventionAppro item = (InterventionAppro)cell.GetRowItem();
                        List<AlerteSaisie> alertesAppros = _data.CacheIntervention.GetAlertesAppro(item);
                        e.Value = !(alertesAppros == null || alertesAppros.Count == 0);
                    }
                });
        }

        private void _supplyAddBigButton_Click(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
                {
                    using (new WaitCursor())
                    {
                        // Ajouter appro(s)
                        fIntrantDialogResult result;
                        {
                            object obj = null;
                            DialogResult dr =
                                UIspw.BuilderTypeWithActiveFormsStackEx.ShowDialogEx(fIntrantDialogBuilder.Instance, _data, ref obj);
                            result = (fIntrantDialogResult)obj;
                            if (result != null)
                            {
                                if (!result.CriticallyClosing)
                                {
                                    bool statesChanged = false;
                                    if (result.InterventionApprosChanged)
                                    {
                                        _data.UpdateIntervention();
                                        UpdateBindings();
                                        statesChanged = true;
                                    }
                                    if (dr == DialogResult.OK)
                                    {
                                        _data.AddAppros(result.Appros);
                                        _supplyDataGrid.ReSynchronizeCells(true);
                                        UpdateSupplyFooter();
                                        statesChanged = true;
                                    }
                                    if (statesChanged)
                                        UpdateButtonsState();
                                }
                            }
                        }
                    }
                });
        }

        private void _supplyRemoveBigButton_Click(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
                {
                    if (_data.InterventionAppros.Count == 0)
                        return;

                    List<InterventionAppro> selectedSupplies =
                        ((List<object>)_supplyDataGrid.GetSelectedItems()).Cast<InterventionAppro>().ToList();

                    if (selectedSupplies.Count == 0)
                        return;

                    using (new WaitCursor())
                    {
                        if (ConfirmRemoveSupplies(selectedSupplies.Count) != DialogResult.Yes)
                            return;

                        _data.RemoveAppros(selectedSupplies);
                        _supplyDataGrid.ReSynchronizeCells(true);
                        UpdateSupplyFooter();
                        UpdateButtonsState();
                    }
                });
        }

        #endregion

        #region Top

        private void _dateBigButton_Click(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                Intervention current = _interventionsBindingSource.Current as Intervention;
                if (current == null)
                    return;

                using (new WaitCursor())
                {
                    object result = null;
                    DialogResult dr =
                        UIspw.BuilderTypeWithActiveFormsStackEx.ShowDialogEx(UIspw.fCalendarBuilder.Instance, current.Date, ref result);
                    if (dr == DialogResult.OK)
                    {
                        if (result is DateTime)
                        {
                            current.Date = (DateTime)result;
                            _dateBigText.TextBox.Text = GetFormattedDate(current.Date);

                            if (_tabGroup.SelectedControl == _supplyBigButton)
                            {
                                _data.CheckAlertesHomologation();
                                _supplyDataGrid.SynchronizeCells();
                            }
                            else
                            {
                                _data.CheckAlertesHomologation();
                            }
                        }
                    }

                    UpdateButtonsState();
                }
            });
        }

        private void _dureeText_TextChanged(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                TextBox control = (TextBox)sender;

                int value = 0;
                try
                {
                    // Si resultat a 0 c'est parce que le texte n'est de toutes facons pas acceptable
                    value = int.Parse(control.Text);
                }
                catch
                {
                }

                if (ReferenceEquals(control, _dureeHHText))
                {
                    _data.Intervention.DureeHeures = value;
                    _dureeHHText.Text = value.ToString("0");
                }
                else
                {
                    _data.Intervention.DureeMinutes = value;
                    _dureeMMText.Text = value.ToString("00");
                }

                UpdateButtonsState();
            });
        }

        #endregion

        #region CenterLeft

        private void _operationCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                TypeOperationEnum previousTypeOperation =
                    _data.AppProperties.GetTypeOperation(_data.Db.GetOperation(_data.Intervention.IDOperation));

                Operation current =
                    _operationCombo.SelectedItem as Operation;
                _data.Intervention.IDOperation = current == null ? null : current.ID;

                if (_data.AppProperties is GeofoliaProperties)
                {
                    // On met a jour la surface travaillée
                    _data.ResetTypesSurface(previousTypeOperation);
                    _plotDataGrid.SynchronizeColumns("IDTypeSurface", "SurfaceTravaillee");
                    UpdatePlotFooter();
                }

                UpdateButtonsState();
            });
        }

        #endregion

        #region Right

        private void _delaiEnfouisCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                DelaiEnfouissement current =
                    _delaiEnfouisCombo.SelectedItem as DelaiEnfouissement;
                // La sélection du premier élement vide est en fait la valeur null
                if (ReferenceEquals(current, DelaiEnfouissement.Vide))
                    current = null;
                _data.Intervention.IDDelaiEnfouis = current == null ? null : current.ID;
                UpdateButtonsState();
            });
        }

        private void _modeEnfouisCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                ModeEnfouissement current =
                    _modeEnfouisCombo.SelectedItem as ModeEnfouissement;
                // La sélection du premier élement vide est en fait la valeur null
                if (ReferenceEquals(current, ModeEnfouissement.Vide))
                    current = null;
                _data.Intervention.IDModeEnfouis = current == null ? null : current.ID;
                UpdateButtonsState();
            });
        }

        private void _notesText_TextChanged(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                _data.Intervention.Commentaire = _notesText.Text;
                UpdateButtonsState();
            });
        }

        #endregion

        #endregion

        #region Données

        /// <summary>
        /// Initialise le DataGrid avec les colonnes adéquates.
        /// Charge et lie les données puis relance la synchronisation du DataGrid.
        /// </summary>
        private void BindData()
        {
            Database db = DataCenter.CurrentDb;
            _data = new fInterventionData(db, _interventionsBindingSource);

            // Initialiser les grilles.
            _plotDataGrid.SetColumns(GetPlotDataGridColumns());
            _supplyDataGrid.SetColumns(GetSupplyDataGridColumns());

            _supplyBigButton.InfoControl.Text = _data.AppProperties.ApprosText;
            _supplyMsg.Text = ApplicationResources.Instance.GetString("Intervention.sSupplyAddMessage");

            // Opérations
            _operationCombo.SelectedIndex = -1;
            _operationCombo.Items.Clear();
            _operationCombo.Items.AddRange(db.Operations);
            _operationBigCombo.BLB.NbRows = Math.Min(_operationCombo.Items.Count, _bottomButtons - 1);
            _operationBigCombo.BLB.HaveScrollBar = _operationCombo.Items.Count > _operationBigCombo.BLB.NbRows;
            if (_operationBigCombo.BLB.HaveScrollBar)
            {
                _operationBigCombo.BLB.ScrollBar.ShowNextPreviousPage = true;
                _operationBigCombo.BLB.ScrollBar.ShowNextPreviousRecord = false;
            }
            _operationBigCombo.BLB.ReSynchronizeControls();

            // Modes et délais d'enfouissement
            _modeEnfouisCombo.SelectedIndex = -1;
            _modeEnfouisCombo.Items.Clear();
            _modeEnfouisCombo.Items.AddRange(_data.GetModesEnfouissement());
            _modeEnfouisBigCombo.BLB.NbRows = Math.Min(_modeEnfouisCombo.Items.Count, _bottomButtons - 1);
            _modeEnfouisBigCombo.BLB.HaveScrollBar = _modeEnfouisCombo.Items.Count > _modeEnfouisBigCombo.BLB.NbRows;
            if (_modeEnfouisBigCombo.BLB.HaveScrollBar)
            {
                _modeEnfouisBigCombo.BLB.ScrollBar.ShowNextPreviousPage = true;
                _modeEnfouisBigCombo.BLB.ScrollBar.ShowNextPreviousRecord = false;
            }
            _modeEnfouisBigCombo.BLB.ReSynchronizeControls();

            _delaiEnfouisCombo.SelectedIndex = -1;
            _delaiEnfouisCombo.Items.Clear();
            _delaiEnfouisCombo.Items.AddRange(_data.GetDelaisEnfouissement());
            _delaiEnfouisBigCombo.BLB.NbRows = Math.Min(_delaiEnfouisCombo.Items.Count, _bottomButtons - 1);
            _delaiEnfouisBigCombo.BLB.HaveScrollBar = _delaiEnfouisCombo.Items.Count > _delaiEnfouisBigCombo.BLB.NbRows;
            if (_delaiEnfouisBigCombo.BLB.HaveScrollBar)
            {
                _delaiEnfouisBigCombo.BLB.ScrollBar.ShowNextPreviousPage = true;
                _delaiEnfouisBigCombo.BLB.ScrollBar.ShowNextPreviousRecord = false;
            }
            _delaiEnfouisBigCombo.BLB.ReSynchronizeControls();

            _notesText.MaxLength = _data.AppProperties.InterventionNotesMaxLength;

            // Préparer enregistrement. A faire AVANT le binding.
            _data.AddNew();

            // Lier les données à l'affichage
            UpdateBindings();

            // Résynchroniser les boutons
            UpdateButtonsState();
        }

        /// <summary>
        /// A long press on Paramètres opens the dossier's preferences, which fPreference edits in
        /// place; the alerts of the open intervention are then checked again under them.
        /// </summary>
        private void _paramBigButton_LongClick(object sender, EventArgs e)
        {
            ActionHelper.Execute(() =>
            {
                fPreferenceBuilder.Instance.ShowDialogEx(DataCenter.CurrentDb.Preference);
                _data.CheckAlertesAppros();
                UpdateBindings();
            });
        }

        private void CloseData()
        {
            RaiseControlChanged(false);

            if (_data != null)
            {
                _data.Close();
                _data = null;
            }

            DataCenter.CloseCurrentDb();
        }

        private DialogResult ConfirmDeleteIntervention()
        {
            string localCaption = ApplicationResources.Instance.GetString("Intervention.sDeleteCaption");
            string localMessage = ApplicationResources.Instance.GetString("Intervention.sDeleteQuestion");
            return BigMessageBox.Show(localMessage, localCaption, fConfirm.ResultBarType.YesNo);
        }

        private DialogResult ConfirmSaveIntervention()
        {
            string localCaption = ApplicationResources.Instance.GetString("Intervention.sSaveCaption");
            string localMessage = ApplicationResources.Instance.GetString("Intervention.sSaveQuestion");
            return BigMessageBox.Show(localMessage, localCaption, fConfirm.ResultBarType.YesNo);
        }

        private DialogResult ConfirmRemovePlots(int count)
        {
            string localCaption = ApplicationResources.Instance.GetString("Intervention.sDeleteCaption");
            string localMessage =
                ApplicationResources.Instance.GetString("Intervention.sPlotRemoveQuestion", count);
            return BigMessageBox.Show(localMessage, localCaption, fConfirm.ResultBarType.YesNo);
        }

        private DialogResult ConfirmRemoveSupplies(int count)
        {
            string localCaption = ApplicationResources.Instance.GetString("Intervention.sDeleteCaption");
            string localMessage =
                ApplicationResources.Instance.GetString("Intervention.sSupplyRemoveQuestion", count, _data.AppProperties.ApproText.ToLower());
            return BigMessageBox.Show(localMessage, localCaption, fConfirm.ResultBarType.YesNo);
        }

        private string GetFormattedDate(DateTime date)
        {
            return date.ToString("d");
        }

        // Paramétrer les colonnes de la grille.
        private List<BigDataGridColumn> GetPlotDataGridColumns()
        {
            int localEditionDecimals = 15;
            if (_data != null)
                localEditionDecimals = _data.AppProperties.EditionDecimals;

            List<BigDataGridColumn> localColumnCollection = new List<BigDataGridColumn>();
            localColumnCollection.Add(new BigDataGridSelectorColumn
            {
                Width = 50
            });
            localColumnCollection.Add(new BigDataGridTextBoxColumn
            {
                HeaderText = ApplicationResources.Instance.GetString("Intervention.sPlotHeader"),
                MemberName = "NomParcelle",
                TextAlign = ContentAlignment.TopCenter,
                Width = 190,
                ReadOnly = true
            });
            {
                BigDataGridComboBoxColumn column = new BigDataGridComboBoxColumn
                {
                    HeaderText = ApplicationResources.Instance.GetString("Intervention.sPlotSurfaceTypeHeader"),
                    MemberName = "IDTypeSurface",
                    TextAlign = ContentAlignment.TopCenter,
                    Width = 90,
                    AnchorList = AnchorStyles.Right,
                    ScrollBarButtons = BigDataGrid.ScrollBarButtons.NextPreviousPage,
                    ValueMember = "ID"
                };
                localColumnCollection.Add(column);
            }
            localColumnCollection.Add(new BigDataGridTextBoxColumn
            {
                HeaderText = ApplicationResources.Instance.GetString("Intervention.sPlotSurfaceHeader"),
                MemberName = "SurfaceTravaillee",
                TextAlign = ContentAlignment.TopCenter,
                AllowNull = false,
                DisplayFormat = "0.00",
                EditionFormat = "0." + new string('#', localEditionDecimals),
                DecimalMaxLength = localEditionDecimals,
                Width = 90,
                AllowNegative = false
            });
            localColumnCollection.Add(new BigDataGridTextBoxColumn
            {
                HeaderText = ApplicationResources.Instance.GetString("Intervention.sPlotUnitHeader"),
                MemberName = "NomUnite",
                TextAlign = ContentAlignment.TopCenter,
                Width = 80,
                ReadOnly = true
            });
            localColumnCollection.Add(new BigDataGridComboBoxColumn
            {
                HeaderText = ApplicationResources.Instance.GetString("Intervention.sPlotStageHeader"),
                MemberName = "IDStadeVegetatif",
                TextAlign = ContentAlignment.TopCenter,
                Width = 170,
                AnchorList = AnchorStyles.Left,
                ScrollBarButtons = BigDataGrid.ScrollBarButtons.NextPreviousPage,
                ValueMember = "ID",
                NullValue = StadeVegetatif.Vide.ID
            });

            return localColumnCollection;
        }

        // Paramétrer les colonnes de la grille.
        private List<BigDataGridColumn> GetSupplyDataGridColumns()
        {
            bool localGereCible = false;
            bool localControleAppro = false;
            string localApproText = ApplicationResources.Instance.GetString("Intervention.sSupplyHeader");
            string localUnitSurfaceName = "ha";
            int localEditionDecimals = 15;

            if (_data != null)
            {
                localGereCible = _data.Db.Preference.GereCible;
                localControleAppro = _data.Db.Preference.ControleAppro;
                localApproText = _data.AppProperties.ApproText;
                localUnitSurfaceName = _data.Db.Dossier.NomUniteSurface ?? "ha";
                localEditionDecimals = _data.AppProperties.EditionDecimals;
            }

            List<BigDataGridColumn> localColumnCollection = new List<BigDataGridColumn>();
            localColumnCollection.Add(new BigDataGridSelectorColumn
            {
                Width = 50
            });
            localColumnCollection.Add(new BigDataGridTextBoxColumn
            {
                HeaderText = localApproText,
                MemberName = "NomAppro",
                TextAlign = ContentAlignment.TopCenter,
                Width = localGereCible ? 177 : 260,
                ReadOnly = true
            });
            localColumnCollection.Add(new BigDataGridTextBoxColumn
            {
                HeaderText = ApplicationResources.Instance.GetString("Intervention.sSupplyDoseHeader", localUnitSurfaceName),
                MemberName = "Dose",
                TextAlign = ContentAlignment.TopCenter,
                AllowNull = false,
                DisplayFormat = "0.00",
                EditionFormat = "0." + new string('#', localEditionDecimals),
                DecimalMaxLength = localEditionDecimals,
                Width = localGereCible ? 85 : 105,
                AllowNegative = false
            });
            localColumnCollection.Add(new BigDataGridTextBoxColumn
            {
                HeaderText = ApplicationResources.Instance.GetString("Intervention.sSupplyQuantityHeader"),
                MemberName = "Quantite",
                TextAlign = ContentAlignment.TopCenter,
                AllowNull = false,
                DisplayFormat = "0.00",
                EditionFormat = "0." + new string('#', localEditionDecimals),
                DecimalMaxLength = localEditionDecimals,
                Width = localGereCible ? 85 : 105,
                AllowNegative = false
            });
            localColumnCollection.Add(new BigDataGridTextBoxColumn
            {
                HeaderText = ApplicationResources.Instance.GetString("Intervention.sSupplyUnitHeader"),
                MemberName = "NomUnite",
                TextAlign = ContentAlignment.TopCenter,
                Width = localGereCible ? 80 : 100,
                ReadOnly = true
            });

            if (localGereCible)
            {
                localColumnCollection.Add(new BigDataGridComboBoxColumn
                {
                    HeaderText = ApplicationResources.Instance.GetString("Intervention.sSupplyTargetHeader"),
                    MemberName = "IDCible",
                    TextAlign = ContentAlignment.TopCenter,
                    Width = 140,
                    AnchorList = AnchorStyles.Left,
                    ScrollBarButtons = BigDataGrid.ScrollBarButtons.NextPreviousPage,
                    ValueMember = "ID",
                    NullValue = Cible.Vide.ID
                });
            }

            if (localControleAppro)
            {
                localColumnCollection.Add(new BigDataGridPictureBoxColumn
                {
                    Adapter = new BigDataGridPictureBoxBooleanAdapter(AlphaImage.GetAlphaImageFromApplicationResource("I_EXCLAMATION.png")),
                    HeaderImage = AlphaImage.GetAlphaImageFromApplicationResource("I_OEIL.png"),
                    IsComputed = true,
                    MemberName = "NonConforme",
                    MemberType = typeof(bool),
                    Width = 50
                });
            }
            else
            {
                localColumnCollection[1].Width += 53;
            }

            return localColumnCollection;
        }

        /// <summary>
        /// Permet de mettre a jour les calculs et d'informer l'UI des propriétés calculées.
        /// </summary>
        private void UpdateBindings()
        {
            RaiseControlChanged(false);

            try
            {
                _plotDataGrid.HaveVerticalScrollBar = BigDataGrid.Visibility.Auto;
                _plotDataGrid.ShowEmptyRows = false;
                _supplyDataGrid.HaveVerticalScrollBar = BigDataGrid.Visibility.Auto;
                _supplyDataGrid.ShowEmptyRows = false;

                Intervention current = _data.Intervention;
                if (current == null)
                {
                    _operationCombo.SelectedItem = null;
                    _dateBigText.TextBox.Text = string.Empty;
                    _dureeHHText.Text = string.Empty;
                    _dureeMMText.Text = string.Empty;
                    _plotDataGrid.DataSource = null;
                    _supplyDataGrid.DataSource = null;
                    _modeEnfouisCombo.SelectedItem = null;
                    _delaiEnfouisCombo.SelectedItem = null;
                    _notesText.Text = string.Empty;
                }
                else
                {
                    _operationCombo.SelectedItem = _data.GetOperation();

                    _dateBigText.TextBox.Text = GetFormattedDate(_data.Intervention.Date);

                    if (_data.AppProperties.SupportInterventionDuree)
                    {
                        _dureeHHText.Text = _data.Intervention.DureeHeures.ToString();
                        _dureeMMText.Text = _data.Intervention.DureeMinutes.ToString("00");
                    }

                    if (!_data.CacheIntervention.ContainsAlertesAppros)
                        _data.CheckAlertesAppros();

                    _plotDataGrid.DataSource = _data.InterventionParcelles;
                    _supplyDataGrid.DataSource = _data.InterventionAppros;

                    _modeEnfouisCombo.SelectedItem = _modeEnfouisCombo.Items.Count == 0 ? null :
                        _data.GetModeEnfouissement();
                    _delaiEnfouisCombo.SelectedItem = _delaiEnfouisCombo.Items.Count == 0 ? null :
                        _data.GetDelaiEnfouissement();

                    _notesText.Text = _data.Intervention.Commentaire;
                }

                UpdatePlotFooter();
                UpdateSupplyFooter();
            }
            finally
            {
                RaiseControlChanged(true);
            }
        }

        private void UpdateButtonsState()
        {
            int count = _data.Count;
            int position = _data.Position;

            _previousBigButton.Enabled = position > 0;
            _nextBigButton.Enabled = position < count - 1;

            bool creating = _data.IsCreating;
            bool editing = _data.IsEditing;

            _deleteBigButton.Enabled = editing || !creating && !editing;
            _saveBigButton.Enabled = editing;
            _createBigButton.Enabled = editing || !creating && !editing;
        }

        private void UpdatePlotFooter()
        {
            int count = _data.InterventionParcelles.Count;
            if (count == 0)
            {
                _plotMsg.Text = ApplicationResources.Instance.GetString("Intervention.sPlotAddMessage");
            }
            else
            {
                string msgKey = count == 1 ? "Intervention.sPlotTotal1" : "Intervention.sPlotTotalN";
                float total = _data.GetSurfacesTravaillees(2);
                string unit = _data.Db.Dossier.NomUniteSurface;
                _plotMsg.Text = ApplicationResources.Instance.GetString(msgKey, count, total, unit);
            }
        }

        private void UpdateSupplyFooter()
        {
            bool hasSupply = _data.HasSupply;
            if (!hasSupply)
            {
                _supplyMsg.Text = ApplicationResources.Instance.GetString("Intervention.sSupplyAddMessage", _data.AppProperties.ApprosText.ToLower());
            }
            _supplyMsg.Visible = !hasSupply;

            bool hasOrganicFertilizer = _data.HasOrganicFertilizer;
            _modeEnfouisLabel.Visible = hasOrganicFertilizer;
            _modeEnfouisBigCombo.Visible = hasOrganicFertilizer;
            _delaiEnfouisLabel.Visible = hasOrganicFertilizer;
            _delaiEnfouisBigCombo.Visible = hasOrganicFertilizer;
        }

        #endregion

        #region Designer

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel plotPanel;
        private System.Windows.Forms.Panel tabPanel;
        private System.Windows.Forms.Panel notePanel;
        private System.Windows.Forms.Panel supplyPanel;
        private System.Windows.Forms.Panel topCenterPanel;
        private System.Windows.Forms.BindingSource _interventionsBindingSource;
        private System.Windows.Forms.TextBox _dureeHHText;
        private System.Windows.Forms.Label _supplyMsg;
        private System.Windows.Forms.Label _plotMsg;
        private System.Windows.Forms.Label _operationLabel;
        private System.Windows.Forms.Label _modeEnfouisLabel;
        private System.Windows.Forms.Label _delaiEnfouisLabel;
        private System.Windows.Forms.TextBox _dureeMMText;
        private System.Windows.Forms.Label _dateLabel;
        private System.Windows.Forms.Label _dureeLabel;
        private System.Windows.Forms.Label _heuresLabel;
        private System.Windows.Forms.TextBox _notesText;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabPanel = new System.Windows.Forms.Panel();
            this.notePanel = new System.Windows.Forms.Panel();
            this._notesText = new System.Windows.Forms.TextBox();
            this.plotPanel = new System.Windows.Forms.Panel();
            this._plotMsg = new System.Windows.Forms.Label();
            this.supplyPanel = new System.Windows.Forms.Panel();
            this._delaiEnfouisLabel = new System.Windows.Forms.Label();
            this._modeEnfouisLabel = new System.Windows.Forms.Label();
            this._supplyMsg = new System.Windows.Forms.Label();
            this._operationLabel = new System.Windows.Forms.Label();
            this._dureeMMText = new System.Windows.Forms.TextBox();
            this._dateLabel = new System.Windows.Forms.Label();
            this._dureeLabel = new System.Windows.Forms.Label();
            this._heuresLabel = new System.Windows.Forms.Label();
            this.topCenterPanel = new System.Windows.Forms.Panel();
            this._dureeHHText = new System.Windows.Forms.TextBox();
            this._interventionsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.tabPanel.SuspendLayout();
            this.notePanel.SuspendLayout();
            this.plotPanel.SuspendLayout();
            this.supplyPanel.SuspendLayout();
            this.topCenterPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._interventionsBindingSource)).BeginInit();
            this.SuspendLayout();
            // tabPanel
            this.tabPanel.Controls.Add(this.notePanel);
            this.tabPanel.Controls.Add(this.plotPanel);
            this.tabPanel.Controls.Add(this.supplyPanel);
            this.tabPanel.Location = new System.Drawing.Point(104, 112);
            this.tabPanel.Name = "tabPanel";
            this.tabPanel.Size = new System.Drawing.Size(496, 400);
            // notePanel
            this.notePanel.Controls.Add(this._notesText);
            this.notePanel.Location = new System.Drawing.Point(304, 112);
            this.notePanel.Name = "notePanel";
            this.notePanel.Size = new System.Drawing.Size(176, 176);
            // _notesText
            this._notesText.Location = new System.Drawing.Point(16, 16);
            this._notesText.Multiline = true;
            this._notesText.Name = "_notesText";
            this._notesText.Size = new System.Drawing.Size(100, 23);
            this._notesText.TabIndex = 1;
            this._notesText.Visible = false;
            // plotPanel
            this.plotPanel.Controls.Add(this._plotMsg);
            this.plotPanel.Location = new System.Drawing.Point(16, 16);
            this.plotPanel.Name = "plotPanel";
            this.plotPanel.Size = new System.Drawing.Size(176, 176);
            // _plotMsg
            this._plotMsg.Location = new System.Drawing.Point(24, 24);
            this._plotMsg.Name = "_plotMsg";
            this._plotMsg.Size = new System.Drawing.Size(136, 20);
            this._plotMsg.Text = "Message parcelle";
            // supplyPanel
            this.supplyPanel.Controls.Add(this._delaiEnfouisLabel);
            this.supplyPanel.Controls.Add(this._modeEnfouisLabel);
            this.supplyPanel.Controls.Add(this._supplyMsg);
            this.supplyPanel.Location = new System.Drawing.Point(16, 208);
            this.supplyPanel.Name = "supplyPanel";
            this.supplyPanel.Size = new System.Drawing.Size(272, 176);
            // _delaiEnfouisLabel
            this._delaiEnfouisLabel.Location = new System.Drawing.Point(16, 112);
            this._delaiEnfouisLabel.Name = "_delaiEnfouisLabel";
            this._delaiEnfouisLabel.Size = new System.Drawing.Size(168, 32);
            this._delaiEnfouisLabel.Text = "Délai d'enfouissement";
            this._delaiEnfouisLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // _modeEnfouisLabel
            this._modeEnfouisLabel.Location = new System.Drawing.Point(16, 64);
            this._modeEnfouisLabel.Name = "_modeEnfouisLabel";
            this._modeEnfouisLabel.Size = new System.Drawing.Size(168, 32);
            this._modeEnfouisLabel.Text = "Mode d'enfouissement";
            this._modeEnfouisLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // _supplyMsg
            this._supplyMsg.Location = new System.Drawing.Point(24, 24);
            this._supplyMsg.Name = "_supplyMsg";
            this._supplyMsg.Size = new System.Drawing.Size(136, 20);
            this._supplyMsg.Text = "Message appro";
            // _operationLabel
            this._operationLabel.Location = new System.Drawing.Point(8, 40);
            this._operationLabel.Name = "_operationLabel";
            this._operationLabel.Size = new System.Drawing.Size(112, 20);
            this._operationLabel.Text = "Opération";
            this._operationLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // _dureeMMText
            this._dureeMMText.Location = new System.Drawing.Point(120, 8);
            this._dureeMMText.Name = "_dureeMMText";
            this._dureeMMText.Size = new System.Drawing.Size(100, 23);
            this._dureeMMText.TabIndex = 1;
            this._dureeMMText.Visible = false;
            // _dateLabel
            this._dateLabel.Location = new System.Drawing.Point(64, 64);
            this._dateLabel.Name = "_dateLabel";
            this._dateLabel.Size = new System.Drawing.Size(56, 20);
            this._dateLabel.Text = "Date";
            this._dateLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // _dureeLabel
            this._dureeLabel.Location = new System.Drawing.Point(136, 64);
            this._dureeLabel.Name = "_dureeLabel";
            this._dureeLabel.Size = new System.Drawing.Size(80, 20);
            this._dureeLabel.Text = "Durée";
            this._dureeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this._dureeLabel.Visible = false;
            // _heuresLabel
            this._heuresLabel.Location = new System.Drawing.Point(224, 64);
            this._heuresLabel.Name = "_heuresLabel";
            this._heuresLabel.Size = new System.Drawing.Size(24, 20);
            this._heuresLabel.Text = "h";
            this._heuresLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this._heuresLabel.Visible = false;
            // topCenterPanel
            this.topCenterPanel.Controls.Add(this._heuresLabel);
            this.topCenterPanel.Controls.Add(this._dureeLabel);
            this.topCenterPanel.Controls.Add(this._dateLabel);
            this.topCenterPanel.Controls.Add(this._dureeMMText);
            this.topCenterPanel.Controls.Add(this._operationLabel);
            this.topCenterPanel.Controls.Add(this._dureeHHText);
            this.topCenterPanel.Location = new System.Drawing.Point(104, 8);
            this.topCenterPanel.Name = "topCenterPanel";
            this.topCenterPanel.Size = new System.Drawing.Size(496, 88);
            // _dureeHHText
            this._dureeHHText.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this._dureeHHText.Location = new System.Drawing.Point(8, 8);
            this._dureeHHText.Name = "_dureeHHText";
            this._dureeHHText.Size = new System.Drawing.Size(100, 22);
            this._dureeHHText.TabIndex = 0;
            this._dureeHHText.Visible = false;
            // _interventionsBindingSource
            this._interventionsBindingSource.Sort = "";
            // fIntervention
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(706, 538);
            this.ControlBox = false;
            this.Controls.Add(this.topCenterPanel);
            this.Controls.Add(this.tabPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fIntervention";
            this.Text = "fIntervention";
            this.tabPanel.ResumeLayout(false);
            this.notePanel.ResumeLayout(false);
            this.plotPanel.ResumeLayout(false);
            this.supplyPanel.ResumeLayout(false);
            this.topCenterPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._interventionsBindingSource)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
