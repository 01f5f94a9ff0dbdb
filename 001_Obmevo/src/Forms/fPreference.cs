/*
 * Edits a Preference object received through the builder channel. The Signal override stores the
 * object, and BindData copies its values onto six checkboxes and two combos. The change handlers
 * are then attached, so each later click or selection writes straight back into that object. The
 * close button returns OK unless Program.Temporised is set, and CloseCritically returns Cancel.
 * The designer code never wires the change handlers; only RaiseChanged(true) does, so the controls
 * write nothing until a Preference has arrived.
 */
using System;
using System.Windows.Forms;
using Obmevo.Data;
using Lanlavik.Windows.Forms;
using UIspw;

namespace Obmevo.Forms
{
    /// <summary>
    /// Description résumée de fPreference.
    /// </summary>
    [BuilderRegisterAttribute()]
    public class fPreference : Isa360Form
    {
        /// <summary>
        /// Set by BuilderChannel_Signal; the click and selection handlers write into this object
        /// and are only attached once it is set.
        /// </summary>
        private Preference _preference = null;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox chkHomologation;
        private System.Windows.Forms.CheckBox chkMelange;
        private System.Windows.Forms.CheckBox chkDoseHomologuee;
        private System.Windows.Forms.ComboBox cboHomologation;
        private System.Windows.Forms.ComboBox cboMelange;
        private System.Windows.Forms.CheckBox chkDoseParCible;
        private System.Windows.Forms.CheckBox chkGereCible;
        private System.Windows.Forms.Button btnFermer;
        private System.Windows.Forms.CheckBox chkAfficheApprosMasques;

        #region Gestion de la création de la feuille
        public fPreference()
        {
            //
            // Requis pour la prise en charge du Concepteur Windows Forms
            //
            InitializeComponent();

            Dravator.Framework.Windows.Forms.ControlsSizeHelper.MakeFullScreen(this);

            // Remplissage des combo
            cboHomologation.Items.Clear();
            // Both combos get the same value list, so the values set in BindData must be among
            // these items for a selection to show.
            ComboBoxEx.AddRange(cboHomologation.Items, Mivimex.EnumClass<String, PreferenceAffichage>.Values);
            cboMelange.Items.Clear();
            ComboBoxEx.AddRange(cboMelange.Items, Mivimex.EnumClass<String, PreferenceAffichage>.Values);
        }

        /// <summary>
        /// Surcharge de l'événement Signal
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e)
        {
            // e.Data must be a Preference, or the cast throws before BindData runs; a later Signal
            // rebinds the form to the new object.
            _preference = (Preference)e.Data;
            BindData();
        }

        public override void CloseCritically()
        {
            // Cancel marks a critical close, distinct from the OK returned by the close button.
            this.DialogResult = DialogResult.Cancel; // Cancel = fermeture critique
        }
        #endregion

        #region Gestion des événements issus de la feuille

        /// <summary>
        /// Chargement des données
        /// </summary>
        private void BindData()
        {
            // Detaching first stops SelectedIndexChanged from firing while SelectedItem is set
            // below and writing the values back. It also stops a second Signal from attaching the
            // handlers twice, since removing a handler that is not attached does nothing.
            RaiseChanged(false);
            try
            {
                this.chkHomologation.Checked = _preference.ControleHomologation;
                this.cboHomologation.SelectedItem = _preference.TypeAffichageHomologation;
                this.chkMelange.Checked = _preference.ControleMelange;
                this.cboMelange.SelectedItem = _preference.TypeAffichageMelange;
                this.chkDoseHomologuee.Checked = _preference.ControleDose;
                this.chkDoseParCible.Checked = _preference.DoseParCible;
                this.chkGereCible.Checked = _preference.GereCible;
                this.chkAfficheApprosMasques.Checked = _preference.AfficheApproMasque;
            }
            finally
            {
                // Done in finally so the handlers are attached again even if reading a Preference
                // property throws.
                RaiseChanged(true);
            }
        }

