/*
 * Shows a full-screen dialog with up to two toggle buttons, one for each PbiInfo in the list sent
 * through the builder channel's signal, and hands the chosen PbiInfo back as the channel result
 * when the dialog closes with OK. The constructor creates the designer controls, stretches the
 * form to full screen, then fits the client panel inside the border and stacks the title, labels,
 * buttons and result bar vertically. Each signal hides all buttons, clears the selection, stores
 * the list and shows as many buttons as there are entries, at most two. On closing, the selected
 * button's index in _buttons is used as the index into that same stored list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Lanlavik;
using Dravator.Framework.Windows.Forms;
using Obmevo.Data;
using System.ComponentModel;
using Lanlavik.Windows.Forms;
using Dravator.Framework.Drawing;
using UIspw;
using UIspw.Theme;
using System.Drawing;

namespace Obmevo.Forms
{
    [BuilderRegister]
    public class fClePerdueDialog : Isa360Form
    {
        /// <summary>
        /// Margin in pixels kept on every side of the client panel; for example, a 640x480 form
        /// gives a 636x476 panel placed at (2,2).
        /// </summary>
        const int _dialogBorderWidth = 2;

        BigTitleBar _titleBar;
        BigResultBarOk _resultBar;
        /// <summary>
        /// Buttons in creation order; a button's position here is the position of its PbiInfo in
        /// _pbiInfos, which is how a selection is mapped back to data.
        /// </summary>
        List<BigButton> _buttons;
        /// <summary>
        /// Radio group that holds every button, so only one of them can be selected at a time.
        /// </summary>
        BigControlBaseRadioGroup _group;
        /// <summary>
        /// List from the last signal; null when the signal data was not a List&lt;PbiInfo&gt;.
        /// </summary>
        List<PbiInfo> _pbiInfos;

        private IContainer components = null;
        private Panel _clientPanel;
        private Label _helpLabel;
        private Label _infoLabel;

        #region Initialisation et destruction

        //Constructeur.
        public fClePerdueDialog()
        {
            // Designer controls must exist first, because the calls below position _clientPanel
            // and the labels.
            this.InitializeComponent();
            ControlsSizeHelper.MakeFullScreen(this);

            // Runs after MakeFullScreen, so the client panel is sized from the full-screen Width
            // and Height; it also creates _group, which must exist before the handler is attached.
            this.InitializeMyComponent();

            //Evénements.
            _group.SelectedControlChanged += _group_SelectedControlChanged;
        }

        //Méthode appelée pour libérer les ressources allouées pour le contrôle.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }      

        #endregion
    
        #region Implémentation BuilderChannel

        //Méthode appelée lors de la fermeture du formulaire.
        protected override void BuilderChannel_Closing(object sender, CancelEventArgs e)
        {
            // The channel result is only written on OK; any other close leaves it as it was.
            if(DialogResult == DialogResult.OK)
	        {
		        BuilderChannel buildChannel = (BuilderChannel)sender;
		        // Cleared first, so OK with no selection or with an unknown button yields null.
		        buildChannel.Result = null;
                BigButton button = _group.SelectedControl as BigButton;
                if (button != null)
                {
                    int index = _buttons.IndexOf(button);
                    // IndexOf returns -1 for a control that is not one of the dialog's buttons.
                    buildChannel.Result = index != -1 ? _pbiInfos[index] : null;
                }
            }

            // Set on every close, whatever the DialogResult.
            Program.Temporised = true;
        }

        //Traitement du signal.
        protected override void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e)
        {
            // All buttons are hidden and the selection is cleared first, so nothing from the
            // previous signal stays visible or selected.
            _buttons.ForEach(b => b.Visible = false);
            _group.SelectedControl = null;
            _pbiInfos = e.Data as List<PbiInfo>;
            if (_pbiInfos != null)
            {
                // For example, 3 entries and 2 buttons show both buttons; 1 entry shows only the
                // first button and the second stays hidden.
                int count = Math.Min(_pbiInfos.Count, _buttons.Count);

                for (int counter = 0; counter < count; counter++)
                {
                    _buttons[counter].Visible = true;
                    _buttons[counter].InfoControl.Text = _pbiInfos[counter].ToString();
                }
            }

            // The title is rebuilt from the current dossier on every signal.
            UpdateControlsState();
            Cursor.Current = Cursors.Default;
        }

        #endregion

        #region Implémentation Isa360Form

        //Ferme critiquement le formulaire.
        public override void CloseCritically()
        {
            // Cancel makes the closing handler skip writing a result.
            DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region Gestionnaires d'événements

        //Sélection de bouton radio.
        private void _group_SelectedControlChanged(object sender, EventArgs e)
        {
            // OK is enabled only while a button is selected.
            _resultBar.OkButton.Enabled = _group.SelectedControl != null;
        }

        #endregion

        #region Initialisation de l'aspect graphique

        //Initialisation.
        private void InitializeMyComponent()
        {
            _clientPanel.Location = new System.Drawing.Point(_dialogBorderWidth, _dialogBorderWidth);
            // For example, a width of 800 gives a panel width of 800 - 2*2 = 796.
            _clientPanel.Size = new System.Drawing.Size(Width - 2 * _dialogBorderWidth, Height - 2 * _dialogBorderWidth);

            InitializeClientPanel(_clientPanel);
            InitializeTheme();
        }

        //Initialisation du panel client.
        private void InitializeClientPanel(Control parent)
        {
            _titleBar = new BigTitleBar();
            parent.Controls.Add(_titleBar);

            _resultBar = new BigResultBarOkCancel();
            parent.Controls.Add(_resultBar);
            // OK starts disabled, because no button is selected until the user picks one.
            _resultBar.OkButton.Enabled = false;

            _helpLabel.Height = 60;
            _helpLabel.TextAlign = ContentAlignment.TopCenter;
            _helpLabel.Text = ApplicationResources.Instance.GetString("ClePerdueDialog.sHelp");

            _infoLabel.Height = 30;
            _infoLabel.TextAlign = ContentAlignment.TopCenter;
            _infoLabel.Text = ApplicationResources.Instance.GetString("ClePerdueDialog.sInfo");

            _buttons = new List<BigButton>();

            _group = new BigControlBaseRadioGroup();
            // Clicking the selected button again does not unselect it, so OK stays enabled once a
            // choice has been made.
            _group.CanUnselectByClick = false;

            // The dialog always has exactly two buttons; entries beyond the second are never
            // shown.
            for (int i = 0; i < 2; i++)  
            {
                BigButton button = new BigButton((IDrawable)null, (IDrawable)null, null, parent);
                _buttons.Add(button);
                _group.AddControl(button);

                // Toggle buttons are needed for the group to keep a selected state.
                button.IsToggle = true;
                ((Label)button.InfoControl).TextAlign = ContentAlignment.TopCenter;

                // Each button is sized as a percentage of the parent and centred horizontally.
                ControlsSizeHelper.SetPercentOfParentSize(button, 75, 0);
                ControlsSizeHelper.MagnetToParent(button, ControlsSizeHelper.MagneticAlign.HorizontalCenter);
            }

            ControlsSizeHelper.SetPercentOfParentSize(_titleBar, 100, 0);
            ControlsSizeHelper.SetPercentOfScreenSize(_titleBar, 0, 7.5);
            ControlsSizeHelper.SetPercentOfParentSize(_resultBar, 100, 0);

            ControlsSizeHelper.SetPercentOfParentSize(_helpLabel, 80, 0);
            ControlsSizeHelper.SetPercentOfParentSize(_infoLabel, 80, 0);

            ControlsSizeHelper.MagnetToParent(_helpLabel, ControlsSizeHelper.MagneticAlign.HorizontalCenter);
            ControlsSizeHelper.MagnetToParent(_infoLabel, ControlsSizeHelper.MagneticAlign.HorizontalCenter);

            // Parallel lists in top-to-bottom order: the entry at each index of percents belongs
            // to the control at the same index, so additions must stay paired.
            List<Control> controls = new List<Control>();
            List<double> percents = new List<double>();

            //Title bar
            controls.Add(_titleBar);
            percents.Add(0);

            // Separators get 100 and fixed controls get 0 in percents.
            controls.Add(new LayoutSeparator(parent, 1, 1));
            percents.Add(100);

            //Help label
            controls.Add(_helpLabel);
            percents.Add(0);

            controls.Add(new LayoutSeparator(parent, 1, 1));
            percents.Add(100);

            //Info label
            controls.Add(_infoLabel);
            percents.Add(0);

            // Every button is preceded by its own separator.
            foreach (BigButton button in _buttons)
            {
                controls.Add(new LayoutSeparator(parent, 1, 1));
                percents.Add(100);

                controls.Add(button);
                percents.Add(0);
            }

            controls.Add(new LayoutSeparator(parent, 1, 1));
            percents.Add(100);

            //Result bar
            controls.Add(_resultBar);
            percents.Add(0);

            //Layout
            ControlsSizeHelper.LayoutVertically(controls, percents);
        }

        //Initialisation du thème.
        private void InitializeTheme()
        {
            AppThemeHelper.SetThemeItem<FormDialogBorderTheme>(this);

            AppThemeHelper.SetThemeItem<FormTheme>(_clientPanel);
            AppThemeHelper.SetThemeItem<TitleBarTheme>(_titleBar);
            AppThemeHelper.SetThemeItem<LabelTheme>(_helpLabel, _infoLabel);
        }

        //Met à jour l'aspect graphique des contrôles.
        private void UpdateControlsState()
        {
            Dossier dossierCourant = DataCenter.CurrentDossier;
            // With no current dossier, an empty name is formatted into the title.
            string titre = dossierCourant != null ? dossierCourant.Nom : string.Empty;

            _titleBar.Text = ApplicationResources.Instance.GetString("ClePerdueDialog.sTitle", titre);
        }

        #endregion

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Sets placeholder positions and sizes, which InitializeMyComponent and
        /// InitializeClientPanel then override.
        /// </summary>
        private void InitializeComponent()
        {
            this._clientPanel = new System.Windows.Forms.Panel();
            this._helpLabel = new System.Windows.Forms.Label();
            this._infoLabel = new System.Windows.Forms.Label();
            this._clientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _clientPanel
            // 
            this._clientPanel.Controls.Add(this._helpLabel);
            this._clientPanel.Controls.Add(this._infoLabel);
            this._clientPanel.Location = new System.Drawing.Point(23, 35);
            this._clientPanel.Name = "_clientPanel";
            this._clientPanel.Size = new System.Drawing.Size(592, 384);
            // 
            // _helpLabel
            // 
            this._helpLabel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this._helpLabel.Location = new System.Drawing.Point(208, 56);
            this._helpLabel.Name = "_helpLabel";
            this._helpLabel.Size = new System.Drawing.Size(100, 20);
            this._helpLabel.Text = "label1";
            this._helpLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _infoLabel
            // 
            this._infoLabel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this._infoLabel.Location = new System.Drawing.Point(208, 96);
            this._infoLabel.Name = "_infoLabel";
            this._infoLabel.Size = new System.Drawing.Size(100, 20);
            this._infoLabel.Text = "label1";
            this._infoLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // fClePerdueDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.Controls.Add(this._clientPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fClePerdueDialog";
            this.Text = "fClePerdueDialog";
            this._clientPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
