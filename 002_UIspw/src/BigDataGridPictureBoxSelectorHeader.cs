/*
 * Provides the selector column header as a picture box that switches between a pushed and a
 * default state, used in place of the check box header when the column has a header image.
 * InitializeControl builds the picture box from the column's header image and hooks its click.
 * Each click tells the grid that the header changed and then that it is synchronized. Pushed reads
 * and writes the picture box's panel state, so the pushed flag lives on the control, not in a
 * field of this class.
 */
using System;
using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw
{
    /// <summary>
    /// Contrôle personnalisé pour l'entête de sélecteur avec image.
    /// C'est à dire une case à cocher avec image.
    /// </summary>
    public class BigDataGridPictureBoxSelectorHeader : BigDataGridSelectorHeader
    {
        #region Constructeur

        public BigDataGridPictureBoxSelectorHeader(BigDataGrid dataGrid, BigDataGridColumn column, int columnIndex)
            : base(dataGrid, column, columnIndex)
        {
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// A click stands in for pressing the check box: the grid is told of the change first, then
        /// of the synchronization.
        /// </summary>
        private void bigPictureBox_Click(Object sender, EventArgs e)
        {
            //
            // Simulation de l'enfoncement de la souris sur la case à cocher.
            //
            _dataGrid.OnCellChanged(this);
            _dataGrid.OnCellSynchronized(this);
        }

        /// <summary>
        /// Initialisation du contrôle personnalisé.
        /// </summary>
        protected override void InitializeControl()
        {
            // The picture box is stored in _control, which Pushed casts back to BigPngPictureBox,
            // so Pushed can only be used after InitializeControl has run.
            BigPngPictureBox bigPictureBox = new BigPngPictureBox(null, null, _dataGrid._dataGridPanel);
            _control = bigPictureBox;

            // The same image is given for the enabled and disabled looks, so the header looks
            // alike in both.
            bigPictureBox.EnableImage = _column.HeaderImage;
            bigPictureBox.DisableImage = _column.HeaderImage;
            // HaveState lets the picture box keep the pushed state that Pushed reads.
            bigPictureBox.HaveState = true;
            bigPictureBox.Width = _column.Width;
            bigPictureBox.Click += new System.EventHandler(bigPictureBox_Click);
        }

        #endregion

        #region Propriétés

        protected internal override bool Pushed
        {
            get
            {
                BigPngPictureBox bigPictureBox = ((BigPngPictureBox)_control);
                return bigPictureBox.CurvedPanelState == Dravator.Framework.Windows.Forms.StateCurvedPanel.CurvedPanelStateEnum.Pushed;
            }
            set
            {
                // The panel state is written only when it differs, so assigning the current value
                // leaves the control untouched.
                if (value != Pushed)
                {
                    BigPngPictureBox bigPictureBox = ((BigPngPictureBox)_control);
                    // True maps to the Pushed state and false to Default.
                    bigPictureBox.CurvedPanelState = value ? Dravator.Framework.Windows.Forms.StateCurvedPanel.CurvedPanelStateEnum.Pushed : Dravator.Framework.Windows.Forms.StateCurvedPanel.CurvedPanelStateEnum.Default;
                }
            }
        }

        #endregion
    }
}
