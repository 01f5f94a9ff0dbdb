using Dravator.Framework.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the main theme of the borders of an application’s dialog form
    /// which is InfoPanel.
    /// </summary>
    public class FormDialogBorderTheme : AppThemeItemControl
    {
        #region Constructors.

        /// <summary>
        /// Registered under its type's FullName. It starts as a copy of the Diurne theme's
        /// FormDialogBorder item.
        /// </summary>
        public FormDialogBorderTheme()
            : base(typeof(FormDialogBorderTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.FormDialogBorder) as AppThemeItemControl;

            // If the source is missing or not an AppThemeItemControl, the base defaults are kept.
            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
