using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw
{
    /// <summary>
    /// Classe avec des méthodes et des propriétés décrivant une colonne case à cocher.
    /// </summary>
    public class BigDataGridCheckBoxColumn : BigDataGridColumn
    {
        #region Constructeur

        public BigDataGridCheckBoxColumn()
        {
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Each cell is a check-box cell. The header follows the base CreateHeader rules.
        /// </summary>
        protected internal override BigDataGridCell CreateCell(int rowIndex, int columnIndex)
        {
            return new BigDataGridCheckBoxCell(_dataGrid, this, rowIndex, columnIndex);
        }

        #endregion
    }
}
