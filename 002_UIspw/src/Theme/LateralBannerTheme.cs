/*
 * Theme item keyed by its own type name. It copies back colour, fore colour, a cloned font and the
 * colour-transform flag from the Diurne theme's LateralBannerBackground item, or keeps its base
 * defaults when no such control item exists.
 */
using Dravator.Framework.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the theme for the main banner of an application.
    /// </summary>
    public class LateralBannerTheme : AppThemeItemControl
    {
        #region Constructors.

        public LateralBannerTheme()
            : base(typeof(LateralBannerTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.LateralBannerBackground) as AppThemeItemControl;

            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
