/*
 * Theme item keyed by its own full type name. Its constructor copies all state colours, widths and
 * the font from the Diurne theme's ButtonInputFloatingOnBanner item. If that item is absent or is
 * not an AppThemeItemStateCurvedPanel, the new item keeps its base defaults.
 */
using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents buttons having the same purpose of TextBoxes.
    /// </summary>
    public class ButtonInputFloatingOnBannerTheme : AppThemeItemStateCurvedPanel
    {
        #region Constructors.

        public ButtonInputFloatingOnBannerTheme()
            : base(typeof(ButtonInputFloatingOnBannerTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.ButtonInputFloatingOnBanner) as AppThemeItemStateCurvedPanel;

            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
