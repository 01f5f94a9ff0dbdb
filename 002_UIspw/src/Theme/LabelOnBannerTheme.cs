using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the theme of default labels on the main banner of an application.
    /// </summary>
    public class LabelOnBannerTheme : AppThemeItemControl
    {
        #region Constructors.

        /// <summary>
        /// Registered under its type's FullName. It starts as a copy of the TextLabelOnBanner item
        /// of the Diurne theme.
        /// </summary>
        public LabelOnBannerTheme()
            : base(typeof(LabelOnBannerTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.TextLabelOnBanner) as AppThemeItemControl;

            // If no usable source item exists, the base defaults are kept.
            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
