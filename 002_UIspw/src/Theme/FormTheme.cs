/*
 * Theme item keyed by its own type name. It copies back colour, fore colour, a cloned font and the
 * colour-transform flag from the Diurne theme's FormBackground item, or keeps its base defaults
 * when that item is absent.
 */
using Dravator.Framework.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the main theme of an application’s forms.
    /// </summary>
    public class FormTheme : AppThemeItemControl
    {
        #region Constructors.

        public FormTheme()
            : base(typeof(FormTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.FormBackground) as AppThemeItemControl;

            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
