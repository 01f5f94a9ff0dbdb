using Dravator.Framework.Drawing;
using System.Drawing;
using System;
namespace UIspw
{
    /// <summary>
    /// Classe avec des méthodes et des propriétés décrivant une colonne d'un contrôle LDG.
    /// La classe BigDataGridColumn est une classe abstraite.
    /// </summary>
	public abstract class BigDataGridColumn
	{
        #region Constructeur

        /// <summary>
        /// Defaults: width 100, header top-centered, bound rather than computed, editable. The
        /// column stays unattached until SetDataGrid is called.
        /// </summary>
        public BigDataGridColumn()
        {
            _dataGrid = null;
            _memberType = null;

            HeaderAlign = ContentAlignment.TopCenter;
            HeaderText = null;
            IsComputed = false;
            KeyboardCaption = null;
            MemberName = null;
            ReadOnly = false;
            Width = 100;
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// Obtient le contrôle LDG propriétaire de la colonne.
        /// Retourne null ou Nothing (Visual Basic) si la colonne n'apartient à aucun contrôle LDG.
        /// </summary>
        public BigDataGrid DataGrid
        {
            get
            {
                return _dataGrid;
            }
        }

        public BigDataGridEditor Editor
        {
            get;
            set;
        }

        public ContentAlignment HeaderAlign
        {
            get;
            set;
        }

        /// <summary>
        /// Image d'entête de colonne. Remarque : si la propriété HeaderText n'est pas vide,
        /// l'entête de colonne est un TextBoxImage, sinon l'entête de colonne est un PictureBox.
        /// </summary>
        public IDrawable HeaderImage
        {
            get;
            set;
        }

        public string HeaderText
        {
            get;
            set;
        }

        /// <summary>
        /// Indique si la colonne est calculée.
        /// </summary>
        public bool IsComputed
        {
            get;
            set;
        }

        public string KeyboardCaption
        {
            get;
            set;
        }

        public string MemberName
        {
            get;
            set;
        }

        /// <summary>
        /// For a bound column, the type is looked up from the grid's data connection on first read
        /// and cached. This needs the column attached to a grid. A null result is looked up again
        /// on the next read.
        /// </summary>
        public Type MemberType
        {
            get
            {
                if (!IsComputed && (_memberType == null))
                {
                    _memberType = _dataGrid._dataConnection.GetMemberType(MemberName);
                }

                return _memberType;
            }
            set
            {
                // Only computed columns accept a type, so IsComputed must be set to true before
                // assigning MemberType.
                if (!IsComputed)
                {
                    throw new InvalidOperationException("Le type de la propriété liée ne peut pas être modifié.");
                }

                _memberType = value;
            }
        }

        public bool ReadOnly
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }

        #endregion

        #region Méthodes

        protected internal abstract BigDataGridCell CreateCell(int rowIndex, int columnIndex);

        /// <summary>
        /// An image with text gives a TextBoxImage header, an image alone gives a PictureBox
        /// header, and no image gives a simple text header.
        /// </summary>
        protected internal virtual BigDataGridHeader CreateHeader(int columnIndex)
        {
            if (HeaderImage != null)
            {
                if (!string.IsNullOrEmpty(HeaderText))
                {
                    return new BigDataGridTextBoxImageHeader(_dataGrid, this, columnIndex);
                }
                else
                {
                    return new BigDataGridPictureBoxHeader(_dataGrid, this, columnIndex);
                }
            }
            else
            {
                return new BigDataGridSimpleHeader(_dataGrid, this, columnIndex);
            }
        }

        /// <summary>
        /// The column index is asked of the grid on each call, not stored in the column.
        /// </summary>
        public BigDataGridCell GetCell(int rowIndex)
        {
            int columnIndex = _dataGrid.GetColumnIndex(this);
            return _dataGrid.GetCell(rowIndex, columnIndex);
        }

        internal void SetDataGrid(BigDataGrid dataGrid)
        {
            _dataGrid = dataGrid;
        }

        /// <summary>
        /// Returns null when neither HeaderText nor MemberName is set.
        /// </summary>
        public override string ToString()
        {
            return HeaderText ?? MemberName;
        }

        #endregion

        #region Champs

        protected BigDataGrid _dataGrid;
        private Type _memberType;

        #endregion
    }
}
