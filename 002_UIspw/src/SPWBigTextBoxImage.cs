/*
 * A BigTextBox that keeps only its caption panel, with no info control, and paints one of two
 * images centred in that panel depending on whether the control is enabled.
 */
using Dravator.Framework.Drawing;
using Dravator.Framework.Windows.Forms;
using System.Drawing;
using System.Windows.Forms;

namespace UIspw {
    /// <summary>
    /// Big TextBox with an image.
    /// </summary>
    public class SPWBigTextBoxImage : BigTextBox
    {
        #region Fields.

        protected IDrawable _enableImage;
        protected IDrawable _disableImage;

        #endregion Fields.

        #region Constructor.

        public SPWBigTextBoxImage(
            IDrawable enableImage, IDrawable disableImage,
            TextBox initialTextBox, Control parentToAttach)
            : base(initialTextBox, null, parentToAttach, VisibleElementsEnum.Caption)
        {
            this._enableImage = enableImage;
            this._disableImage = disableImage;
            // The image is drawn from the caption panel's ContinuePaint event, so it is redrawn
            // whenever that panel paints.
            this._captionPanel.ContinuePaint +=
                new PaintEventHandler(_captionPanel_ContinuePaint);
        }

        #endregion Constructor.

        #region Methods.

        void _captionPanel_ContinuePaint(object sender, PaintEventArgs e)
        {
            // The image is chosen from the current Enabled state. If the image for that state is
            // null, nothing extra is drawn.
            IDrawable image = this.Enabled ? _enableImage : _disableImage;
            if (image != null)
                image.DrawCenter(e.Graphics,
                    new Rectangle(0, 0, this._captionPanel.Width, this._captionPanel.Height));
        }

        protected override void InitializeInfoControl(Control originalControl)
        {
            // Leaves _infoControl null instead of building one, which matches the caption-only
            // mode passed to the base constructor.
            this._infoControl = null;
        }
        #endregion Methods.
    }
}
