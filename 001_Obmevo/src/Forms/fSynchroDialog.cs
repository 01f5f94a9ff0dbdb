/*
 * Shows the progress of a two-step synchronization in a full-screen dialog: an interventions
 * transfer, then a production-factors download, each with a label, a progress bar, a result image
 * and a message label. The caller sends an fSynchroDialogArgs through the builder channel's
 * Signal, which resets both rows, subscribes to both actions and starts the first one present. The
 * interventions completion handler starts the second action when it was not cancelled; otherwise
 * it ends the sequence by enabling OK. On Closing the handlers are detached, the actions aborted
 * and the success flag handed back as the channel result.
 */
using Lanlavik;
using Dravator.Framework.Drawing;
using Dravator.Framework.Windows.Forms;
using Obmevo.Utils;
using Mivimex.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using UIspw;
using UIspw.Theme;

namespace Obmevo.Forms
{

    [Lanlavik.Windows.Forms.BuilderRegister]
    public class fSynchroDialog : Isa360Form
    {
        /// <summary>
        /// Gap in pixels kept between each edge of the form and the client panel.
        /// </summary>
        const int _dialogBorderWidth = 2;
        IContainer components;
        Panel _clientPanel;
        Label _fprodLabel;
        Label _intervLabel;
        ProgressBar _intervBar;
        Label _fprodMsgLabel;
        ProgressBar _fprodBar;
        Label _intervMsgLabel;
        BigTitleBar _titleBar;
        BigResultBarOk _resultBar;
        BigPngPictureBoxSimple _image;
        BigPngPictureBoxSimple _intervImage;
        BigPngPictureBoxSimple _fprodImage;

        /// <summary>
        /// Set by BuilderChannel_Signal and null until then, which AbortActions checks for.
        /// </summary>
        fSynchroDialogArgs _args;
        /// <summary>
        /// Reset on each signal and overwritten by each Completed handler: true when that action
        /// was not cancelled. Returned as the channel result on close.
        /// </summary>
        bool _succeeded;
        /// <summary>
        /// Once CriticallyClosingTreatment sets this, both Completed handlers return at once
        /// without touching any control.
        /// </summary>
        bool _criticallyClosing;

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Disigner Generated Code

