/*
 * Defines theme items that each register under their own full type name, copy a base item, then
 * override a few properties. The first three copy an item fetched from DiurneTheme by a fixed
 * numeric id, the red cell themes copy the registered normal cell themes. When the base lookup
 * fails the constructor returns, leaving only what the base constructor set. Overrides taken from
 * ButtonOnWhitePanelTheme are skipped if that item is not found.
 */
using System.Drawing;
using System.Windows.Forms;

using UIspw.Theme;

using Dravator.Framework.Windows.Forms;

namespace Obmevo.Themes
{
	#region TabButtonTheme

	/// <summary>
	/// Copied theme with every pushing and pushed border width, inner and outer, set to zero.
	/// </summary>
	public class TabButtonTheme : AppThemeItemStateCurvedPanel
	{
		public TabButtonTheme() : base(typeof(TabButtonTheme).FullName)
		{
			AppThemeItemStateCurvedPanel themeDefault = AppThemeHelper.DiurneTheme.GetThemeItem(-500) as AppThemeItemStateCurvedPanel;

			if (themeDefault == null)
				return;

			AppThemeHelper.CopyThemeItem(themeDefault, this);

			this.EnabledPushingBorderWidth = 0;
			this.EnabledPushingBorderWidthInternal = 0;
			this.EnabledPushedBorderWidth = 0;
			this.EnabledPushedBorderWidthInternal = 0;
			this.DisabledPushedBorderWidth = 0;
			this.DisabledPushedBorderWidthInternal = 0;
		}
	}
	#endregion

	#region TabPanelTheme

	/// <summary>
	/// Panel background takes the button's pushed back color, so the panel and a pushed tab share
	/// one color.
	/// </summary>
	public class TabPanelTheme : AppThemeItemControl
	{
		public TabPanelTheme() : base(typeof(TabPanelTheme).FullName)
		{
			AppThemeItemControl themeDefault = AppThemeHelper.DiurneTheme.GetThemeItem(-1000) as AppThemeItemControl;

			if (themeDefault == null)
				return;

			AppThemeHelper.CopyThemeItem(themeDefault, this);

			// Les onglets utilisent aussi le fond blanc
			ButtonOnWhitePanelTheme btnTheme = AppThemeHelper.GetThemeItem<ButtonOnWhitePanelTheme>();
			if (btnTheme != null)
				this.BackColor = btnTheme.EnabledPushedBackColor;
		}
	}
	#endregion

	#region PlusMinusButtonOnWhitePanelTheme

	/// <summary>
	/// Enabled back color is taken from the button's enabled border color.
	/// </summary>
	public class PlusMinusButtonOnWhitePanelTheme : AppThemeItemStateCurvedPanel
	{
		public PlusMinusButtonOnWhitePanelTheme() : base(typeof(PlusMinusButtonOnWhitePanelTheme).FullName)
		{
			AppThemeItemStateCurvedPanel themeDefault = AppThemeHelper.DiurneTheme.GetThemeItem(-502) as AppThemeItemStateCurvedPanel;

			if (themeDefault == null)
				return;

			AppThemeHelper.CopyThemeItem(themeDefault, this);

			ButtonOnWhitePanelTheme btnTheme = AppThemeHelper.GetThemeItem<ButtonOnWhitePanelTheme>();
			if (btnTheme != null)
				this.EnabledBackColor = btnTheme.EnabledBorderColor;
		}
	}
	#endregion

	#region DataGridCellRedTheme

	/// <summary>
	/// Normal cell theme with red text in the enabled, pushed and pushing states; other states keep
	/// the copied colors.
	/// </summary>
	public class DataGridCellRedTheme : AppThemeItemStateCurvedPanel
	{
		public DataGridCellRedTheme() : base(typeof(DataGridCellRedTheme).FullName)
		{
			DataGridCellTheme normalTheme = AppThemeHelper.GetThemeItem<DataGridCellTheme>();

			if (normalTheme == null)
				return;

			AppThemeHelper.CopyThemeItem(normalTheme, this);

			this.EnabledForeColor = Color.Red;
			this.EnabledPushedForeColor = Color.Red;
			this.EnabledPushingForeColor = Color.Red;
		}
	}
	#endregion

	#region DataGridCellInfoRedTheme

	/// <summary>
	/// Same red override as above, applied to the info cell theme.
	/// </summary>
	public class DataGridCellInfoRedTheme : AppThemeItemStateCurvedPanel
	{
		public DataGridCellInfoRedTheme() : base(typeof(DataGridCellInfoRedTheme).FullName)
		{
			DataGridCellInfoTheme normalTheme = AppThemeHelper.GetThemeItem<DataGridCellInfoTheme>();

			if (normalTheme == null)
				return;

			AppThemeHelper.CopyThemeItem(normalTheme, this);

			this.EnabledForeColor = Color.Red;
			this.EnabledPushedForeColor = Color.Red;
			this.EnabledPushingForeColor = Color.Red;
		}
	}
	#endregion
}
