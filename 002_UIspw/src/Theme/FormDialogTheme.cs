/*
 * Theme item keyed by its own type name. It starts as a copy of the Diurne theme's
 * FormDialogBackground item: back colour, fore colour, a cloned font and the colour-transform
 * flag. Without such an item it keeps its base defaults.
 */
using Dravator.Framework.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the main theme of an application’s dialog forms.
    /// </summary>
    public class FormDialogTheme : AppThemeItemControl
    {
        #region Constructors.

        public FormDialogTheme()
            : base(typeof(FormDialogTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.FormDialogBackground) as AppThemeItemControl;

            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);
        }

        #endregion Constructors.
    }
}
