/*
 * A full-screen settings dialog that lets the user pick a dossier and shows its product, version,
 * last synchronisation and hotline, with buttons for synchronisation, lost-key recovery, support
 * tools, help and closing. The constructor first creates the designer panels and labels, then goes
 * full screen, then builds the code-created controls and lays them out against the new size. Only
 * after that are the events wired. BuilderChannel_Signal fills the combo and the labels.
 * BuilderChannel_Closing returns the selected dossier as the channel result and sets
 * Program.Temporised, which makes every button handler return at once from then on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lanlavik.Windows.Forms;
using Dravator.Forms;
using Lanlavik;
using Dravator.Framework;
using Dravator.Framework.Drawing;
using Dravator.Framework.Windows.Forms;
using Obmevo.Data;
using Obmevo.Utils;
using AppContext = Obmevo.Utils.AppContext;
using UIspw;
using UIspw.Theme;

namespace Obmevo.Forms
{
    /// <summary>
    /// Driven through a BuilderChannel: the signal's data is the dossier to preselect, and on
    /// closing the selected dossier becomes the channel's Result.
    /// </summary>
    [BuilderRegister]
    public class fParamDialog : Isa360Form
    {
        #region Fields

        /// <summary>
        /// Gap in pixels kept on every side of _clientPanel. InitializeMyComponent offsets the
        /// panel by this value and shrinks its width and height by twice it.
        /// </summary>
        private const int _dialogBorderWidth = 2;

        /// <summary>
        /// These controls are created in code by InitializeClientPanel and InitializeBottomPanel,
        /// not by InitializeComponent, so they stay null until InitializeMyComponent has run.
        /// </summary>
        private BigTitleBar _titleBar;
        /// <summary>
        /// The plain ComboBox that holds the Dossier items. Every selection read in this form comes
        /// from its SelectedItem, and _dataBigCombo wraps it for display.
        /// </summary>
        private ComboBox _dataCombo;
        private BigComboBox _dataBigCombo;
        private BigButton _synchroButton;
        private BigButton _keyLostButton;
        private BigButton _supportButton;
        private BigButton _helpButton;
        private BigButton _backButton;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Created by InitializeComponent. Their designer positions and sizes are overwritten by
        /// the layout code in InitializeClientPanel.
        /// </summary>
        private Panel _clientPanel;
        private Panel _bottomPanel;
        private Label _hotlineLabel;
        private Label _synchroLabel;
        private Label _versionLabel;
        private Label _dataLabel;

        #endregion Fields

        #region Public methods

        /// <summary>
        /// ctor.
        /// </summary>
        public fParamDialog() {
            // Required designer variable.
            this.InitializeComponent();

            // Plein écran.
            this.MakeFullScreen();

            // Init fenêtre.
            this.InitializeMyComponent();

            // Abonnement événements.
            _dataCombo.SelectedIndexChanged += new EventHandler(this._dataCombo_SelectedIndexChanged);
            // The buttons only exist once InitializeMyComponent has returned, so these
            // subscriptions must stay after that call.
            _synchroButton.Click += new EventHandler(this._synchroButton_Click);
            _keyLostButton.Click += new EventHandler(this._keyLostButton_Click);
            _supportButton.Click += new EventHandler(this._supportButton_Click);
            _helpButton.Click += new EventHandler(this._helpButton_Click);
            _backButton.Click += new EventHandler(this._backButton_Click);

            // Pour que la combo-liste des dossiers se referme quand on clique en dehors
            BigComboBoxEx.CollapseAllOnControlClick(this);
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>Appelé lors de la fermeture de l'écran</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void BuilderChannel_Closing(object sender, CancelEventArgs e) {
            // The sender is expected to be the BuilderChannel that opened this form; any other
            // sender makes the cast throw.
            var channel = (BuilderChannel)sender;
            // The "as" cast yields null when nothing is selected, so the caller can receive a null
            // Result.
            channel.Result = _dataCombo.SelectedItem as Dossier;

            // The wait cursor stays on until BuilderChannel_Signal puts back the default cursor.
            Cursor.Current = Cursors.WaitCursor;

            // Once this flag is set, every button handler below returns immediately, so clicks
            // that arrive after closing has begun are ignored.
            Program.Temporised = true;
        }

        /// <summary>Signal fermant cette fenêtre</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e) {
            // Actualise les dossiers
            BindDossiers(DataCenter.Dossiers, e.Data as Dossier);
            // This refreshes the labels even when BindDossiers selects nothing, for example when
            // the passed dossier is null or not in the list. In that case UpdateInfos fills the
            // captions with null values.
            UpdateInfos();

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// ferme la feuille de manière critique.
        /// </summary>
        public override void CloseCritically() {
            // Setting DialogResult on a modal form closes it, so this ends the dialog with Cancel
            // without running any handler.
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Also fires when BindDossiers resets SelectedIndex to -1, in which case
        /// DataCenter.CurrentDossier becomes null until an item is selected again.
        /// </summary>
        private void _dataCombo_SelectedIndexChanged(object sender, EventArgs e) {
            // changement de base
            ActionHelper.Execute(delegate {
                // Applique les changements.
                DataCenter.CurrentDossier = _dataCombo.SelectedItem as Dossier;

                // Synchro infos
                this.UpdateInfos();
            });
        }

        /// <summary>
        /// Checks the key contents, then runs synchronisation for DataCenter.CurrentDossier, then
        /// closes with OK. DialogResult is set outside the using block, so the wait cursor is
        /// released before the form closes.
        /// </summary>
        private void _synchroButton_Click(object sender, EventArgs e) {
            // Déjà traité ?
            if (Program.Temporised) return;

            // demande une synchro
            ActionHelper.Execute(delegate {
                using (new WaitCursor()) {
                    // Vérifie le contenu de la clé.
                    AppContext.Instance.CheckUsbKeyTree();

                    // Synchro du dossier.
                    fSynchroDialogBuilder.ShowDialogSynchronize(DataCenter.CurrentDossier);
                }

                // Ferme.
                DialogResult = DialogResult.OK;
            });
        }

        /// <summary>
        /// Closes with OK. The chosen dossier is still handed back by BuilderChannel_Closing.
        /// </summary>
        private void _backButton_Click(object sender, EventArgs e) {
            // Déjà traité ?
            if (Program.Temporised) return;

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Help is shown modally and this dialog stays open afterwards.
        /// </summary>
        private void _helpButton_Click(object sender, EventArgs e) {
            // Déjà traité ?
            if (Program.Temporised) return;

            // Lance l'aide
            ActionHelper.Execute(delegate {
                using (new WaitCursor()) {
                    fHelpBuilder.Instance.ShowDialogEx(true);
                }
            });
        }

        /// <summary>
        /// Looks up rescue data for the current dossier in its database path, built from
        /// RadicalAppliPC and ID. It lets the user pick one entry, exports that entry's file and
        /// closes with OK.
        /// </summary>
        private void _keyLostButton_Click(object sender, EventArgs e) {
            // Déjà traité ?
            if (Program.Temporised) return;

            ActionHelper.Execute(() => {
                using (new WaitCursor()) {
                    // Vérifie le contenu de la clé.
                    AppContext.Instance.CheckUsbKeyTree();

                    // Dossier courant.
                    var dos = DataCenter.CurrentDossier;

                    // Recherche données.
                    var path = DataCenter.BuildDbPath(dos.RadicalAppliPC, dos.ID);
                    var infos = PbiInfo.GetInfos(path);
                    // With no rescue data, a message is shown and the dialog stays open.
                    if (infos == null || infos.Count == 0) {
                        MsgHelper.ShowSynchroRescueNotFound();
                        return;
                    }

                    // Boîte dialogue.
                    object selectedInfo = null;
                    // selectedInfo is passed by ref so the dialog can return the chosen entry
                    // alongside its DialogResult.
                    var dr = fClePerdueDialogBuilder.Instance.ShowDialogEx(infos, ref selectedInfo);

                    // Importe les données.
                    if (dr == DialogResult.OK) {
                        // If the returned object is not a PbiInfo, nothing is exported and the
                        // dialog stays open even after OK.
                        var afr = selectedInfo as PbiInfo;
                        if (afr != null) {
                            DataCenter.ExportPbi(afr.Filename);

                            // Affiche confirmation.
                            MsgHelper.ShowSynchroRescueSuccess();

                            // Ferme.
                            DialogResult = DialogResult.OK;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The support tools open only if the SAV dialog returns OK. The dossier list is then read
        /// again because it is rebuilt after those tools close.
        /// </summary>
        private void _supportButton_Click(object sender, EventArgs e) {
            // Déjà traité ?
            if (Program.Temporised) return;

            ActionHelper.Execute(delegate {
                using (new WaitCursor()) {
                    // VSA pour activation de l'outil SAV
                    var dr = fSAVDialogBuilder.Instance.ShowDialogEx(true);
                    if (dr == DialogResult.OK) {

                        // Lance les outils de l'assistance
                        fSupportDialogBuilder.Instance.ShowDialogEx(true);

                        // Recherche les dossiers.
                        var dossiers = DataCenter.Dossiers;
                        // With no dossier left there is nothing to choose, so the dialog closes
                        // with Cancel.
                        if (dossiers.Count == 0) {
                            this.DialogResult = DialogResult.Cancel;
                        }
                        else {
                            // Rebinding keeps the current dossier selected when it is still in the
                            // list.
                            BindDossiers(dossiers, DataCenter.CurrentDossier);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sorting by Nom produces a new list, so the caller's list is left in its original order.
        /// </summary>
        private void BindDossiers(List<Dossier> dossiers, Dossier dossier) {
            // Tri par nom
            dossiers = dossiers.OrderBy(d => d.Nom).ToList();

            // Combo-liste.
            _dataCombo.SelectedIndex = -1;
            _dataCombo.Items.Clear();
            _dataCombo.Items.AddRange(dossiers);

            // The drop-down shows at most four rows and adds a scroll bar only when there are more
            // dossiers than rows. For example, 6 dossiers give 4 rows with a scroll bar, 3 give 3
            // rows with none, and 0 give 0 rows.
            _dataBigCombo.BLB.NbRows = Math.Min(dossiers.Count, 4);
            _dataBigCombo.BLB.HaveScrollBar = dossiers.Count > _dataBigCombo.BLB.NbRows;
            if (_dataBigCombo.BLB.HaveScrollBar) {
                // With a scroll bar, only page-by-page buttons are shown, not record-by-record
                // ones.
                _dataBigCombo.BLB.ScrollBar.ShowNextPreviousPage = true;
                _dataBigCombo.BLB.ScrollBar.ShowNextPreviousRecord = false;
            }
            // Called after NbRows and the scroll-bar settings change, so the list box rebuilds its
            // controls with the new values.
            _dataBigCombo.BLB.ReSynchronizeControls();

            BigComboBoxEx.AdjustElementsWidth(_dataBigCombo);
            // The dossier is matched with Equals and then selected. Selecting it raises
            // SelectedIndexChanged, which updates DataCenter.CurrentDossier.
            if (dossier != null && dossiers.Exists(d => d.Equals(dossier))) {
                this._dataCombo.SelectedItem = dossier;
            }
        }

        /// <summary>
        /// The order matters here. InitializeClientPanel sizes _bottomPanel, and
        /// InitializeBottomPanel then sizes its buttons as percentages of that panel. The theme
        /// comes last because it refers to buttons created by both steps.
        /// </summary>
        private void InitializeMyComponent()
        {

            // _clientPanel
            this._clientPanel.Location = new Point(_dialogBorderWidth, _dialogBorderWidth);
            // For a form W pixels wide, the panel starts at x = 2 and is W - 4 wide, leaving the
            // border visible on both sides.
            this._clientPanel.Size = new Size(this.Width - 2 * _dialogBorderWidth, this.Height - 2 * _dialogBorderWidth);

            // Createurs
            this.InitializeClientPanel(this._clientPanel);
            this.InitializeBottomPanel(this._bottomPanel);

            // Theming
            this.InitializeTheme();
        }

        private void InitializeBottomPanel(Control parent)
        {
            // _keyLostButton
            this._keyLostButton = new BigButton(
                                    AlphaImage.GetAlphaImageFromApplicationResource("I_CLE_PERDU.png"),
                                    AlphaImage.GetAlphaImageFromApplicationResource("I_CLE_PERDU.png"),
                                    null,
                                    parent
                                  );
            // Each caption comes from application resources, so the visible text is decided
            // outside this file.
            this._keyLostButton.InfoControl.Text = ApplicationResources.Instance.GetString("ParamDialog.sKeyButton");

            // _supportButton
            this._supportButton = new BigButton(
                                    AlphaImage.GetAlphaImageFromApplicationResource("I_MAINTENANCE.png"),
                                    AlphaImage.GetAlphaImageFromApplicationResource("I_MAINTENANCE.png"),
                                    null,
                                    parent
                                  );
            this._supportButton.InfoControl.Text = ApplicationResources.Instance.GetString("ParamDialog.sSupportButton");

            // _helpButton
            this._helpButton = new BigButton(
                                    AlphaImage.GetAlphaImageFromApplicationResource("I_AIDE.png"),
                                    AlphaImage.GetAlphaImageFromApplicationResource("I_AIDE.png"),
                                    null,
                                    parent
                                  );
            this._helpButton.InfoControl.Text = ApplicationResources.Instance.GetString("ParamDialog.sHelpButton");

            // _backButton
            this._backButton = new BigButton(
                                    AlphaImage.GetAlphaImageFromApplicationResource("I_PORTE.png"),
                                    AlphaImage.GetAlphaImageFromApplicationResource("I_PORTE_I.png"),
                                    null,
                                    parent
                                  );
            this._backButton.InfoControl.Text = ApplicationResources.Instance.GetString("ParamDialog.sCloseButton");

            // Caractéristiques communes
            foreach (BigButton button in new BigButton[] { _keyLostButton, _supportButton, _helpButton, _backButton } ) {
                // The same settings apply to all four buttons: captions aligned top-centre, and
                // each button 15% of the bottom panel's width and 86% of its height, centred on
                // the panel.
                button.InputControlAnchor = AnchorStyles.Top;
                button.InputControlPercentSize = 67;
                ((Label)button.InfoControl).TextAlign = ContentAlignment.TopCenter;
                button.SetPercentOfParentSize(15, 86);
                button.MagnetToParent(ControlsSizeHelper.MagneticAlign.xyCenter);
            }

            // Layout horizontal.
            var ctls = new List<Control>();
            // The row alternates separators and buttons: five separators with weight 100 each and
            // four buttons with weight 0. The buttons keep their own widths and the separators
            // share the free space between and around them.
            var percents = new List<double>();
            var sep = new LayoutSeparator(parent, 1, 1);
            ctls.Add(sep);
            percents.Add(100);
            ctls.Add(this._keyLostButton);
            percents.Add(0);
            sep = new LayoutSeparator(parent, 1, 1);
            ctls.Add(sep);
            percents.Add(100);
            ctls.Add(this._supportButton);
            percents.Add(0);
            sep = new LayoutSeparator(parent, 1, 1);
            ctls.Add(sep);
            percents.Add(100);
            ctls.Add(this._helpButton);
            percents.Add(0);
            sep = new LayoutSeparator(parent, 1, 1);
            ctls.Add(sep);
            percents.Add(100);
            ctls.Add(this._backButton);
            percents.Add(0);
            sep = new LayoutSeparator(parent, 1, 1);
            ctls.Add(sep);
            percents.Add(100);
            ControlsSizeHelper.LayoutHorizontally(ctls, percents);

        }

        /// <summary>
        /// Builds the title bar, the data caption with its big combo, the synchronise button and a
        /// white line above the bottom panel. It then places the four info labels in a column under
        /// the data caption.
        /// </summary>
        private void InitializeClientPanel(Control parent)
        {
            // Title bar container bottom print.
            this._titleBar = new BigTitleBar();
            this._titleBar.Text = ApplicationResources.Instance.GetString("ParamDialog.sTitle");
            parent.Controls.Add(this._titleBar);

            // _dataLabel, __versionLabel, _synchroLabel
            this._dataLabel.Height = 30;
            // A trailing space is appended after the resource text of the caption.
            this._dataLabel.Text = ApplicationResources.Instance.GetString("ParamDialog.sDataCaption") + " ";

            // _dataCombo
            this._dataCombo = new ComboBox();
            // The BigComboBox wraps _dataCombo, so both fields refer to the same list and
            // selection.
            this._dataBigCombo = new BigComboBox(this._dataCombo, parent, AnchorStyles.Bottom, true);
            ((Label)this._dataBigCombo.InfoControl).TextAlign = ContentAlignment.TopCenter;
            this._dataBigCombo.CurveStyle = CurvedPanel.CurveStyleEnum.NoCurve;
            this._dataBigCombo.IsInputSquaredRatio = true;
            this._dataBigCombo.BLB.CurveStyle = CurvedPanel.CurveStyleEnum.NoCurve;
            this._dataBigCombo.BLB.MaxLinesInCaption = 2;
            // The combo is 35% of the client panel's width.
            this._dataBigCombo.SetPercentOfParentSize(35, 0);

            // _synchroButton
            this._synchroButton = new BigButton(
                                    AlphaImage.GetAlphaImageFromApplicationResource("I_SYNCHRO.png"),
                                    AlphaImage.GetAlphaImageFromApplicationResource("I_SYNCHRO.png"),
                                    null,
                                    parent
                                  );
            this._synchroButton.InfoControl.Text = ApplicationResources.Instance.GetString("ParamDialog.sSynchroButton");
            ((Label)this._synchroButton.InfoControl).TextAlign = ContentAlignment.TopCenter;
            this._synchroButton.InputControlAnchor = AnchorStyles.Top;
            // The synchronise button is 30% of the client panel in both width and height.
            this._synchroButton.SetPercentOfParentSize(30, 30);

            // Ligne horizontale en bas des infos.
            var ligneLabel = new Label() {
                BackColor = Color.White,
                Height = 3
            };
            // A 3-pixel white line, placed by the vertical layout just above the bottom panel.
            parent.Controls.Add(ligneLabel);

            /// sizes
            this._versionLabel.Height = 30;
            this._synchroLabel.Height = 30;
            this._hotlineLabel.Height = 30;
            // The title bar spans the full width, and its height is 7.5% of the screen rather than
            // of the panel.
            this._titleBar.SetPercentOfParentSize(100, 0);
            this._titleBar.SetPercentOfScreenSize(0, 7.50);
            // The bottom panel must be sized here, before InitializeBottomPanel lays out its
            // buttons from this size.
            this._bottomPanel.SetPercentOfParentSize(100, 20);

            /// placements
            // Les left et width sont donnes pour le fun.
            this._bottomPanel.Left = 0;
            ligneLabel.Left = 0;
            // The line takes the bottom panel's width, which was set just above.
            ligneLabel.Width = this._bottomPanel.Width;

            // Layout vertical.
            var ctls = new List<Control>();
            // Vertical stack: title bar, separator, synchronise button, separator, white line,
            // bottom panel. Only the two separators have weight 100, so they take up the free
            // height.
            var percents = new List<double>();

            ctls.Add(this._titleBar);
            percents.Add(0);

            var sep = new LayoutSeparator(parent, 1, 1);
            ctls.Add(sep);
            percents.Add(100);     // 100% signifie "en haut, ajuste entre les deux controles"

            ctls.Add(this._synchroButton);
            percents.Add(0);

            sep = new LayoutSeparator(parent, 1, 1);
            ctls.Add(sep);
            percents.Add(100);     // 100% signifie "en haut, ajuste entre les deux controles"

            ctls.Add(ligneLabel);
            percents.Add(0);

            ctls.Add(this._bottomPanel);
            percents.Add(0);

            ControlsSizeHelper.LayoutVertically(ctls, percents);

            // Layout horizontal.
            ctls.Clear();
            // The lists are reused for a second, horizontal pass. The vertical pass has already
            // set the tops.
            percents.Clear();

            // _synchroButton is in both passes: the vertical pass gives it its top and this row
            // gives it its left.
            sep = new LayoutSeparator(parent, 1, 1);
            ctls.Add(sep);
            percents.Add(100);

            ctls.Add(this._dataLabel);
            percents.Add(0);

            ctls.Add(this._dataBigCombo);
            percents.Add(0);

            sep = new LayoutSeparator(parent, 1, 1);
            ctls.Add(sep);
            percents.Add(100);     // 100% signifie "en haut, ajuste entre les deux controles"

            ctls.Add(this._synchroButton);
            percents.Add(0);

            sep = new LayoutSeparator(parent, 1, 1);
            ctls.Add(sep);
            percents.Add(100);     // 100% signifie "en haut, ajuste entre les deux controles"


            ControlsSizeHelper.LayoutHorizontally(ctls, percents);


            // Auto magnet.
            this._versionLabel.Left = this._synchroLabel.Left = this._hotlineLabel.Left = this._dataLabel.Left;
            // The info labels span from the data caption's left edge to the combo's right edge.
            // For example, a caption at 40 and a combo from 60 to 300 give a width of 260.
            this._versionLabel.Width = this._synchroLabel.Width = this._hotlineLabel.Width 
                                            = this._dataBigCombo.Left + this._dataBigCombo.Width - this._dataLabel.Left;

            // The combo takes the synchronise button's top, which was set by the vertical pass, so
            // the two sit on one line.
            this._dataBigCombo.Top = this._synchroButton.Top;

            // The caption is centred on the combo, so this must follow the combo's final
            // placement.
            this._dataLabel.MagnetAtoB(this._dataBigCombo, ControlsSizeHelper.MagneticAlign.xyCenter);
            // Each label sits two label-heights below the previous one. With heights of 30, a
            // caption at top 100 puts the labels at 160, 220 and 280.
            this._versionLabel.Top = this._dataLabel.Top + 2 * this._dataLabel.Height;
            this._synchroLabel.Top = this._versionLabel.Top + 2 * this._versionLabel.Height;
            this._hotlineLabel.Top = this._synchroLabel.Top + 2 * this._synchroLabel.Height;
        }

        private void InitializeTheme()
        {
            // Le fond global assure un peu de lien graphique, en particulier ici où les fonds sont tous à 0,0,0
            AppThemeHelper.SetThemeItem<FormDialogBorderTheme>(this);
            // Four labels receive the same banner label theme.
            AppThemeHelper.SetThemeItem<LateralBannerTheme>(this._clientPanel, this._bottomPanel);
            AppThemeHelper.SetThemeItem<TitleBarTheme>(this._titleBar);
            AppThemeHelper.SetThemeItem<LabelOnBannerTheme>(this._dataLabel, this._versionLabel, this._synchroLabel, this._hotlineLabel);

            // Each bottom button, its InfoPanel and its InputPanel receive the same three theme
            // ids, so all four buttons are styled alike.
            var at = AppThemeManager.Instance;
            at.SetThemeItem(this._keyLostButton, -520);
            at.SetThemeItem(this._keyLostButton.InfoPanel, -521);
            at.SetThemeItem(this._keyLostButton.InputPanel, -522);
            at.SetThemeItem(this._supportButton, -520);
            at.SetThemeItem(this._supportButton.InfoPanel, -521);
            at.SetThemeItem(this._supportButton.InputPanel, -522);
            at.SetThemeItem(this._helpButton, -520);
            at.SetThemeItem(this._helpButton.InfoPanel, -521);
            at.SetThemeItem(this._helpButton.InputPanel, -522);
            at.SetThemeItem(this._backButton, -520);
            at.SetThemeItem(this._backButton.InfoPanel, -521);
            at.SetThemeItem(this._backButton.InputPanel, -522);
        }

        /// <summary>
        /// Reads the dossier from the combo's selection rather than from DataCenter.CurrentDossier.
        /// With no selection, all four values stay null and are still passed to the captions.
        /// </summary>
        private void UpdateInfos() {
            string dosProduit = null, dosVersion = null, synchro = null, p350 = null;

            var dos = _dataCombo.SelectedItem as Dossier;
            if (dos != null) {
                // Produit
                var ap = Obmevo.Data.AppProperties.Get(dos.RadicalAppliPC);
                dosProduit = ap.LocalizedName;

                // Version
                dosVersion = dos.VersionAppliPC;

                // Synchro
                var path = Obmevo.Data.DataCenter.BuildDbPath(dos.RadicalAppliPC, dos.ID);

                var infos = Obmevo.Data.PbiInfo.GetInfos(path);
                // Only the first entry is shown, as text from its ToString. With no entry, the "no
                // synchro" resource text is shown instead.
                var info = infos.FirstOrDefault();
                if (info != null) {
                    var fi = info;
                    synchro = fi.ToString();
                }
                else {
                    synchro = ApplicationResources.Instance.GetString("ParamDialog.sNoSynchro");
                }

                // Hotline
                p350 = ap.HotlineNumber;
            }

            // Affichage
            _versionLabel.Text = ApplicationResources.Instance.GetString("ParamDialog.sVersionCaption", dosProduit, dosVersion);
            // Each caption is a resource format string filled with the values gathered above.
            _synchroLabel.Text = ApplicationResources.Instance.GetString("ParamDialog.sSynchroCaption", synchro);
            _hotlineLabel.Text = ApplicationResources.Instance.GetString("ParamDialog.sHotlineCaption", p350);
        }
        #endregion Private methods

        #region  Clean up

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The components container is disposed only on an explicit Dispose, not from a
            // finalizer.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // The base form always disposes its own resources, whichever way it was called.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this._clientPanel = new System.Windows.Forms.Panel();
            this._hotlineLabel = new System.Windows.Forms.Label();
            this._synchroLabel = new System.Windows.Forms.Label();
            this._versionLabel = new System.Windows.Forms.Label();
            this._dataLabel = new System.Windows.Forms.Label();
            this._bottomPanel = new System.Windows.Forms.Panel();
            this._clientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _clientPanel
            // 
            this._clientPanel.Controls.Add(this._hotlineLabel);
            this._clientPanel.Controls.Add(this._synchroLabel);
            this._clientPanel.Controls.Add(this._versionLabel);
            this._clientPanel.Controls.Add(this._dataLabel);
            this._clientPanel.Controls.Add(this._bottomPanel);
            this._clientPanel.Location = new System.Drawing.Point(23, 35);
            this._clientPanel.Name = "_clientPanel";
            this._clientPanel.Size = new System.Drawing.Size(592, 384);
            // 
            // _hotlineLabel
            // 
            this._hotlineLabel.Location = new System.Drawing.Point(24, 160);
            this._hotlineLabel.Name = "_hotlineLabel";
            this._hotlineLabel.Size = new System.Drawing.Size(384, 20);
            this._hotlineLabel.Text = "label4";
            // 
            // _synchroLabel
            // 
            this._synchroLabel.Location = new System.Drawing.Point(24, 120);
            this._synchroLabel.Name = "_synchroLabel";
            this._synchroLabel.Size = new System.Drawing.Size(384, 20);
            this._synchroLabel.Text = "label3";
            // 
            // _versionLabel
            // 
            this._versionLabel.Location = new System.Drawing.Point(24, 80);
            this._versionLabel.Name = "_versionLabel";
            this._versionLabel.Size = new System.Drawing.Size(384, 20);
            this._versionLabel.Text = "label2";
            // 
            // _dataLabel
            // 
            this._dataLabel.Location = new System.Drawing.Point(24, 40);
            this._dataLabel.Name = "_dataLabel";
            this._dataLabel.Size = new System.Drawing.Size(208, 20);
            this._dataLabel.Text = "label1";
            // 
            // _bottomPanel
            // 
            this._bottomPanel.Location = new System.Drawing.Point(24, 232);
            this._bottomPanel.Name = "_bottomPanel";
            this._bottomPanel.Size = new System.Drawing.Size(544, 128);
            // 
            // fParamDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.Controls.Add(this._clientPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fParamDialog";
            this.Text = "fParamDialog";
            this._clientPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code

        #endregion
    }
}
