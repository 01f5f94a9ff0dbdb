using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the theme of CurvedPanel used ad headers of data grids with the main
    /// background color of the form.
    /// </summary>
    public class DataGridHeaderTheme : AppThemeItemStateCurvedPanel
    {
        #region Constructors.

        /// <summary>
        /// Registered under its type's FullName. It copies every state colour and border width of
        /// the Diurne theme's DataGridHeader item.
        /// </summary>
        public DataGridHeaderTheme()
            : base(typeof(DataGridHeaderTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.DataGridHeader) as AppThemeItemStateCurvedPanel;

            // If the source is missing or not a state curved panel, the base defaults are kept.
            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