        /// <summary>
        /// The panel location and size set here are replaced in InitializeMyComponent, and the
        /// labels and bars are positioned again in InitializeClientPanel.
        /// </summary>
        private void InitializeComponent()
        {
            this._clientPanel = new System.Windows.Forms.Panel();
            this._fprodBar = new System.Windows.Forms.ProgressBar();
            this._fprodMsgLabel = new System.Windows.Forms.Label();
            this._intervBar = new System.Windows.Forms.ProgressBar();
            this._fprodLabel = new System.Windows.Forms.Label();
            this._intervLabel = new System.Windows.Forms.Label();
            this._intervMsgLabel = new System.Windows.Forms.Label();
            this._clientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _clientPanel
            // 
            this._clientPanel.Controls.Add(this._intervMsgLabel);
            this._clientPanel.Controls.Add(this._fprodBar);
            this._clientPanel.Controls.Add(this._fprodMsgLabel);
            this._clientPanel.Controls.Add(this._intervBar);
            this._clientPanel.Controls.Add(this._fprodLabel);
            this._clientPanel.Controls.Add(this._intervLabel);
            this._clientPanel.Location = new System.Drawing.Point(23, 35);
            this._clientPanel.Name = "_clientPanel";
            this._clientPanel.Size = new System.Drawing.Size(592, 384);
            // 
            // _fprodBar
            // 
            this._fprodBar.Location = new System.Drawing.Point(400, 176);
            this._fprodBar.Name = "_fprodBar";
            this._fprodBar.Size = new System.Drawing.Size(164, 20);
            // 
            // _fprodMsgLabel
            // 
            this._fprodMsgLabel.Location = new System.Drawing.Point(144, 216);
            this._fprodMsgLabel.Name = "_fprodMsgLabel";
            this._fprodMsgLabel.Size = new System.Drawing.Size(248, 20);
            this._fprodMsgLabel.Text = "Facteurs de production";
            // 
            // _intervBar
            // 
            this._intervBar.Location = new System.Drawing.Point(400, 96);
            this._intervBar.Name = "_intervBar";
            this._intervBar.Size = new System.Drawing.Size(164, 20);
            // 
            // _fprodLabel
            // 
            this._fprodLabel.Location = new System.Drawing.Point(144, 176);
            this._fprodLabel.Name = "_fprodLabel";
            this._fprodLabel.Size = new System.Drawing.Size(248, 20);
            this._fprodLabel.Text = "Facteurs de production";
            // 
            // _intervLabel
            // 
            this._intervLabel.Location = new System.Drawing.Point(144, 96);
            this._intervLabel.Name = "_intervLabel";
            this._intervLabel.Size = new System.Drawing.Size(248, 20);
            this._intervLabel.Text = "Interventions";
            // 
            // _intervMsgLabel
            // 
            this._intervMsgLabel.Location = new System.Drawing.Point(144, 136);
            this._intervMsgLabel.Name = "_intervMsgLabel";
            this._intervMsgLabel.Size = new System.Drawing.Size(248, 20);
            this._intervMsgLabel.Text = "Interventions";
            // 
            // fSynchroDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this._clientPanel);
            this.Name = "fSynchroDialog";
            this.Text = "fSynchroDialog";
            this._clientPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Disigner Generated Code

        #region Construction

        public fSynchroDialog()
        {
            InitializeComponent();
            // The form must be full screen before InitializeMyComponent runs, because that method
            // sizes the client panel from Width and Height.
            ControlsSizeHelper.MakeFullScreen(this);
            InitializeMyComponent();
        }

        #endregion Construction

        #region Builder Management

        /// <summary>
        /// The handlers are detached before the abort so that no completion or progress event from
        /// the actions reaches this closing form.
        /// </summary>
        protected override void BuilderChannel_Closing(object sender, CancelEventArgs e)
        {
            if (_args.IntervAction != null)
            {
                _args.IntervAction.Completed -= new EventHandler<AsyncCompletedEventArgs>(IntervAction_Completed);
                _args.IntervAction.Progressing -= new EventHandler<Mivimex.AsyncProgressingEventArgs>(IntervAction_Progressing);
            }
            if (_args.FProdAction != null)
            {
                _args.FProdAction.Completed -= new EventHandler<AsyncCompletedEventArgs>(FProdAction_Completed);
                _args.FProdAction.Progressing -= new EventHandler<Mivimex.AsyncProgressingEventArgs>(FProdAction_Progressing);
            }

            AbortActions();

            var channel = (Lanlavik.Windows.Forms.BuilderChannel)sender;
            // The caller reads the value left by the last Completed handler that ran, or false if
            // none ran since the signal.
            channel.Result = _succeeded;

            // Si le SplashScreen a été détruit par une popup externe modale (la MAJ, par exemple) -> on remet le hourglass
            // (sinon l'application revient au premier plan, mais sans hourglass)
            if (Program.SplashScreen == null || Program.SplashScreen.IsDisposed)
                Cursor.Current = Cursors.WaitCursor;

            Program.Temporised = true;
        }

        protected override void BuilderChannel_Signal(object sender, Lanlavik.Windows.Forms.BuilderChannelEventArgs e)
        {
            // OK stays disabled until a Completed handler decides the sequence is over.
            _resultBar.OkButton.Enabled = false;

            _args = e.Data as fSynchroDialogArgs;

            _intervMsgLabel.Visible = false;
            _intervLabel.Text = _args.IntervAction.Caption;
            _intervBar.Value = 0;
            _intervBar.Visible = true;
            _intervImage.Visible = false;
            _args.IntervAction.Completed += new EventHandler<AsyncCompletedEventArgs>(IntervAction_Completed);
            _args.IntervAction.Progressing += new EventHandler<Mivimex.AsyncProgressingEventArgs>(IntervAction_Progressing);

            _fprodMsgLabel.Visible = false;
            _fprodLabel.Text = _args.FProdAction.Caption;
            _fprodBar.Value = 0;
            _fprodBar.Visible = true;
            _fprodImage.Visible = false;
            _args.FProdAction.Completed += new EventHandler<AsyncCompletedEventArgs>(FProdAction_Completed);
            _args.FProdAction.Progressing += new EventHandler<Mivimex.AsyncProgressingEventArgs>(FProdAction_Progressing);

            _succeeded = false;

            // Only one action is started here. The production-factors action is chained from
            // IntervAction_Completed when interventions exist.
            if (_args.IntervAction != null)
                _args.IntervAction.Execute();
            else if (_args.FProdAction != null)
                _args.FProdAction.Execute();

            Cursor.Current = Cursors.Default;
        }

        #endregion Builder Management

        #region Critical Close

        public override void CloseCritically()
        {
            // Setting DialogResult on a modal form closes it.
            DialogResult = System.Windows.Forms.DialogResult.Abort;
        }

        /// <summary>
        /// Traitement spécifique appelé dès que la fenêtre est signalée à fermer de façon brutale.
        /// </summary>
        public override void CriticallyClosingTreatment()
        {
            // The flag is raised before aborting, so any completion event that arrives afterwards
            // is ignored.
            _criticallyClosing = true;

            AbortActions();
        }

        #endregion Critical Close

        #region Organisation des composants

        /// <summary>
        /// The closing check runs before the thread check, so a re-invoked call is dropped too. A
        /// completion that is not cancelled starts the production-factors action with OK still
        /// disabled. A cancellation, or a missing second action, ends the sequence: OK is enabled,
        /// and any error is logged and shown under the interventions row.
        /// </summary>
        void IntervAction_Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (_criticallyClosing)
                return;

            if (InvokeRequired)
            {
                Invoke(new Action<object, AsyncCompletedEventArgs>(IntervAction_Completed), sender, e);
                return;
            }

            // Example: interventions succeed (true), then the second step is cancelled, and
            // FProdAction_Completed overwrites this with false.
            _succeeded = !e.Cancelled;

            _intervBar.Visible = false;
            _intervImage.Enabled = !e.Cancelled;
            _intervImage.Visible = true;

            if (!e.Cancelled && _args.FProdAction != null)
            {
                _args.FProdAction.Execute();
            }
            else
            {
                _resultBar.OkButton.Enabled = true;

                if (e.Error != null)
                {
                    Logger.Instance.LogException(e.Error);

                    // A Warning that carries its own Caption replaces the row title; other errors
                    // keep the action caption.
                    if (e.Error is Warning && ((Warning)e.Error).Caption != null)
                        _intervLabel.Text = ((Warning)e.Error).Caption;

                    _intervMsgLabel.Text = ExceptionHelper.GetMessage(e.Error);
                    _intervMsgLabel.Visible = true;

                    // This else branch runs with an existing second action only when e.Cancelled
                    // is true, so that row is closed off with its image disabled, because the
                    // action will not run.
                    if (_args.FProdAction != null)
                    {
                        _fprodBar.Visible = false;
                        _fprodImage.Enabled = !e.Cancelled;
                        _fprodImage.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Marshals to the UI thread. e.Percent goes straight into the bar, so it must lie within
        /// the bar's default 0–100 range, or the setter throws.
        /// </summary>
        void IntervAction_Progressing(object sender, Mivimex.AsyncProgressingEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, Mivimex.AsyncProgressingEventArgs>(IntervAction_Progressing), sender, e);
                return;
            }

            _intervBar.Value = e.Percent;
        }

        /// <summary>
        /// This is always the last step: OK is enabled whatever the outcome, and any error is
        /// logged and shown under the production-factors row.
        /// </summary>
        void FProdAction_Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (_criticallyClosing)
                return;

            if (InvokeRequired)
            {
                Invoke(new Action<object, AsyncCompletedEventArgs>(FProdAction_Completed), sender, e);
                return;
            }

            _succeeded = !e.Cancelled;

            _fprodBar.Visible = false;
            _fprodImage.Enabled = !e.Cancelled;
            _fprodImage.Visible = true;
            _resultBar.OkButton.Enabled = true;

            if (e.Error != null)
            {
                Logger.Instance.LogException(e.Error);

                if (e.Error is Warning && ((Warning)e.Error).Caption != null)
                    _fprodLabel.Text = ((Warning)e.Error).Caption;

                _fprodMsgLabel.Text = ExceptionHelper.GetMessage(e.Error);
                _fprodMsgLabel.Visible = true;
            }
        }

        void FProdAction_Progressing(object sender, Mivimex.AsyncProgressingEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, Mivimex.AsyncProgressingEventArgs>(FProdAction_Progressing), sender, e);
                return;
            }

