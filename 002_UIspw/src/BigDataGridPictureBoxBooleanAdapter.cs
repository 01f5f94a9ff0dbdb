/*
 * Maps a boolean cell value onto a picture-box cell by choosing one of two image instances, and
 * reads the value back by comparing references. GetValue and SetValue act only on
 * BigDataGridPictureBoxCell cells, whose control is cast to BigPngPictureBox; any other cell reads
 * as false and ignores writes.
 */
using System;
using Dravator.Framework.Drawing;
using Dravator.Framework.Windows.Forms;

namespace UIspw
{
    /// <summary>
    /// Un adapter pour associer un booléen a une image
    /// </summary>
    public class BigDataGridPictureBoxBooleanAdapter : BigDataGridAdapter
    {
        #region Member variables

        /// <summary>
        /// Image shown for true; the cell reads true only while its control holds this exact
        /// instance.
        /// </summary>
        IDrawable _trueImage = null;

        /// <summary>
        /// Image shown for false; it stays null with the one-argument constructor, so writing false
        /// then clears the picture.
        /// </summary>
        IDrawable _falseImage = null;

        #endregion

        #region Constructors

        public BigDataGridPictureBoxBooleanAdapter(IDrawable trueImage)
        {
            if (trueImage == null)
                throw new ArgumentNullException("trueImage");

            _trueImage = trueImage;
            _falseImage = null;
        }

        public BigDataGridPictureBoxBooleanAdapter(IDrawable trueImage, IDrawable falseImage)
        {
            if (trueImage == null)
                throw new ArgumentNullException("trueImage");

            if (falseImage == null)
                throw new ArgumentNullException("falseImage");

            _trueImage = trueImage;
            _falseImage = falseImage;
        }

        #endregion

        #region Methods

        protected internal override object GetValue(BigDataGridCell cell)
        {
            if (cell is BigDataGridPictureBoxCell)
            {
                IDrawable currentImage = ((BigPngPictureBox)cell.Control).EnableImage;

                // Reference comparison, so an equal but separate image object reads as false.
                return (Object.ReferenceEquals(currentImage, _trueImage));
            }
            else
            {
                return false;
            }
        }

        protected internal override void SetValue(BigDataGridCell cell, object value)
        {
            if (cell is BigDataGridPictureBoxCell && value is Boolean)
            {
                BigPngPictureBox picturebox = (BigPngPictureBox)cell.Control;
                Boolean newValue = (Boolean)value;

                // Writes only when nothing is displayed yet or the value differs from the current
                // one; non-Boolean values are ignored.
                if (picturebox.EnableImage == null || newValue != (Boolean)this.GetValue(cell))
                {
                    // On fait pas la distinction pour l'instant
                    picturebox.EnableImage = (newValue == true ? _trueImage : _falseImage);
                    // The disabled image mirrors the enabled one, then Invalidate makes the
                    // control repaint with the new picture.
                    picturebox.DisableImage = (newValue == true ? _trueImage : _falseImage);
                    picturebox.Invalidate();
                }
            }
        }

        #endregion
    }
}
