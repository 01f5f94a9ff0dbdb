namespace Obmevo.Forms
{
	partial class fParcelleDialog
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel _clientPanel;
		private System.Windows.Forms.Panel _leftPanel;
		private System.Windows.Forms.Panel _rightPanel;
		private System.Windows.Forms.Label _campagneLabel;
		private System.Windows.Forms.Label _exploitationLabel;
		private System.Windows.Forms.Label _cultureLabel;
		private System.Windows.Forms.Label _selectionLabel;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this._clientPanel = new System.Windows.Forms.Panel();
			this._leftPanel = new System.Windows.Forms.Panel();
			this._exploitationLabel = new System.Windows.Forms.Label();
			this._cultureLabel = new System.Windows.Forms.Label();
			this._campagneLabel = new System.Windows.Forms.Label();
			this._rightPanel = new System.Windows.Forms.Panel();
			this._selectionLabel = new System.Windows.Forms.Label();
			this._clientPanel.SuspendLayout();
			this._leftPanel.SuspendLayout();
			this._rightPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _clientPanel
			// 
			this._clientPanel.Controls.Add(this._leftPanel);
			this._clientPanel.Controls.Add(this._rightPanel);
			this._clientPanel.Location = new System.Drawing.Point(32, 32);
			this._clientPanel.Name = "_clientPanel";
			this._clientPanel.Size = new System.Drawing.Size(592, 384);
			// 
			// _leftPanel
			// 
			this._leftPanel.Controls.Add(this._exploitationLabel);
			this._leftPanel.Controls.Add(this._cultureLabel);
			this._leftPanel.Controls.Add(this._campagneLabel);
			this._leftPanel.Location = new System.Drawing.Point(32, 16);
			this._leftPanel.Name = "_leftPanel";
			this._leftPanel.Size = new System.Drawing.Size(244, 352);
			// 
			// _exploitationLabel
			// 
			this._exploitationLabel.Location = new System.Drawing.Point(40, 144);
			this._exploitationLabel.Name = "_exploitationLabel";
			this._exploitationLabel.Size = new System.Drawing.Size(100, 20);
			this._exploitationLabel.Text = "Exploitations";
			// 
			// _cultureLabel
			// 
			this._cultureLabel.Location = new System.Drawing.Point(40, 96);
			this._cultureLabel.Name = "_cultureLabel";
			this._cultureLabel.Size = new System.Drawing.Size(100, 20);
			this._cultureLabel.Text = "Cultures";
			// 
			// _campagneLabel
			// 
			this._campagneLabel.Location = new System.Drawing.Point(40, 48);
			this._campagneLabel.Name = "_campagneLabel";
			this._campagneLabel.Size = new System.Drawing.Size(100, 20);
			this._campagneLabel.Text = "Campagnes";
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
			this._selectionLabel.Location = new System.Drawing.Point(56, 72);
			this._selectionLabel.Name = "_selectionLabel";
			this._selectionLabel.Size = new System.Drawing.Size(100, 20);
			this._selectionLabel.Text = "Sélection";
			// 
			// fParcelleDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.ControlBox = false;
			this.Controls.Add(this._clientPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "fParcelleDialog";
			this.Text = "Sélection des parcelles";
			this._clientPanel.ResumeLayout(false);
			this._leftPanel.ResumeLayout(false);
			this._rightPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
