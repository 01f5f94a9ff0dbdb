/*
 * Base form for the application's screens. Its protected constructor first builds the designer
 * layout, then attaches a FormManager, a BuilderChannel and a LocalizedTextProvider to the
 * instance. The channel's Signal and Closing events go to empty virtual handlers, and the
 * critical-closing and app-switch hooks are empty virtuals too, so derived forms such as fCalendar
 * override only what they need.
 */
using System.Windows.Forms;
using Lanlavik.Windows.Forms;
using Lanlavik.Progiciel.Windows.Forms;

namespace UIspw {
    /// <summary>
    /// Formulaire standard.
    /// </summary>
    public class Isa360Form : Form, Dravator.Framework.Windows.Forms.ICriticalClosingForm, Dravator.Framework.Windows.Forms.ISwitchAppNotifier {
        #region Fields.

        FormManager _fm;
        BuilderChannel _bc;
        Lanlavik.Windows.Forms.Resources.LocalizedTextProvider _ltp;

        #endregion Fields.

        #region Constructor.

        /// <summary>
        /// Only derived forms can call this constructor. InitializeComponent runs before the
        /// helpers are created, and Owner is assigned before FormManager.Initialize is called.
        /// </summary>
        protected Isa360Form() {
            this.InitializeComponent();

            this._fm = new FormManager { Owner = this };
            this._fm.Initialize();

            this._bc = new BuilderChannel { Owner = this };
            this._bc.Signal += new BuilderChannelEventHandler(this.BuilderChannel_Signal);
            this._bc.Closing += new System.ComponentModel.CancelEventHandler(this.BuilderChannel_Closing);

            this._ltp = new Lanlavik.Windows.Forms.Resources.LocalizedTextProvider();
            this._ltp.LoadResources();
        }

        #endregion Constructor.

        #region Windows Form Designer generated code.

        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // Isa360Form
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Isa360Form";
            this.Text = "Isa360Form";
            this.ResumeLayout(false);
        }

        #endregion

        #region BuilderChannel implementation.

        /// <summary>
        /// Does nothing here. An override can inspect the form's state and write to the sender
        /// channel, as fCalendar does with its selected date.
        /// </summary>
        protected virtual void BuilderChannel_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
        }

        protected virtual void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e) {
        }

        #endregion BuilderChannel implementation.

        #region ICriticalClosingForm implementation.
        /// <summary>
        /// Ferme le formulaire critiquement.
        /// </summary>
        public virtual void CloseCritically() {
        }
        #endregion ICriticalClosingForm implementation.

        #region ISwitchAppNotifier implementation.

        public virtual void CriticallyClosingTreatment() {
        }

        /// <summary>
        /// Switch d'application.
        /// </summary>
        public virtual void SwitchAppTreatment() {
        }

        #endregion ISwitchAppNotifier implementation.
    }
}