            _fprodBar.Value = e.Percent;
        }

        /// <summary>
        /// Does nothing before Signal has set _args. Otherwise it aborts each action that exists,
        /// whether or not it has started.
        /// </summary>
        void AbortActions()
        {
            if (_args != null)
            {
                if (_args.IntervAction != null)
                    _args.IntervAction.Abort();
                if (_args.FProdAction != null)
                    _args.FProdAction.Abort();
            }
        }

        void CancelActions()
        {
            if (_args != null)
            {
                if (_args.IntervAction != null)
                    _args.IntervAction.Cancel(true);
                if (_args.FProdAction != null)
                    _args.FProdAction.Cancel(true);
            }
        }

        #endregion Organisation des composants

        #region Formatage Théme & Taille des composants de la fenêtre

        void InitializeMyComponent()
        {
            _clientPanel.Location = new System.Drawing.Point(_dialogBorderWidth, _dialogBorderWidth);
            // The panel fills the form minus the border on every side. For example, a 1024×768
            // form gives a panel at (2,2) sized 1020×764.
            _clientPanel.Size = new System.Drawing.Size(Width - _dialogBorderWidth * 2, Height - _dialogBorderWidth * 2);

            InitializeClientPanel(_clientPanel);
            InitializeTheme();
        }

        void InitializeClientPanel(Control parent)
        {
            _titleBar = new BigTitleBar();
            _titleBar.Text = ApplicationResources.Instance.GetString("SynchroDialog.sTitle");
            parent.Controls.Add(_titleBar);
            _resultBar = new BigResultBarOk();
            parent.Controls.Add(_resultBar);

            AlphaImage synchroImage = AlphaImage.GetAlphaImageFromApplicationResource("I_SYNCHRO_EN_COURS.png");
            _image = new BigPngPictureBoxSimple(synchroImage, synchroImage, parent);
            _image.IsReallyTransparent = true;
            _image.Size = synchroImage.Size;

            // Title labels are 30 pixels high and message labels 90, so a multi-line error message
            // has room below its title.
            _intervLabel.Height = _fprodLabel.Height = 30;
            _intervMsgLabel.Height = _fprodMsgLabel.Height = 90;
            _intervLabel.Text = ApplicationResources.Instance.GetString("SynchroDialog.sIntervTransfer");
            _fprodLabel.Text = ApplicationResources.Instance.GetString("SynchroDialog.sFProdDownload");

            AlphaImage doneImage = AlphaImage.GetAlphaImageFromApplicationResource("I_COCHE48.png");
            AlphaImage nokImage = AlphaImage.GetAlphaImageFromApplicationResource("I_CROIX48.png");
            _intervImage = new BigPngPictureBoxSimple(doneImage, nokImage, parent);
            _fprodImage = new BigPngPictureBoxSimple(doneImage, nokImage, parent);
            _intervImage.Size = _fprodImage.Size = doneImage.Size;
            _intervImage.Visible = _fprodImage.Visible = false;

            ControlsSizeHelper.SetPercentOfParentSize(_titleBar, 100.0, 0.0);
            ControlsSizeHelper.SetPercentOfScreenSize(_titleBar, 0.0, 7.5);
            ControlsSizeHelper.SetPercentOfParentSize(_resultBar, 100.0, 0.0);

            // One row is laid out horizontally: separator, big image, separator, label, separator,
            // bar, separator. Each control comes with its own value: 3 for separators, 0 for the
            // image, 45 for the label and 100 for the bar.
            double baseSize = 3;
            List<Control> ctrlList = new List<Control>();
            List<double> sizeList = new List<double>();

            // Ligne d'interventions
            ctrlList.Add(new LayoutSeparator(parent, 1, 1));
            sizeList.Add(baseSize);

            ctrlList.Add(_image);
            sizeList.Add(0);

            ctrlList.Add(new LayoutSeparator(parent, 1, 1));
            sizeList.Add(baseSize);

            ctrlList.Add(_intervLabel);
            sizeList.Add(45);

            ctrlList.Add(new LayoutSeparator(parent, 1, 1));
            sizeList.Add(baseSize);

            ctrlList.Add(_intervBar);
            sizeList.Add(100);

            ctrlList.Add(new LayoutSeparator(parent, 1, 1));
            sizeList.Add(baseSize);

            ControlsSizeHelper.LayoutHorizontally(ctrlList, sizeList);
            // Only the interventions row went through LayoutHorizontally. The message labels
            // therefore stretch from their title's left edge to the bar's right edge, and the
            // production-factors row copies the interventions row's horizontal positions.
            _intervMsgLabel.Left = _intervLabel.Left;
            _intervMsgLabel.Width = (_intervBar.Left + _intervBar.Width) - _intervMsgLabel.Left;
            _fprodLabel.Left = _fprodMsgLabel.Left = _intervLabel.Left;
            _fprodLabel.Width = _intervLabel.Width;
            _fprodBar.Left = _intervBar.Left;
            _fprodBar.Width = _intervBar.Width;
            _fprodMsgLabel.Width = (_fprodBar.Left + _fprodBar.Width) - _fprodMsgLabel.Left;

            // Disposition verticale des boites
            ctrlList.Clear();
            sizeList.Clear();

            ctrlList.Add(_titleBar);
            sizeList.Add(0);

            ctrlList.Add(new LayoutSeparator(parent, 1, 1));
            sizeList.Add(100);

            ctrlList.Add(_image);
            sizeList.Add(0);

            ctrlList.Add(new LayoutSeparator(parent, 1, 1));
            sizeList.Add(100);

            ctrlList.Add(_resultBar);
            sizeList.Add(0);

            ControlsSizeHelper.LayoutVertically(ctrlList, sizeList);

            // Disposition verticale des libellés et barres
            ctrlList.Clear();
            sizeList.Clear();

            ctrlList.Add(_titleBar);
            sizeList.Add(0);

            ctrlList.Add(new LayoutSeparator(parent, 1, 1));
            sizeList.Add(100);

            ctrlList.Add(_intervLabel);
            sizeList.Add(0);

            ctrlList.Add(new LayoutSeparator(parent, 1, 15));
            sizeList.Add(0);

            ctrlList.Add(_intervMsgLabel);
            sizeList.Add(0);

            ctrlList.Add(new LayoutSeparator(parent, 1, 1));
            sizeList.Add(100);

            ctrlList.Add(_fprodLabel);
            sizeList.Add(0);

            ctrlList.Add(new LayoutSeparator(parent, 1, 15));
            sizeList.Add(0);

            ctrlList.Add(_fprodMsgLabel);
            sizeList.Add(0);

            ctrlList.Add(new LayoutSeparator(parent, 1, 1));
            sizeList.Add(100);

            ctrlList.Add(_resultBar);
            sizeList.Add(0);

            ControlsSizeHelper.LayoutVertically(ctrlList, sizeList);
            // Bars are aligned to their labels only after the vertical pass, so MagnetAtoB works
            // from the labels' final positions.
            ControlsSizeHelper.MagnetAtoB(_intervBar, _intervLabel, ControlsSizeHelper.MagneticAlign.CenterLeftCenterRight);
            ControlsSizeHelper.MagnetAtoB(_fprodBar, _fprodLabel, ControlsSizeHelper.MagneticAlign.CenterLeftCenterRight);

            // Each result image starts at its bar's left edge and is centered on its label row, so
            // when a step finishes, its image appears where the hidden bar was.
            _intervImage.Left = _fprodImage.Left = _intervBar.Left;
            ControlsSizeHelper.MagnetAtoB(_intervImage, _intervLabel, ControlsSizeHelper.MagneticAlign.CenterLeftCenterRight);
            ControlsSizeHelper.MagnetAtoB(_fprodImage, _fprodLabel, ControlsSizeHelper.MagneticAlign.CenterLeftCenterRight);
        }

        /// <summary>
        /// Appliquer ici les thèmes selectionnés
        /// </summary>
        void InitializeTheme()
        {
            // The border theme goes on the form itself, and the form theme goes on the client
            // panel that covers it.
            AppThemeHelper.SetThemeItem<FormDialogBorderTheme>(this);

            AppThemeHelper.SetThemeItem<FormTheme>(_clientPanel);

            AppThemeHelper.SetThemeItem<TitleBarTheme>(_titleBar);
            AppThemeHelper.SetThemeItem<LabelTheme>(_intervLabel, _intervMsgLabel, _fprodLabel, _fprodMsgLabel);
        }

        #endregion Formatage Théme & Taille des composants de la fenêtre
    }

}
