/*
 * Builds the application's default Diurne theme once and makes it current. DefineDefaultDiurne
 * first adjusts existing default items in place: a shared font, Noir fore colors and zero internal
 * borders for the button families. It then derives the BigCalendar items of ThemeItems, each by
 * copying or cloning an existing item, overriding some colors and border widths, and storing it
 * with AddOrReplaceThemeItem. Source items are fetched with a type test, and a missing or
 * mismatched one silently skips the item derived from it.
 */
using System;
using Dravator.Framework.Windows.Forms;
using System.Drawing;
using Lanlavik.Drawing;
using System.Windows.Forms;
using Lanlavik.Windows.Forms;

namespace UIspw.Theme
{
    public static class AppThemeDefinitions
    {
        #region Internal classes

        /// <summary>
        /// Identifiers for the application's own theme items, numbered consecutively from 500, so
        /// BigCalendarLabel is 501 and BigCalendarCancelInput is 508.
        /// </summary>
        internal enum ThemeItems
        {
            BigCalendar = 500,
            BigCalendarLabel,
            BigCalendarLabelInfo,
            BigCalendarButton,
            BigCalendarButtonInfo,
            BigCalendarColumn,
            BigCalendarColumnInfo,
            BigCalendarCancel,
            BigCalendarCancelInput,            
        }
        #endregion

        #region Variables

        /// <summary>
        /// Guards DefineThemes so the items are built and the theme switched only on the first
        /// call.
        /// </summary>
        private static Boolean _themesDefined = false;

        #endregion

        #region Methods

        /// <summary>
        /// On crée les themes par défaut
        /// C'est a appeler dans le MainForm
        /// </summary>
        public static void DefineThemes()
        {
            if (_themesDefined == false)
            {
                DefineDefaultDiurne();
                // Switches to Diurne only after its items are defined.
                AppThemeManager.Instance.ChangeTheme((int)AppThemeManager.DefaultAppTheme.Diurne);
                _themesDefined = true;
            }
        }

