namespace UIspw.Theme
{
    /// <summary>
    /// Le thème de la partie Info des cellules de grille
    /// </summary>
    public class DataGridCellInfoTheme : Dravator.Framework.Windows.Forms.AppThemeItemStateCurvedPanel
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public DataGridCellInfoTheme()
            : base(typeof(DataGridCellInfoTheme).FullName)
        {
            // The negative id selects an entry of the day theme; the cast yields null if that
            // entry is not a curved-panel item.
            Dravator.Framework.Windows.Forms.AppThemeItemStateCurvedPanel item = AppThemeHelper.DiurneTheme.GetThemeItem(-1304) as Dravator.Framework.Windows.Forms.AppThemeItemStateCurvedPanel;
            // With no matching item, the instance keeps only the values the base constructor set
            // from the type's full name.
            if (item == null)
                return;
            AppThemeHelper.CopyThemeItem(item, this);
        }
    }
}
