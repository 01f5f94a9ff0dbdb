namespace UIspw
{
    /// <summary>
    /// Classe avec des méthodes et des propriétés décrivant une colonne sélecteur.
    /// Le sélecteur peut se présenter sous la forme d'une image ou d'une case à cocher.
    /// </summary>
    public class BigDataGridSelectorColumn : BigDataGridColumn
    {
        #region Constructeur

        public BigDataGridSelectorColumn()
        {
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Each cell is a selector cell.
        /// </summary>
        protected internal override BigDataGridCell CreateCell(int rowIndex, int columnIndex)
        {
            return new BigDataGridSelectorCell(_dataGrid, this, rowIndex, columnIndex);
        }

        /// <summary>
        /// HeaderText is ignored here: with an image the header is a picture selector, otherwise it
        /// is a check box.
        /// </summary>
        protected internal override BigDataGridHeader CreateHeader(int columnIndex)
        {
            if (HeaderImage != null)
            {
                return new BigDataGridPictureBoxSelectorHeader(_dataGrid, this, columnIndex);
            }
            else
            {
                return new BigDataGridSelectorHeader(_dataGrid, this, columnIndex);
            }
        }

        #endregion
    }
}
