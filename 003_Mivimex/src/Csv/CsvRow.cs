using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivimex.Csv
{
    /// <summary>
    /// Représente une ligne de données CSV.
    /// </summary>
    public class CsvRow : IEnumerable<string>
    {
        private CsvColumns   _columns;
        private int         _rowIndex;
        private List<string>    _values     = new List<string>();

        /// <summary>
        /// Construit un CsvRow avec les colonnes et les datas fournies.
        /// </summary>
        internal CsvRow(CsvColumns columns, List<string> values, int rowIndex)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            // Fewer values than columns throw, with the row index in the message. Extra values are
            // accepted and kept, so Count can exceed the number of columns.
            if (values.Count < columns.Count)
            {
                string  msg     = string.Format("Le nombre de valeurs de la ligne {0} est inférieur au nombre de colonnes.", rowIndex);
                throw new ArgumentException(msg, "values");
            }

            _columns    = columns;
            // The list is copied, so later changes to the caller's list do not affect the row.
            _values     = new List<string>(values);
            _rowIndex   = rowIndex;
        }
        /// <summary>
        /// Obtient la valeur de l'élément à l'index donné.
        /// </summary>
        public string this[int columnIndex]
        {
            get
            {
                return _values[columnIndex];
            }
        }
        /// <summary>
        /// Obtient la valeur de l'élément de la colonne donnée.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // The name is resolved through the shared CsvColumns on every access.
                return _values[_columns.IndexOf(columnName)];
            }
        }

        #region IEnumerable<string> Members

        /// <summary>
        /// Retourne un itérateur de la collection.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Retourne un itérateur de la collection.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Obtient le nombre d'éléments de la collection.
        /// </summary>
        public int Count
        {
            get
            {
                return _values.Count;
            }
        }
        /// <summary>
        /// Obtient l'index de la ligne.
        /// </summary>
        public int Index
        {
            get
            {
                return _rowIndex;
            }
        }
    }
}
