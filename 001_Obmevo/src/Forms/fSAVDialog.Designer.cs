namespace Obmevo.Forms
{
    partial class fSAVDialog
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this._clientPanel = new System.Windows.Forms.Panel();
            this._keyText = new System.Windows.Forms.TextBox();
            this._clientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _clientPanel
            // 
            this._clientPanel.Controls.Add(this._keyText);
            this._clientPanel.Location = new System.Drawing.Point(23, 35);
            this._clientPanel.Name = "_clientPanel";
            this._clientPanel.Size = new System.Drawing.Size(592, 384);
            // 
            // _keyText
            // 
            this._keyText.Location = new System.Drawing.Point(24, 16);
            this._keyText.Name = "_keyText";
            this._keyText.Size = new System.Drawing.Size(100, 23);
            this._keyText.TabIndex = 0;
            // 
            // fSAVDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.Controls.Add(this._clientPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fSAVDialog";
            this.Text = "fSAVDialog";
            this._clientPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel _clientPanel;
        private System.Windows.Forms.TextBox _keyText;
    }
}