        /// <summary>
        /// Fonction de supression ou activation des événements de modification
        /// </summary>
        /// <param name="raise"></param>
        private void RaiseChanged(bool raise)
        {
            // New delegates are built on each call, yet -= still removes the earlier ones because
            // delegates with the same target and method compare equal.
            EventHandler checkBoxEvent  = CheckBox_Click;
            EventHandler comboBoxEvent = ComboBox_SelectedIndexChanged;

            if (raise)
            {
                this.chkHomologation.Click += checkBoxEvent;
                this.chkMelange.Click += checkBoxEvent;
                this.chkDoseHomologuee.Click += checkBoxEvent;
                this.chkDoseParCible.Click += checkBoxEvent;
                this.chkGereCible.Click += checkBoxEvent;
                this.chkAfficheApprosMasques.Click += checkBoxEvent;
                this.cboHomologation.SelectedIndexChanged += comboBoxEvent;
                this.cboMelange.SelectedIndexChanged += comboBoxEvent;
            }
            else
            {
                this.chkHomologation.Click -= checkBoxEvent;
                this.chkMelange.Click -= checkBoxEvent;
                this.chkDoseHomologuee.Click -= checkBoxEvent;
                this.chkDoseParCible.Click -= checkBoxEvent;
                this.chkGereCible.Click -= checkBoxEvent;
                this.chkAfficheApprosMasques.Click -= checkBoxEvent;
                this.cboHomologation.SelectedIndexChanged -= comboBoxEvent;
                this.cboMelange.SelectedIndexChanged -= comboBoxEvent;
            }
        }

        /// <summary>
        /// Only sets DialogResult, which lets the form close with OK; the Preference has already
        /// been updated by the handlers.
        /// </summary>
        private void btnFermer_Click(object sender, EventArgs e)
        {
            // While Program.Temporised is true the click is ignored and the form stays open.
            if (Program.Temporised) return;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Evénement générique pour la gestion des CheckBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, EventArgs e)
        {
            // With the default AutoCheck, Checked has already toggled when Click fires, so this
            // reads the new state. The sender's identity then picks the property, and a sender
            // matching none of the six fields changes nothing.
            bool check = ((CheckBox)sender).Checked;
            if (object.ReferenceEquals(sender, this.chkHomologation))
                _preference.ControleHomologation = check;
            else if (object.ReferenceEquals(sender, this.chkMelange))
                _preference.ControleMelange = check;
            else if (object.ReferenceEquals(sender, this.chkDoseHomologuee))
                _preference.ControleDose = check;
            else if (object.ReferenceEquals(sender, this.chkDoseParCible))
                _preference.DoseParCible = check;
            else if (object.ReferenceEquals(sender, this.chkGereCible))
                _preference.GereCible = check;
            else if (object.ReferenceEquals(sender, this.chkAfficheApprosMasques))
                _preference.AfficheApproMasque = check;
        }

