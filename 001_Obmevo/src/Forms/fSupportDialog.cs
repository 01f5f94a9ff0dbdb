/*
 * Shows a full-screen support dialog with four maintenance actions on dossier databases: back up
 * the current one to the USB key for support, restore it from that key, restore its first rescue
 * copy, or delete one chosen dossier's database. The constructor builds the designer controls,
 * sizes the form to full screen, creates and lays out the action buttons, and only then wires
 * their click handlers. Every handler returns at once when Program.Temporised is set, which
 * BuilderChannel_Closing does. Otherwise the handler runs its work through ActionHelper.Execute
 * under a wait cursor and then calls UpdateControlsState, which BuilderChannel_Signal also calls,
 * to refresh the title and the enabled buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using UIspw;
using UIspw.Theme;

using Lanlavik;
using Lanlavik.Windows.Forms;

using Obmevo.Data;
using Obmevo.Utils;
using AppContext = Obmevo.Utils.AppContext;

using Dravator.Framework;
using Dravator.Framework.Drawing;
using Dravator.Framework.Windows.Forms;

namespace Obmevo.Forms
{
	[BuilderRegister]
	public class fSupportDialog : Isa360Form
	{
		#region Constantes

		/// <summary>
		/// Inset in pixels on each side of the client panel, so the form's own border-themed
		/// background shows as a frame around it.
		/// </summary>
		private const int _dialogBorderWidth = 2;
		#endregion

		#region Champs

		private IContainer components;
		/// <summary>
		/// Parent of every visible control; InitializeMyComponent replaces its designer location
		/// and size.
		/// </summary>
		private Panel _clientPanel;
		private Label _infoLabel;
		private BigTitleBar _titleBar;
		private BigResultBarOk _resultBar;
		/// <summary>
		/// The four action buttons are created in InitializeClientPanel, not by the designer, so
		/// they stay null until InitializeMyComponent has run.
		/// </summary>
		private BigButton _restoreRescue;
		private BigButton _restoreSupport;
		private BigButton _sendSupport;
		private BigButton _deleteData;
		#endregion

		#region Constructeurs

		public fSupportDialog() : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
			// Must precede InitializeMyComponent, because the panel size comes from this.Width and
			// this.Height and the layout uses percentages of that panel.
			ControlsSizeHelper.MakeFullScreen(this);

			// Creates the buttons; the Click subscriptions below would hit null fields if moved
			// above this call.
			InitializeMyComponent();

			// Evènement des boutons
			_restoreRescue.Click += this._restoreRescue_Click;
			_restoreSupport.Click += this._restoreSupport_Click;
			_sendSupport.Click += this._sendSupport_Click;
			_deleteData.Click += this._deleteData_Click;
        }
		#endregion

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Placement and text set here are provisional: the panel is repositioned and resized, and
		/// the label's height and text are replaced, in InitializeMyComponent.
		/// </summary>
		private void InitializeComponent()
		{
			this._clientPanel = new System.Windows.Forms.Panel();
			this._infoLabel = new System.Windows.Forms.Label();
			this._clientPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _clientPanel
			// 
			this._clientPanel.Controls.Add(this._infoLabel);
			this._clientPanel.Location = new System.Drawing.Point(23, 35);
			this._clientPanel.Name = "_clientPanel";
			this._clientPanel.Size = new System.Drawing.Size(592, 384);
			// 
			// _infoLabel
			// 
			this._infoLabel.Location = new System.Drawing.Point(208, 96);
			this._infoLabel.Name = "_infoLabel";
			this._infoLabel.Size = new System.Drawing.Size(100, 20);
			this._infoLabel.Text = "label1";
			this._infoLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// fSupportDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.ControlBox = false;
			this.Controls.Add(this._clientPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "fSupportDialog";
			this.Text = "fSupportDialog";
			this._clientPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Méthodes protected

		/// <summary>
		/// After this runs, all four click handlers return without doing anything; the closing
		/// itself is never cancelled.
		/// </summary>
		protected override void BuilderChannel_Closing(object sender, CancelEventArgs e)
		{
			Program.Temporised = true;
		}
		/// <summary>
		/// Refreshes the title and buttons, then puts the cursor back to the default.
		/// </summary>
		protected override void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e)
		{
			UpdateControlsState();
			Cursor.Current = Cursors.Default;
		}
		/// <summary>
		/// Setting DialogResult on a form shown with ShowDialog closes it, reporting Cancel.
		/// </summary>
		public override void CloseCritically()
		{
			this.DialogResult = DialogResult.Cancel;
		}
		#endregion

		#region Evènements

		/// <summary>
		/// The dialog lists every dossier; deletion goes ahead only on OK with a non-null result
		/// holding exactly one dossier, and zero or several selections end silently.
		/// </summary>
		private void _deleteData_Click(object sender, EventArgs e)
		{
			if (Program.Temporised) {
				return;
			}
			ActionHelper.Execute(delegate {
				using (new UIspw.WaitCursor())
				{
					object dataUpdateResult;
					DialogResult result;

					dataUpdateResult = null;
					// Starts as null so that a dialog that never sets the ref value counts as no
					// selection.
					result = fDossierDialogBuilder.ShowDialogDelete(Obmevo.Data.DataCenter.Dossiers, ref dataUpdateResult);

					if (result == DialogResult.OK && dataUpdateResult != null) {
						List<Dossier> dossierSelectionnes;
						Dossier dossier;

						dossierSelectionnes = (List<Dossier>)dataUpdateResult;

						// un seul dossier peut être supprimé
						if (dossierSelectionnes.Count == 1) {
							// on relie le dossier au bon radical, car le dossier peut être dans un radical différent mais avec le même nom
							dossier = dossierSelectionnes[0];
							if (MsgHelper.ConfirmDeleteDb(dossier.Nom) == DialogResult.Yes) {
								// Uses the selected dossier's own radical and ID, so the deleted
								// database need not be the current dossier's.
								DataCenter.DeleteDb(dossier.RadicalAppliPC, dossier.ID);

								// Refreshes the buttons before the success message, so the enabled
								// state already matches the database removal.
								this.UpdateControlsState();

								MsgHelper.ShowDeleteDbSuccess(dossier.Nom);
							}
						}
					}
				}
			});
		}
		/// <summary>
		/// Restores the first entry BddInfo.GetInfos returns for the current dossier's database
		/// folder; the confirmation shows that entry's date.
		/// </summary>
		private void _restoreRescue_Click(object sender, EventArgs e)
		{
			if (Program.Temporised) {
				return;
			}
			ActionHelper.Execute(delegate {
				using (new UIspw.WaitCursor()) {
					Dossier dossier;
					string rescueDirPath;
					BddInfo rescueBddInfo;

					// Récupération des infos nécessaires
					dossier = DataCenter.CurrentDossier;
					rescueDirPath = DataCenter.BuildDbPath(dossier.RadicalAppliPC, dossier.ID);

					// Récupère les infos de la 1ere base de secours
					rescueBddInfo = BddInfo.GetInfos(rescueDirPath).FirstOrDefault();

					// Aucun fichier de secours ?
					if (rescueBddInfo == null) {
						// No entry in the folder: only a message is shown and nothing is restored.
						MsgHelper.ShowRestoreRescueDbNotFound();
					} else if (MsgHelper.ConfirmRestoreRescueDb(rescueBddInfo.Date) == DialogResult.Yes) {
						DataCenter.RestoreDb(dossier.RadicalAppliPC, dossier.ID, rescueBddInfo.Filename);

						this.UpdateControlsState();

						MsgHelper.ShowRestoreRescueDbSuccess(rescueBddInfo.Date);
					}
				}
			});
		}
		/// <summary>
		/// Looks for the current dossier's support file in the USB key restore folder, after
		/// checking the key's folder tree.
		/// </summary>
		private void _restoreSupport_Click(object sender, EventArgs e)
		{
			if (Program.Temporised) {
				return;
			}
			ActionHelper.Execute(delegate {
				using (new UIspw.WaitCursor()) {
					Dossier dossier;
					string ifoDirPath;
					BddInfo ifoBddInfo;

					// Vérifie l'accès à la clé usb
					AppContext.Instance.CheckUsbKeyTree();

					// Récupération des infos nécessaires
					dossier = DataCenter.CurrentDossier;
					// The USB key restore folder is read only after CheckUsbKeyTree has run.
					ifoDirPath = AppContext.Instance.UsbKeyRestoreDbPath;

					// Récupère les infos de la 1ere base
					ifoBddInfo = BddInfo.GetSupportInfo(ifoDirPath, dossier.RadicalAppliPC, dossier.ID);

					// Aucun fichier support ?
					if (ifoBddInfo == null) {
						// No support file for this radical and ID: only a message is shown.
						MsgHelper.ShowRestoreSupportDbNotFound();
					} else if (MsgHelper.ConfirmRestoreSupportDb(dossier.Nom) == DialogResult.Yes) {
						DataCenter.RestoreDb(dossier.RadicalAppliPC, dossier.ID, ifoBddInfo.Filename);

						this.UpdateControlsState();

						MsgHelper.ShowRestoreSupportDbSuccess(dossier.Nom);
					}
				}
			});
		}
		/// <summary>
		/// Backs up with no confirmation prompt, once the USB key folder tree has been checked.
		/// </summary>
		private void _sendSupport_Click(object sender, EventArgs e)
		{
			if (Program.Temporised) {
				return;
			}
			ActionHelper.Execute(delegate {
				using (new UIspw.WaitCursor()) {
					Dossier dossier;

					// Vérifie l'accès à la clé usb
					AppContext.Instance.CheckUsbKeyTree();

					// Sauvegarde la base
					dossier = DataCenter.CurrentDossier;
					// DateTime.Now is passed along with the radical and ID for this backup.
					DataCenter.BackupSupportDb(dossier.RadicalAppliPC, dossier.ID, DateTime.Now);

					this.UpdateControlsState();

					MsgHelper.ShowBackupSupportDbSuccess(dossier.Nom);
				}
			});
		}
		#endregion

		#region Private

		/// <summary>
		/// Order matters: the panel must be sized before the percentage layout reads it, and themes
		/// are applied last because _titleBar only exists after InitializeClientPanel.
		/// </summary>
		private void InitializeMyComponent()
		{
			// Se met dans son panel client plus petit pour simuler une bordure
			_clientPanel.Location = new Point(_dialogBorderWidth, _dialogBorderWidth);
			// For a 1024×768 form the panel becomes 1020×764 at (2, 2).
			_clientPanel.Size = new Size(this.Width - _dialogBorderWidth * 2, this.Height - _dialogBorderWidth * 2);

			// Initialisation des controles
			this.InitializeClientPanel(_clientPanel);

			// Initialise les thèmes
			this.InitializeTheme();
		}
		/// <summary>
		/// The four buttons form a two-by-two grid, although each layout pass lists only two of
		/// them: the horizontal pass places the top row and the vertical pass the left column, and
		/// the others copy position and size.
		/// </summary>
		private void InitializeClientPanel(Control parent)
		{
			// Titre
			_titleBar = new BigTitleBar();
			parent.Controls.Add(_titleBar);

			// Bandeau années service et dossiers (en bas)
			_resultBar = new BigResultBarOk();
			parent.Controls.Add(_resultBar);

			// Texte en gros
			_infoLabel.Height = 30;
			_infoLabel.TextAlign = ContentAlignment.TopCenter;
			// Replaces the designer placeholder text with the resource string.
			_infoLabel.Text = ApplicationResources.Instance.GetString("SupportDialog.sInfo");

			// Boutons d'actions
			_sendSupport = new BigButton(null, null, null, parent, BigControlBase.VisibleElementsEnum.Info);
			_sendSupport.InfoControl.Text = ApplicationResources.Instance.GetString("SupportDialog.sSendSupport");
			_restoreSupport = new BigButton(null, null, null, parent, BigControlBase.VisibleElementsEnum.Info);
			_restoreSupport.InfoControl.Text = ApplicationResources.Instance.GetString("SupportDialog.sRestoreSupport");
			_restoreRescue = new BigButton(null, null, null, parent, BigControlBase.VisibleElementsEnum.Info);
			_restoreRescue.InfoControl.Text = ApplicationResources.Instance.GetString("SupportDialog.sRestoreRescue");
			_deleteData = new BigButton(null, null, null, parent, BigControlBase.VisibleElementsEnum.Info);
			_deleteData.InfoControl.Text = ApplicationResources.Instance.GetString("SupportDialog.sDeleteData");

			BigButton[] bigButtons = new BigButton[] { _sendSupport, _restoreSupport, _restoreRescue, _deleteData };
			// The cast through object makes the InfoControl of each button be used as a Label
			// here.
			foreach (BigButton bigButton in bigButtons) {
				((Label)(object)bigButton.InfoControl).TextAlign = ContentAlignment.TopCenter;
				bigButton.IsToggle = false;
				bigButton.CurveWidth = 20;
			}

			// Taille les controles
			ControlsSizeHelper.SetPercentOfParentSize(_titleBar, 100, 0);
			ControlsSizeHelper.SetPercentOfScreenSize(_titleBar, 0, 7.5);
			ControlsSizeHelper.SetPercentOfParentSize(_resultBar, 100, 0);
			ControlsSizeHelper.SetPercentOfParentSize(_infoLabel, 80, 0);
			ControlsSizeHelper.MagnetToParent(_infoLabel, ControlsSizeHelper.MagneticAlign.Centered);

			List<Control> controls = new List<Control>();
			List<double> pourcentages = new List<double>();

			// Met les 2 boutons du haut au centre horizontalement
			controls.Add(new LayoutSeparator(parent, 1, 1));
			pourcentages.Add(100);
			controls.Add(_sendSupport);
			pourcentages.Add(30);
			controls.Add(new LayoutSeparator(parent, 1, 1));
			pourcentages.Add(10);
			controls.Add(_restoreSupport);
			pourcentages.Add(30);
			controls.Add(new LayoutSeparator(parent, 1, 1));
			pourcentages.Add(100);
			ControlsSizeHelper.LayoutHorizontally(controls, pourcentages);
			// The second row copies the first row's columns and width, so the grid stays aligned.
			_restoreRescue.Left = _sendSupport.Left;
			_deleteData.Left = _restoreSupport.Left;
			_restoreRescue.Width = _deleteData.Width = _sendSupport.Width;

			// The lists are reused for the vertical pass and must be emptied, or the horizontal
			// entries would be laid out again.
			controls.Clear();
			pourcentages.Clear();

			// Assemble toutes les zones verticalement
			controls.Add(_titleBar);
			pourcentages.Add(0);
			controls.Add(new LayoutSeparator(parent, 1, 1));
			pourcentages.Add(100);

			controls.Add(_infoLabel);
			pourcentages.Add(0);
			controls.Add(new LayoutSeparator(parent, 1, 1));
			pourcentages.Add(100);

			controls.Add(_sendSupport);
			pourcentages.Add(25);
			controls.Add(new LayoutSeparator(parent, 1, 1));
			pourcentages.Add(100);

			controls.Add(_restoreRescue);
			pourcentages.Add(25);
			controls.Add(new LayoutSeparator(parent, 1, 1));
			pourcentages.Add(100);

			controls.Add(_resultBar);
			pourcentages.Add(0);

			ControlsSizeHelper.LayoutVertically(controls, pourcentages);
			// The right column copies the left column's rows and height.
			_restoreSupport.Top = _sendSupport.Top;
			_deleteData.Top = _restoreRescue.Top;
			_restoreSupport.Height = _deleteData.Height = _sendSupport.Height;
		}
		/// <summary>
		/// The form gets the border theme and the panel the form theme, so the two-pixel gap shows
		/// as a border.
		/// </summary>
		private void InitializeTheme()
		{
			// Pour faire une bordure autour du dialog
			AppThemeHelper.SetThemeItem<FormDialogBorderTheme>(this);

			AppThemeHelper.SetThemeItem<FormTheme>(_clientPanel);
			AppThemeHelper.SetThemeItem<TitleBarTheme>(_titleBar);
			AppThemeHelper.SetThemeItem<LabelTheme>(_infoLabel);
		}
		/// <summary>
		/// Every button except the rescue one follows DataCenter.IsDbExists; the rescue one is
		/// enabled only when, in addition, GetInfos finds an entry for the current dossier.
		/// Example: database present and an empty rescue folder give send, restore support and
		/// delete enabled, rescue disabled.
		/// </summary>
		private void UpdateControlsState()
		{
			Dossier currentDossier;
			String dossierName;

			currentDossier = DataCenter.CurrentDossier;
			// Without a current dossier the title is built with an empty name and the rescue check
			// is skipped.
			dossierName = currentDossier != null ? currentDossier.Nom : String.Empty;

			// Titre = nom du dossier
			_titleBar.Text = ApplicationResources.Instance.GetString("SupportDialog.sTitle", dossierName);

			// Détermine si des fichiers de secours existent
			bool IsExiste=false;

			if (currentDossier != null) {
				String bddDirPath;
				BddInfo rescueBddInfo;

				// Récupère les infos de la supposée base de secours correspond au dossier
				bddDirPath = DataCenter.BuildDbPath(currentDossier.RadicalAppliPC, currentDossier.ID);
				rescueBddInfo = BddInfo.GetInfos(bddDirPath).FirstOrDefault();

				IsExiste = (rescueBddInfo != null);
			}

			bool isDbExists = DataCenter.IsDbExists;
			_sendSupport.Enabled = isDbExists;
			_restoreSupport.Enabled = isDbExists;
			// Stays false whenever no database exists, even if a rescue entry was found.
			_restoreRescue.Enabled = isDbExists ? IsExiste : false;

			// on peut effacer une base que si la même base soit existé
			_deleteData.Enabled = isDbExists;
		}
		#endregion
	}
}