        private static void DefineDefaultDiurne()
        {
            AppThemeManager atm = AppThemeManager.Instance;
            // Every item below is read from and added to this one theme object.
            AppTheme at = atm.GetTheme((int)AppThemeManager.DefaultAppTheme.Diurne);

            //Pour tous les items de type WinColorAndFont2Button on met la font sur le truc font par défaut
            AppThemeItemControl itemControl;
            // One Font instance is assigned to every item that receives a font here,
            // BigCalendarLabelInfo included, so they all share it.
            Font font = new Font("Tahoma",16,FontStyle.Regular);

            AppThemeManager.DefaultThemeItems[] themesToSetOnDefaultFont = {	AppThemeManager.DefaultThemeItems.LargeButton,
                                                                                AppThemeManager.DefaultThemeItems.LargeButtonInfo,
                                                                                AppThemeManager.DefaultThemeItems.ButtonInfo,
                                                                                AppThemeManager.DefaultThemeItems.ButtonCancelInfo,
                                                                                AppThemeManager.DefaultThemeItems.TabButtonOff,
                                                                                AppThemeManager.DefaultThemeItems.TabButtonOffInfo,
                                                                                AppThemeManager.DefaultThemeItems.TabButtonOn,
                                                                                AppThemeManager.DefaultThemeItems.TabButtonOnInfo,
                                                                                AppThemeManager.DefaultThemeItems.PictoButtonPhase,
                                                                                AppThemeManager.DefaultThemeItems.PictoButtonState
                                                                            };

            // Items that are not AppThemeItemControl are skipped.
            foreach (AppThemeManager.DefaultThemeItems themeItem in themesToSetOnDefaultFont)
            {
                itemControl = at.GetThemeItem((int)themeItem) as AppThemeItemControl;
                if (itemControl != null)
                {
                    itemControl.Font = font;
                }
            }

            // The second pass reuses the array variable for the plain and cancel button families,
            // whose fore colors become Noir when enabled and NoirDisabled when disabled.
            themesToSetOnDefaultFont = new AppThemeManager.DefaultThemeItems[] {              AppThemeManager.DefaultThemeItems.Button,
                                                                                  AppThemeManager.DefaultThemeItems.ButtonInfo,
                                                                                  AppThemeManager.DefaultThemeItems.ButtonInput,
                                                                                  AppThemeManager.DefaultThemeItems.ButtonCancel,
                                                                                  AppThemeManager.DefaultThemeItems.ButtonCancelInfo,
                                                                                  AppThemeManager.DefaultThemeItems.ButtonCancelInput
            };

            AppThemeItemStateCurvedPanel themeItem2;
            foreach (AppThemeManager.DefaultThemeItems themeItem in themesToSetOnDefaultFont)
            {
                themeItem2 = at.GetThemeItem((int)themeItem) as AppThemeItemStateCurvedPanel;
                if (themeItem2 != null)
                {
                    themeItem2.EnabledForeColor = AppThemeManager.DefaultVisual.Noir;
                    themeItem2.EnabledPushedForeColor = AppThemeManager.DefaultVisual.Noir;
                    themeItem2.EnabledPushingForeColor = AppThemeManager.DefaultVisual.Noir;
                    themeItem2.DisabledForeColor = AppThemeManager.DefaultVisual.NoirDisabled;
                    themeItem2.DisabledPushedForeColor = AppThemeManager.DefaultVisual.NoirDisabled;
                }
            }

            themesToSetOnDefaultFont = new AppThemeManager.DefaultThemeItems[]{  
                                                                                AppThemeManager.DefaultThemeItems.Button,
                                                                                AppThemeManager.DefaultThemeItems.ButtonCancel
            };

            AppThemeItemStateCurvedPanel themeItem3;
            foreach (AppThemeManager.DefaultThemeItems themeItem in themesToSetOnDefaultFont)
            {
                themeItem3 = at.GetThemeItem((int)themeItem) as AppThemeItemStateCurvedPanel;
                if (themeItem3 != null)
                {
                    // Both items lose their internal border widths, but only Button gets the
                    // BleuPale border color; ButtonCancel keeps its own.
                    if (themeItem == AppThemeManager.DefaultThemeItems.Button)
                    {
                        themeItem3.EnabledBorderColor = AppThemeManager.DefaultVisual.BleuPale;
                    }
                    themeItem3.EnabledBorderWidthInternal = 0;
                    themeItem3.EnabledPushedBorderWidthInternal = 0;
                    themeItem3.EnabledPushingBorderWidthInternal = 0;
                    themeItem3.DisabledBorderWidthInternal = 0;
                    themeItem3.DisabledPushedBorderWidthInternal = 0;
                }
            }

            // AList - LList - AListLabel
            AppThemeItemStateCurvedPanel listLabelItem = AppThemeHelper.GetThemeItem<ButtonOnWhitePanelTheme>();
            // BigCalendar starts as a copy of the ButtonOnWhitePanelTheme item and takes
            // BannerButton's back and fore colors in every state with no borders; it is added even
            // when BannerButton is missing, in which case it stays a plain copy.
            if (listLabelItem != null)
            {
                AppThemeItemStateCurvedPanel item = new AppThemeItemStateCurvedPanel((int)AppThemeDefinitions.ThemeItems.BigCalendar);
                AppThemeHelper.CopyThemeItem(listLabelItem, item);
                AppThemeItemControl ll5LargeButton = at.GetThemeItem((int)AppThemeManager.DefaultThemeItems.BannerButton) as AppThemeItemControl;
                if (ll5LargeButton != null)
                {
                    item.EnabledBackColor = ll5LargeButton.BackColor;
                    item.EnabledPushedBackColor = ll5LargeButton.BackColor;
                    item.EnabledPushingBackColor = ll5LargeButton.BackColor;
                    item.DisabledBackColor = ll5LargeButton.BackColor;
                    item.DisabledPushedBackColor = ll5LargeButton.BackColor;

                    item.EnabledForeColor = ll5LargeButton.ForeColor;
                    item.EnabledPushedForeColor = ll5LargeButton.ForeColor;
                    item.EnabledPushingForeColor = ll5LargeButton.ForeColor;
                    item.DisabledForeColor = ll5LargeButton.ForeColor;
                    item.DisabledPushedForeColor = ll5LargeButton.ForeColor;

                    item.EnabledBorderWidth = 0;
                    item.EnabledPushedBorderWidth = 0;
                    item.EnabledPushingBorderWidth = 0;
                    item.DisabledBorderWidth = 0;
                    item.DisabledPushedBorderWidth = 0;
                }
                at.AddOrReplaceThemeItem(item);
            }
            
            //Label de ListLabel (c'est un centerlabel)
            AppThemeItemStateCurvedPanel labelItem = at.GetThemeItem((int)AppThemeManager.DefaultThemeItems.Label) as AppThemeItemStateCurvedPanel;
            if (labelItem != null)
            {
                // BigCalendarCancel is a clone of Label with every outer and internal border width
                // zeroed in all five states.
                AppThemeItemStateCurvedPanel item = atm.CloneAppThemeItem(labelItem, (int)AppThemeDefinitions.ThemeItems.BigCalendarCancel) as AppThemeItemStateCurvedPanel;
                item.EnabledBorderWidth = 0;
                item.EnabledBorderWidthInternal = 0;
                item.EnabledPushingBorderWidth = 0;
                item.EnabledPushingBorderWidthInternal = 0;
                item.EnabledPushedBorderWidth = 0;
                item.EnabledPushedBorderWidthInternal = 0;
                item.DisabledBorderWidth = 0;
                item.DisabledBorderWidthInternal = 0;
                item.DisabledPushedBorderWidth = 0;
                item.DisabledPushedBorderWidthInternal = 0;

                at.AddOrReplaceThemeItem(item);
            }

            //Label dans ListLabelInfo
            AppThemeItemStateCurvedPanel labelInfoItem = at.GetThemeItem((int)AppThemeManager.DefaultThemeItems.LabelInfo) as AppThemeItemStateCurvedPanel;
            if (labelInfoItem != null)
            {
                AppThemeItemStateCurvedPanel item = atm.CloneAppThemeItem(labelInfoItem, (int)AppThemeDefinitions.ThemeItems.BigCalendarCancelInput) as AppThemeItemStateCurvedPanel;
                // BigCalendarCancelInput clones LabelInfo and uses its enabled back color in every
                // state, so pushing, pushed and disabled look the same as enabled.
                item.EnabledPushingBackColor = item.EnabledBackColor;
                item.EnabledPushedBackColor = item.EnabledBackColor;
                item.DisabledBackColor = item.EnabledBackColor;
                item.DisabledPushedBackColor = item.EnabledBackColor;

                at.AddOrReplaceThemeItem(item);
            }

            //LargeButtonGreenWithBorder 503
            {
                // Colors shared by the BigCalendar button, label and column items below, given as
                // literals through ColorHelper.FromABGR.
                Color borderColor = ColorHelper.FromABGR(0x848284);

                Color borderColorInternal = Color.White;

                Color borderColorSelected = ColorHelper.FromABGR(0x525552);
                Color borderColorSelectedInternal = ColorHelper.FromABGR(0x292C29);

                Color backColor = ColorHelper.FromABGR(0xEFEFEF);
                Color backSelectedColor = ColorHelper.FromABGR(0x424142);


                Color foreColor = AppThemeManager.DefaultVisual.OrangeVif;

                AppThemeItemStateCurvedPanel ll5NavButton = AppThemeHelper.GetThemeItem<ButtonOnWhitePanelTheme>();
                if (ll5NavButton != null)
                {
                    AppThemeItemStateCurvedPanel item = new AppThemeItemStateCurvedPanel((int)AppThemeDefinitions.ThemeItems.BigCalendarButton);
                    AppThemeHelper.CopyThemeItem(ll5NavButton, item);
                    // Outer width 3 and internal width 1 in the three enabled states; the disabled
                    // states keep the copied values.
                    item.EnabledBorderWidth = 3;
                    item.EnabledBorderWidthInternal = 1;
                    item.EnabledPushedBorderWidth = 3;
                    item.EnabledPushedBorderWidthInternal = 1;
                    item.EnabledPushingBorderWidth = 3;
                    item.EnabledPushingBorderWidthInternal = 1;

                    item.EnabledBorderColor = borderColor;
                    item.EnabledBorderColorInternal = borderColorInternal;
                    item.EnabledPushedBorderColor = borderColorSelected;
                    item.EnabledPushedBorderColorInternal = borderColorSelectedInternal;
                    item.EnabledPushingBorderColor = borderColorSelected;
                    item.EnabledPushingBorderColorInternal = borderColorSelectedInternal;

                    item.EnabledBackColor = backColor;
                    item.EnabledPushedBackColor = backSelectedColor;
                    item.EnabledPushingBackColor = backSelectedColor;

                    at.AddOrReplaceThemeItem(item);
                }

                ll5NavButton = at.GetThemeItem((int)AppThemeManager.DefaultThemeItems.LargeButton) as AppThemeItemStateCurvedPanel;
                if (ll5NavButton != null)
                {
                    // BigCalendarButtonInfo clones LargeButton, takes the OrangeVif fore color
                    // only when pushing or pushed, and uses the same back colors as
                    // BigCalendarButton.
                    AppThemeItemStateCurvedPanel item = atm.CloneAppThemeItem(ll5NavButton, (int)AppThemeDefinitions.ThemeItems.BigCalendarButtonInfo) as AppThemeItemStateCurvedPanel;
                    item.EnabledPushedForeColor = foreColor;
                    item.EnabledPushingForeColor = foreColor;
                    item.EnabledBackColor = backColor;
                    item.EnabledPushedBackColor = backSelectedColor;
                    item.EnabledPushingBackColor = backSelectedColor;
                    at.AddOrReplaceThemeItem(item);
                }

                AppThemeItemControl ll5Label = at.GetThemeItem((int)AppThemeManager.DefaultThemeItems.TitleLabel) as AppThemeItemControl;
                if (ll5Label != null)
                {
                    // BigCalendarColumn copies TitleLabel, keeps its back color with no borders,
                    // and, when Label exists, takes Label's disabled-pushed back color for the
                    // disabled state.
                    AppThemeItemStateCurvedPanel item = new AppThemeItemStateCurvedPanel((int)AppThemeDefinitions.ThemeItems.BigCalendarColumn);
                    AppThemeHelper.CopyThemeItem(ll5Label, item);
                    item.EnabledBackColor = ll5Label.BackColor;
                    item.EnabledBorderWidth = 0;
                    item.EnabledBorderWidthInternal = 0;

                    ll5NavButton = at.GetThemeItem((int)AppThemeManager.DefaultThemeItems.Label) as AppThemeItemStateCurvedPanel;
                    if (ll5NavButton != null)
                    {
                        item.DisabledBackColor = ll5NavButton.DisabledPushedBackColor;
                    }
                    item.DisabledBorderWidth = 0;
                    item.DisabledBorderWidthInternal = 0;


                    at.AddOrReplaceThemeItem(item);
                }

                ll5NavButton = at.GetThemeItem((int)AppThemeManager.DefaultThemeItems.LargeButton) as AppThemeItemStateCurvedPanel;

                if (ll5NavButton != null)
                {
                    AppThemeItemStateCurvedPanel item = atm.CloneAppThemeItem(ll5NavButton, (int)AppThemeDefinitions.ThemeItems.BigCalendarColumnInfo) as AppThemeItemStateCurvedPanel;
                    // BigCalendarColumnInfo shows LargeButton's pushed fore colors in its normal
                    // enabled and disabled states.
                    item.EnabledForeColor = ll5NavButton.EnabledPushedForeColor;
                    item.DisabledForeColor = ll5NavButton.DisabledPushedForeColor;

                    at.AddOrReplaceThemeItem(item);
                }

                AppThemeItemStateCurvedPanel button = at.GetThemeItem((int)AppThemeManager.DefaultThemeItems.NavigationButton) as AppThemeItemStateCurvedPanel;
                if (button != null)
                {
                    // BigCalendarLabel is a clone of NavigationButton with the shared border
                    // color.
                    AppThemeItemStateCurvedPanel item = atm.CloneAppThemeItem(button, (int)AppThemeDefinitions.ThemeItems.BigCalendarLabel) as AppThemeItemStateCurvedPanel;
                    item.EnabledBorderColor = borderColor;

                    at.AddOrReplaceThemeItem(item);
                }

                AppThemeItemStateCurvedPanel tabButtonInfo = at.GetThemeItem((int)AppThemeManager.DefaultThemeItems.TabButtonOnInfo) as AppThemeItemStateCurvedPanel;
                if (tabButtonInfo != null)
                {
                    // BigCalendarLabelInfo is a clone of TabButtonOnInfo that uses the shared
                    // font.
                    AppThemeItemStateCurvedPanel item = atm.CloneAppThemeItem(tabButtonInfo, (int)AppThemeDefinitions.ThemeItems.BigCalendarLabelInfo) as AppThemeItemStateCurvedPanel;
                    item.Font = font;

                    at.AddOrReplaceThemeItem(item);
                }
            }
        }

        #endregion
    }
}
