/*
 * Builds a theme item keyed by this class's full name and seeds it from the
 * AppThemeHelper.DiurneTheme entry -1303.
 */
namespace UIspw.Theme
{
    /// <summary>
    /// Le thème des cellules de grille
    /// </summary>
    public class DataGridCellTheme : Dravator.Framework.Windows.Forms.AppThemeItemStateCurvedPanel
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public DataGridCellTheme()
            : base(typeof(DataGridCellTheme).FullName)
        {
            Dravator.Framework.Windows.Forms.AppThemeItemStateCurvedPanel item = AppThemeHelper.DiurneTheme.GetThemeItem(-1303) as Dravator.Framework.Windows.Forms.AppThemeItemStateCurvedPanel;
            // An absent entry, or one that is not an AppThemeItemStateCurvedPanel, skips the copy
            // and keeps the base values.
            if (item == null)
                return;
            AppThemeHelper.CopyThemeItem(item, this);
        }
    }
}
