/*
 * Theme item keyed by its own full type name. Its constructor copies all state colours, widths and
 * the font from the Diurne theme's ButtonInfoFloatingOnBanner item. If that item is missing or is
 * not an AppThemeItemStateCurvedPanel, the new item keeps its base defaults.
 */
using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents informational buttons.
    /// </summary>
    public class ButtonInfoFloatingOnBannerTheme : AppThemeItemStateCurvedPanel
    {
        #region Constructors.

        public ButtonInfoFloatingOnBannerTheme()
            : base(typeof(ButtonInfoFloatingOnBannerTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.ButtonInfoFloatingOnBanner) as AppThemeItemStateCurvedPanel;

            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
