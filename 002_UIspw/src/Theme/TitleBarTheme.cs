using Dravator.Framework.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the theme of the BigTitleBar object attached to a form.
    /// This form is sometimes duplicated to the banner if form has no other
    /// source to display the location such as a breadcrumb control.
    /// </summary>
    public class TitleBarTheme : AppThemeItemControl
    {
        #region Constructors.

        /// <summary>
        /// Registered under its type's FullName. It starts as a copy of the Diurne theme's
        /// FormsTitleBar item.
        /// </summary>
        public TitleBarTheme()
            : base(typeof(TitleBarTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.FormsTitleBar) as AppThemeItemControl;

            // If no usable source item exists, the base defaults are kept without any copying.
            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
