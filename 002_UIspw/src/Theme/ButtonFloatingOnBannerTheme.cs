/*
 * Theme item keyed by its own full type name. Its constructor copies every state colour and width,
 * plus the font, from the Diurne theme's ButtonFloatingOnBanner item. If that item is missing or
 * is not an AppThemeItemStateCurvedPanel, the new item keeps its base defaults.
 */
using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the theme of InputButtons.
    /// </summary>
    public class ButtonFloatingOnBannerTheme : AppThemeItemStateCurvedPanel
    {
        #region Constructors.

        public ButtonFloatingOnBannerTheme()
            : base(typeof(ButtonFloatingOnBannerTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.ButtonFloatingOnBanner) as AppThemeItemStateCurvedPanel;

            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
