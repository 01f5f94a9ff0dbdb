using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the theme of CurvedPanel used ad headers of data grids 
    /// with the main background color of the banner.
    /// </summary>
    public class DataGridHeaderOnBannerTheme : AppThemeItemStateCurvedPanel
    {
        #region Constructors.

        /// <summary>
        /// Registered under its type's FullName. It copies every state colour and border width of
        /// the Diurne theme's DataGridHeaderOnBanner item.
        /// </summary>
        public DataGridHeaderOnBannerTheme()
            : base(typeof(DataGridHeaderOnBannerTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.DataGridHeaderOnBanner) as AppThemeItemStateCurvedPanel;

            // If the source is missing or not a state curved panel, the base defaults are kept.
            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
