/*
 * Theme item keyed by its own type name. It copies back colour, fore colour, a cloned font and the
 * colour-transform flag from the Diurne theme's TextLabel item. If that item is missing or not an
 * AppThemeItemControl, it keeps its base defaults.
 */
using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the theme of default labels of an application.
    /// </summary>
    public class LabelTheme : AppThemeItemControl
    {
        #region Constructors.

        public LabelTheme()
            : base(typeof(LabelTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.TextLabel) as AppThemeItemControl;

            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
