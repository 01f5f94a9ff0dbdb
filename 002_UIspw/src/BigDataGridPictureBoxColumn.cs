namespace UIspw
{
    /// <summary>
    /// Classe avec des méthodes et des propriétés décrivant une colonne avec image.
    /// </summary>
    public class BigDataGridPictureBoxColumn : BigDataGridColumn
    {
        #region Constructeur

        public BigDataGridPictureBoxColumn()
        {
        }
        #endregion

        #region Méthodes

        /// <summary>
        /// Each cell is a picture cell.
        /// </summary>
        protected internal override BigDataGridCell CreateCell(int rowIndex, int columnIndex)
        {
            return new BigDataGridPictureBoxCell(_dataGrid, this, rowIndex, columnIndex);
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// No default is set, so Adapter is null until assigned.
        /// </summary>
        public BigDataGridAdapter Adapter
        {
            get;
            set;
        }

        #endregion
    }
}
