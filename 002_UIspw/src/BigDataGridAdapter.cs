using Dravator.Framework.Windows.Forms;
using Dravator.Framework.Drawing;
using System.Drawing.Imaging;

namespace UIspw
{
    /// <summary>
    /// Défini un adapter (design patern) pour gérer les DataGrid
    /// </summary>
    public abstract class BigDataGridAdapter
    {
        #region Constructors

        public BigDataGridAdapter()
        {
        }

        #endregion

        #region Methods (HELPERS)

        /// <summary>
        /// Reads a cell's value as an object, and SetValue writes one back. Each subclass decides
        /// which cell types it handles.
        /// </summary>
        internal protected abstract object GetValue(BigDataGridCell cell);

        internal protected abstract void SetValue(BigDataGridCell cell, object value);

        #endregion
    }
}
