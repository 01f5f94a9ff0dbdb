using System.Windows.Forms;
using System.Drawing;
using System;
using Lanlavik.Windows.Forms;

namespace UIspw
{
    /// <summary>
    /// Classe avec des méthodes et des propriétés décrivant une colonne avec texte modifiable.
    /// </summary>
    public class BigDataGridTextBoxColumn : BigDataGridColumn
    {
        #region Constructeur

        /// <summary>
        /// Every column gets its own text-box editor. The numeric bounds start at the full double
        /// range and both length limits start at -1.
        /// </summary>
        public BigDataGridTextBoxColumn()
        {
            AllowNull = true;
            DisplayFormat = null;
            EditionFormat = null;
            // Captures the thread's culture when the column is built, so a later culture change
            // does not affect this column.
            FormatProvider = System.Globalization.CultureInfo.CurrentCulture;
            MaxLines = 2;
            NullValue = null;
            TextAlign = ContentAlignment.TopCenter;

            Editor = new BigDataGridTextBoxEditor();
            AllowNegative = true;
            DecimalMaxLength = -1;
            IntegerMaxLength = -1;
            NumericMaxValue = Double.MaxValue;
            NumericMinValue = Double.MinValue;
            // The pattern starts as an empty string, not null.
            RegularExpression = String.Empty;
            ShowSeconds = false;
            ValidatedType = ValidatedTypeEnum.Default;
        }

        #endregion

        #region Méthodes

        protected internal override BigDataGridCell CreateCell(int rowIndex, int columnIndex)
        {
            return new BigDataGridTextBoxCell(_dataGrid, this, rowIndex, columnIndex);
        }

        #endregion

        #region Propriétés

        public bool AllowNull
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définit le format de la chaîne de formatage appliquée aux valeurs sur les écrans.
        /// </summary>
        public string DisplayFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Obtient ou définit le format de la chaîne de formatage appliquée aux valeurs en mode édition.
        /// </summary>
        public string EditionFormat
        {
            get;
            set;
        }

        public IFormatProvider FormatProvider
        {
            get;
            set;
        }

        public int MaxLines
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

        public ContentAlignment TextAlign
        {
            get;
            set;
        }

        public bool AllowNegative
        {
            get;
            set;
        }

        public int DecimalMaxLength
        {
            get;
            set;
        }

        public int IntegerMaxLength
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing here checks NumericMaxValue against NumericMinValue.
        /// </summary>
        public double NumericMaxValue
        {
            get;
            set;
        }

        public double NumericMinValue
        {
            get;
            set;
        }

        public string RegularExpression
        {
            get;
            set;
        }

        public bool ShowSeconds
        {
            get;
            set;
        }

        public ValidatedTypeEnum ValidatedType
        {
            get;
            set;
        }

        #endregion
    }
}
