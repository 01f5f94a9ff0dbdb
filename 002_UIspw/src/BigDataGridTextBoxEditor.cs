using System;
using System.Windows.Forms;

namespace UIspw
{
    /// <summary>
    /// Contrôle pour l'affichage des composants basés sur des zone de saisie
    /// </summary>
    public class BigDataGridTextBoxEditor:BigDataGridEditor
    {
        /// <summary>
        /// Méthode permettant de paramétrer le contrôle en cours d'édition
        /// </summary>
        /// <param name="cell">La cellule en cours d'édition</param>
        protected internal override void Initialize(BigDataGridCell cell)
        {
            // Only text-box cells are accepted; any other cell throws an ArgumentException naming
            // the parameter.
            if (!(cell is BigDataGridTextBoxCell)) throw new ArgumentException("La cellule doit être du type BigDataGridTextBoxCell", "cell");

            Lanlavik.Windows.Forms.BigLargeKeyboardManager blkm= cell.DataGrid.KeyboardManager;
            // Without a keyboard manager or a validator, the text box is left unconfigured.
            if (blkm == null) return;
            Lanlavik.Windows.Forms.Validator v = blkm.Validator; if (v == null) return;
            TextBox cInput = ((BigDataGridTextBoxCell)cell).DataTextBox; // La zone de saisie de cette cellule
            // The cast throws if the column is not a text-box column. A read-only column turns off
            // both validation and the keyboard for this box.
            BigDataGridTextBoxColumn column = (BigDataGridTextBoxColumn)cell.Column;

            // Paramétrage du verrou
            v.SetActive(cInput, !column.ReadOnly);

            // Paramétrage du validateur de texte
            v.SetAllowNegative(cInput, column.AllowNegative);
            v.SetDecimalMaxLength(cInput, column.DecimalMaxLength);
            v.SetIntegerMaxLength(cInput, column.IntegerMaxLength);
            v.SetNumericMaxValue(cInput, column.NumericMaxValue);
            v.SetNumericMinValue(cInput, column.NumericMinValue);
            // A null expression is passed on as an empty string.
            v.SetRegularExpression(cInput, column.RegularExpression ?? String.Empty);
            v.SetShowSeconds(cInput, column.ShowSeconds);
            v.SetValidatedType(cInput, column.ValidatedType);

            // Paramétrage du clavier de seconde ligne
            blkm.SetActive(cInput, !column.ReadOnly);
            // Falls back to the column header when no keyboard caption is set.
            blkm.SetCaption(cInput, column.KeyboardCaption  ?? column.HeaderText);
        }
    }
}