        /// <summary>
        /// Evénement générique pour la gestion des ComboBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item is one of the values added in the constructor; sender identity
            // chooses which display-type property receives it.
            PreferenceAffichage typeAffichage = (PreferenceAffichage)((ComboBox)sender).SelectedItem;
            if (object.ReferenceEquals(sender, this.cboHomologation))
                _preference.TypeAffichageHomologation = typeAffichage;
            else if (object.ReferenceEquals(sender, this.cboMelange))
                _preference.TypeAffichageMelange = typeAffichage;
        }
        #endregion

        #region Code généré par le Concepteur Windows Form
        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the controls are released through the
            // base Dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkHomologation = new System.Windows.Forms.CheckBox();
            this.chkMelange = new System.Windows.Forms.CheckBox();
            this.chkDoseHomologuee = new System.Windows.Forms.CheckBox();
            this.cboHomologation = new System.Windows.Forms.ComboBox();
            this.cboMelange = new System.Windows.Forms.ComboBox();
            this.chkDoseParCible = new System.Windows.Forms.CheckBox();
            this.chkGereCible = new System.Windows.Forms.CheckBox();
            this.btnFermer = new System.Windows.Forms.Button();
            this.chkAfficheApprosMasques = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // chkHomologation
            // 
            this.chkHomologation.Location = new System.Drawing.Point(16, 16);
            this.chkHomologation.Name = "chkHomologation";
            this.chkHomologation.Size = new System.Drawing.Size(200, 20);
            this.chkHomologation.TabIndex = 0;
            this.chkHomologation.Text = "Contrôle homologation";
            // 
            // chkMelange
            // 
            this.chkMelange.Location = new System.Drawing.Point(16, 128);
            this.chkMelange.Name = "chkMelange";
            this.chkMelange.Size = new System.Drawing.Size(200, 20);
            this.chkMelange.TabIndex = 1;
            this.chkMelange.Text = "Contrôle mélange";
            // 
            // chkDoseHomologuee
            // 
            this.chkDoseHomologuee.Location = new System.Drawing.Point(16, 224);
            this.chkDoseHomologuee.Name = "chkDoseHomologuee";
            this.chkDoseHomologuee.Size = new System.Drawing.Size(200, 20);
            this.chkDoseHomologuee.TabIndex = 2;
            this.chkDoseHomologuee.Text = "Contrôle dose homologuée";
            // 
            // cboHomologation
            // 
            this.cboHomologation.Location = new System.Drawing.Point(120, 40);
            this.cboHomologation.Name = "cboHomologation";
            this.cboHomologation.Size = new System.Drawing.Size(144, 23);
            this.cboHomologation.TabIndex = 3;
            // 
            // cboMelange
            // 
            this.cboMelange.Location = new System.Drawing.Point(120, 152);
            this.cboMelange.Name = "cboMelange";
            this.cboMelange.Size = new System.Drawing.Size(144, 23);
            this.cboMelange.TabIndex = 4;
            // 
            // chkDoseParCible
            // 
            this.chkDoseParCible.Location = new System.Drawing.Point(16, 256);
            this.chkDoseParCible.Name = "chkDoseParCible";
            this.chkDoseParCible.Size = new System.Drawing.Size(200, 20);
            this.chkDoseParCible.TabIndex = 5;
            this.chkDoseParCible.Text = "Dose par cible";
            // 
            // chkGereCible
            // 
            this.chkGereCible.Location = new System.Drawing.Point(16, 288);
            this.chkGereCible.Name = "chkGereCible";
            this.chkGereCible.Size = new System.Drawing.Size(200, 20);
            this.chkGereCible.TabIndex = 6;
            this.chkGereCible.Text = "Gère cible";
            // 
            // btnFermer
            // 
            this.btnFermer.Location = new System.Drawing.Point(360, 16);
            this.btnFermer.Name = "btnFermer";
            this.btnFermer.Size = new System.Drawing.Size(96, 40);
            this.btnFermer.TabIndex = 7;
            this.btnFermer.Text = "Fermer";
            this.btnFermer.Click += new System.EventHandler(this.btnFermer_Click);
            // 
            // chkAfficheApprosMasques
            // 
            this.chkAfficheApprosMasques.Location = new System.Drawing.Point(16, 320);
            this.chkAfficheApprosMasques.Name = "chkAfficheApprosMasques";
            this.chkAfficheApprosMasques.Size = new System.Drawing.Size(200, 20);
            this.chkAfficheApprosMasques.TabIndex = 8;
            this.chkAfficheApprosMasques.Text = "Affiche appros masqués";
            // 
            // fPreference
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.chkAfficheApprosMasques);
            this.Controls.Add(this.btnFermer);
            this.Controls.Add(this.chkGereCible);
            this.Controls.Add(this.chkDoseParCible);
            this.Controls.Add(this.cboMelange);
            this.Controls.Add(this.cboHomologation);
            this.Controls.Add(this.chkDoseHomologuee);
            this.Controls.Add(this.chkMelange);
            this.Controls.Add(this.chkHomologation);
            this.Name = "fPreference";
            this.Text = "fPreference";
            this.ResumeLayout(false);

        }
        #endregion
    }

    /// <summary>
    /// Builder that the framework uses for fPreference, held as a single shared instance.
    /// </summary>
    internal class fPreferenceBuilder : Dravator.Framework.Windows.Forms.BuilderTypeWithActiveFormsStack
    {
        internal fPreferenceBuilder(Type t)
            : base(t)
        {
        }

        protected override Dravator.Framework.Windows.Forms.BuilderTypeWithActiveFormsStack GetInternalInstance()
        {
            // Returns the shared static instance, which stays null until Instance has been read
            // once.
            return _instance;
        }

        public static fPreferenceBuilder Instance
        {
            // Created on the first read and reused afterwards, so every caller gets the same
            // builder for fPreference.
            get { return _instance ?? (_instance = new fPreferenceBuilder(typeof(fPreference))); }
        }

        private static fPreferenceBuilder _instance = null;
    }
}
