/*
 * Theme item for buttons on white panels. It is built as a copy of the Diurne theme's
 * ButtonOnWhitePanel item and then adjusted. If that source item is missing or of another type,
 * the constructor returns before any adjustment.
 */
using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Represents the theme of StandardInputButton standard buttons.
    /// </summary>
    public class ButtonOnWhitePanelTheme : AppThemeItemStateCurvedPanel
    {
        #region Constructors.

        public ButtonOnWhitePanelTheme()
            : base(typeof(ButtonOnWhitePanelTheme).FullName)
        {
            var themeItemToCopy = AppThemeHelper.DiurneTheme.GetThemeItem((int)ThemeEnum.ButtonOnWhitePanel) as AppThemeItemStateCurvedPanel;

            if (themeItemToCopy == null)
                return;

            AppThemeHelper.CopyThemeItem(themeItemToCopy, this);

            // The same rewrite applies to all five states: enabled, disabled, pushing, pushed and
            // disabled-pushed. The copied inner border colour moves onto the outer border, the
            // outer width becomes 2 and the inner width becomes 0, so the inner colour ends up on
            // a single outer border.
            this.EnabledBorderColor = this.EnabledBorderColorInternal;
            this.EnabledBorderWidth = 2;
            this.EnabledBorderWidthInternal = 0;
            this.DisabledBorderColor = this.DisabledBorderColorInternal;
            this.DisabledBorderWidth = 2;
            this.DisabledBorderWidthInternal = 0;

            this.EnabledPushingBorderColor = this.EnabledPushingBorderColorInternal;
            this.EnabledPushingBorderWidth = 2;
            this.EnabledPushingBorderWidthInternal = 0;
            this.EnabledPushedBorderColor = this.EnabledPushedBorderColorInternal;
            this.EnabledPushedBorderWidth = 2;
            this.EnabledPushedBorderWidthInternal = 0;
            this.DisabledPushedBorderColor = this.DisabledPushedBorderColorInternal;
            this.DisabledPushedBorderWidth = 2;
            this.DisabledPushedBorderWidthInternal = 0;      
        }


        #endregion Constructors.
    }
}
