using System.Windows.Forms;

namespace UIspw
{
    /// <summary>
    /// Classe avec des méthodes et des propriétés décrivant une colonne liste déroulante.
    /// </summary>
    public class BigDataGridComboBoxColumn : BigDataGridColumn
    {
        #region Constructeur

        /// <summary>
        /// Defaults: up to four visible rows, the list anchored to the bottom, and next/previous
        /// record buttons. The initial value keeps ScrollBarButtons from ever being None.
        /// </summary>
        public BigDataGridComboBoxColumn()
        {
            _dataSource = null;
            _scrollBarButtons = BigDataGrid.ScrollBarButtons.NextPreviousRecord;

            AnchorList = AnchorStyles.Bottom;
            MaxRows = 4;
            TextAlign = System.Drawing.ContentAlignment.TopCenter;
            ValueMember = null;
        }

        #endregion

        #region Méthodes

        protected internal override BigDataGridCell CreateCell(int rowIndex, int columnIndex)
        {
            return new BigDataGridComboBoxCell(_dataGrid, this, rowIndex, columnIndex);
        }

        #endregion

        #region Propriétés

        public AnchorStyles AnchorList
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définit la source de lien pour un contrôle liste déroulante. Les sources de lien possibles sont des tables de base de données ou tout type de tableau auxquels la stratégie de liaison des données s'applique.
        /// Pour les colonnes d'un contrôle LDG, on peut utiliser le contrôle liste déroulante comme colonne en modifiant la source de liaison.
        /// </summary>
        public object DataSource
        {
            get
            {
                return _dataSource;
            }
            // The grid is notified only when the reference changes and the column is already
            // attached. A source set before attaching raises no notification.
            set
            {
                if (value != _dataSource)
                {
                    _dataSource = value;
                    if (_dataGrid != null)
                    {
                        _dataGrid.OnComboBoxColumnDataSourceChanged(this);
                    }
                }
            }
        }

        /// <summary>
        /// Obtient ou définit le nombre maximum de lignes affichées d'un contrôle liste déroulante.
        /// </summary>
        public int MaxRows
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définit la valeur de la base de données associée à la colonne en cours lorsque la valeur de l'objet est un System.DbNull.
        /// </summary>
        public object NullValue
        {
            get;
            set;
        }

        public BigDataGrid.ScrollBarButtons ScrollBarButtons
        {
            get
            {
                return _scrollBarButtons;
            }
            set
            {
                // None is rejected, so the drop-down always keeps some scroll buttons.
                if (value == BigDataGrid.ScrollBarButtons.None)
                {
                    throw new System.ArgumentOutOfRangeException("value", "La valeur doit être différente de None.");
                }
                _scrollBarButtons = value;
            }
        }

        /// <summary>
        /// Obtient ou définit l'alignement du texte d'une colonne liste déroulante.
        /// </summary>
        public System.Drawing.ContentAlignment TextAlign
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définit la propriété d'une objet de source de données utilisé pour alimenter une colonne liste déroulante.
        /// </summary>
        public string ValueMember
        {
            get;
            set;
        }

        #endregion

        #region Champs

        private object _dataSource;
        private BigDataGrid.ScrollBarButtons _scrollBarButtons;

        #endregion
    }
}
