// Stand-in for the maker's touch framework (Dravator.Framework.Windows.Forms): the theme engine.
// A theme holds items (colours and font, per state for the state panels) by id or by name; the
// manager applies an item to the controls given it, and again to all of them when the theme
// changes. An item the program never defined has the framework's plain default colours.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Dravator.Framework.Windows.Forms
{
    public enum ThemeEnum
    {
        FormBackground = -3000,
        FormDialogBackground,
        FormDialogBorder,
        FormsTitleBar,
        LateralBannerBackground,
        TextLabel,
        TextLabelOnBanner,
        ButtonFloatingOnBanner,
        ButtonInfoFloatingOnBanner,
        ButtonInputFloatingOnBanner,
        ButtonOnWhitePanel,
        DataGridHeader,
        DataGridHeaderInfo,
        DataGridHeaderInfoOnBanner,
        DataGridHeaderOnBanner,
        CalendarDate,
        CalendarDayHeaderBackground,
        CalendarDayHeaderForeground,
        CalendarHeaderMonthBackground,
        CalendarHeaderMonthForeground,
        CalendarHeaderYearBackground,
        CalendarHeaderYearForeground,
        CalendarPreviousNextButtonBackground,
        Transparent,
    }

    public static class AppThemeItemNumber
    {
        public const int BackgroundColor = -3100;
        public const int BackgroundColorBlank = -3101;
        public const int BackgroundColorMenu = -3102;
        public const int ForeBackgroundColorHighlighted = -3103;
        public const int ForeColorTitlePage = -3104;
    }

    public class AppThemeItem
    {
        public AppThemeItem(int id)
        {
            Id = id;
        }

        public AppThemeItem(string name)
        {
            Name = name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public bool ColorTransformForbidden { get; set; }

        /// <summary>Gives the control the colours and font of this item.</summary>
        protected internal virtual void Apply(Control control)
        {
        }

        protected static void SetColors(Control control, Color back, Color fore)
        {
            try
            {
                if (!back.IsEmpty) control.BackColor = back;
            }
            catch (ArgumentException)
            {
            }
            if (!fore.IsEmpty) control.ForeColor = fore;
        }
    }

    public class AppThemeItemControl : AppThemeItem
    {
        public AppThemeItemControl(int id) : base(id) { }
        public AppThemeItemControl(string name) : base(name) { }

        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }

        protected internal override void Apply(Control control)
        {
            SetColors(control, BackColor, ForeColor);
            if (Font != null) control.Font = Font;
        }
    }

    public class AppThemeItemCurvedPanel : AppThemeItemControl
    {
        public AppThemeItemCurvedPanel(int id) : base(id) { }
        public AppThemeItemCurvedPanel(string name) : base(name) { }

        public Color BorderColor { get; set; }
        public Color BorderColorInternal { get; set; }

        protected internal override void Apply(Control control)
        {
            base.Apply(control);
            var panel = control as CurvedPanel;
            if (panel != null && !BorderColor.IsEmpty) panel.BorderColor = BorderColor;
        }
    }

    public class AppThemeItemStateCurvedPanel : AppThemeItemCurvedPanel
    {
        public AppThemeItemStateCurvedPanel(int id) : base(id) { }
        public AppThemeItemStateCurvedPanel(string name) : base(name) { }

        public Color EnabledBackColor { get; set; }
        public Color EnabledForeColor { get; set; }
        public Color EnabledBorderColor { get; set; }
        public Color EnabledBorderColorInternal { get; set; }
        public int EnabledBorderWidth { get; set; }
        public int EnabledBorderWidthInternal { get; set; }
        public Color EnabledPushedBackColor { get; set; }
        public Color EnabledPushedForeColor { get; set; }
        public Color EnabledPushedBorderColor { get; set; }
        public Color EnabledPushedBorderColorInternal { get; set; }
        public int EnabledPushedBorderWidth { get; set; }
        public int EnabledPushedBorderWidthInternal { get; set; }
        public Color EnabledPushingBackColor { get; set; }
        public Color EnabledPushingForeColor { get; set; }
        public Color EnabledPushingBorderColor { get; set; }
        public Color EnabledPushingBorderColorInternal { get; set; }
        public int EnabledPushingBorderWidth { get; set; }
        public int EnabledPushingBorderWidthInternal { get; set; }
        public Color DisabledBackColor { get; set; }
        public Color DisabledForeColor { get; set; }
        public Color DisabledBorderColor { get; set; }
        public Color DisabledBorderColorInternal { get; set; }
        public int DisabledBorderWidth { get; set; }
        public int DisabledBorderWidthInternal { get; set; }
        public Color DisabledPushedBackColor { get; set; }
        public Color DisabledPushedForeColor { get; set; }
        public Color DisabledPushedBorderColor { get; set; }
        public Color DisabledPushedBorderColorInternal { get; set; }
        public int DisabledPushedBorderWidth { get; set; }
        public int DisabledPushedBorderWidthInternal { get; set; }

        protected internal override void Apply(Control control)
        {
            if (Font != null) control.Font = Font;
            var panel = control as StateCurvedPanel;
            if (panel == null)
            {
                SetColors(control, EnabledBackColor.IsEmpty ? BackColor : EnabledBackColor, EnabledForeColor.IsEmpty ? ForeColor : EnabledForeColor);
                return;
            }
            panel.DisabledBackColor = DisabledBackColor;
            panel.DisabledForeColor = DisabledForeColor;
            panel.DisabledPushedBackColor = DisabledPushedBackColor;
            panel.DisabledPushedForeColor = DisabledPushedForeColor;
            if (!EnabledBorderColor.IsEmpty) panel.EnabledBorderColor = EnabledBorderColor;
            if (!EnabledPushedBackColor.IsEmpty) panel.EnabledPushedBackColor = EnabledPushedBackColor;
            if (!EnabledPushedForeColor.IsEmpty) panel.EnabledPushedForeColor = EnabledPushedForeColor;
            if (!EnabledForeColor.IsEmpty) panel.EnabledForeColor = EnabledForeColor;
            if (!EnabledBackColor.IsEmpty) panel.EnabledBackColor = EnabledBackColor;
        }
    }

    public class AppTheme
    {
        private readonly Dictionary<int, AppThemeItem> _items = new Dictionary<int, AppThemeItem>();
        private readonly Dictionary<string, AppThemeItem> _namedItems = new Dictionary<string, AppThemeItem>();

        public AppTheme(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }

        /// <summary>The item of that id; one with the default colours when the theme has none yet.</summary>
        public AppThemeItem GetThemeItem(int id)
        {
            AppThemeItem item;
            if (!_items.TryGetValue(id, out item))
            {
                item = AppThemeManager.CreateDefaultItem(id);
                _items.Add(id, item);
            }
            return item;
        }

        public AppThemeItem GetThemeItem(string name)
        {
            AppThemeItem item;
            return name != null && _namedItems.TryGetValue(name, out item) ? item : null;
        }

        public void AddOrReplaceThemeItem(AppThemeItem item)
        {
            if (item.Name != null) _namedItems[item.Name] = item;
            else _items[item.Id] = item;
        }
    }

    public class AppThemeManager
    {
        public enum DefaultAppTheme
        {
            Diurne = -100,
        }

        public enum DefaultThemeItems
        {
            Button = -2000,
            ButtonInfo,
            ButtonInput,
            ButtonCancel,
            ButtonCancelInfo,
            ButtonCancelInput,
            BannerButton,
            Label,
            LabelInfo,
            LargeButton,
            LargeButtonInfo,
            NavigationButton,
            PictoButtonPhase,
            PictoButtonState,
            TabButtonOff,
            TabButtonOffInfo,
            TabButtonOn,
            TabButtonOnInfo,
            TitleLabel,
        }

        public static class DefaultVisual
        {
            public static Color BleuPale = Color.FromArgb(198, 214, 247);
            public static Color Noir = Color.Black;
            public static Color NoirDisabled = Color.FromArgb(140, 140, 140);
            public static Color OrangeVif = Color.FromArgb(255, 128, 0);
        }

        private static readonly AppThemeManager _instance = new AppThemeManager();
        private readonly Dictionary<int, AppTheme> _themes = new Dictionary<int, AppTheme>();
        private readonly Dictionary<Control, object> _controls = new Dictionary<Control, object>();
        private AppTheme _current;

        private AppThemeManager()
        {
            _current = GetTheme((int)DefaultAppTheme.Diurne);
        }

        public static AppThemeManager Instance
        {
            get { return _instance; }
        }

        public AppTheme GetTheme(int themeId)
        {
            AppTheme theme;
            if (!_themes.TryGetValue(themeId, out theme))
            {
                theme = new AppTheme(themeId);
                _themes.Add(themeId, theme);
            }
            return theme;
        }

        /// <summary>Makes that theme the current one and applies it again to every themed control.</summary>
        public void ChangeTheme(int themeId)
        {
            _current = GetTheme(themeId);
            foreach (var entry in new List<KeyValuePair<Control, object>>(_controls))
            {
                Apply(entry.Key, entry.Value);
            }
        }

        public void SetThemeItem(Control control, int themeItemId)
        {
            Register(control, themeItemId);
        }

        public void SetThemeItem(Control control, string themeItemName)
        {
            Register(control, themeItemName);
        }

        /// <summary>A copy of the item under another id, of the same kind.</summary>
        public AppThemeItem CloneAppThemeItem(AppThemeItem source, int newId)
        {
            var clone = (AppThemeItem)Activator.CreateInstance(source.GetType(), new object[] { newId });
            foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetSetMethod() != null)
                {
                    object value = property.GetValue(source, null);
                    var font = value as Font;
                    property.SetValue(clone, font != null ? font.Clone() : value, null);
                }
            }
            return clone;
        }

        private void Register(Control control, object key)
        {
            if (control == null) return;
            if (!_controls.ContainsKey(control))
            {
                control.Disposed += (s, e) => _controls.Remove((Control)s);
            }
            _controls[control] = key;
            Apply(control, key);
        }

        private void Apply(Control control, object key)
        {
            AppThemeItem item = key is int ? _current.GetThemeItem((int)key) : _current.GetThemeItem((string)key);
            if (item != null) item.Apply(control);
        }

        /// <summary>The framework's plain colours for an item the program did not define.</summary>
        internal static AppThemeItem CreateDefaultItem(int id)
        {
            var item = new AppThemeItemStateCurvedPanel(id);
            Color blue = Color.FromArgb(57, 52, 206);
            item.BackColor = item.EnabledBackColor = Color.FromArgb(235, 235, 240);
            item.ForeColor = item.EnabledForeColor = Color.Black;
            item.EnabledPushedBackColor = item.EnabledPushingBackColor = blue;
            item.EnabledPushedForeColor = item.EnabledPushingForeColor = Color.White;
            item.BorderColor = item.EnabledBorderColor = item.EnabledPushedBorderColor = Color.FromArgb(132, 130, 132);
            item.DisabledBackColor = item.DisabledPushedBackColor = Color.FromArgb(245, 245, 245);
            item.DisabledForeColor = item.DisabledPushedForeColor = DefaultVisual.NoirDisabled;
            item.EnabledBorderWidth = item.EnabledPushedBorderWidth = item.EnabledPushingBorderWidth = item.DisabledBorderWidth = item.DisabledPushedBorderWidth = 2;
            switch (id)
            {
                case (int)ThemeEnum.FormBackground:
                case (int)ThemeEnum.FormDialogBackground:
                case (int)ThemeEnum.ButtonOnWhitePanel:
                case AppThemeItemNumber.BackgroundColorBlank:
                case AppThemeItemNumber.BackgroundColor:
                    item.BackColor = item.EnabledBackColor = Color.White;
                    break;
                case (int)ThemeEnum.FormDialogBorder:
                case (int)ThemeEnum.FormsTitleBar:
                case (int)ThemeEnum.DataGridHeader:
                case (int)ThemeEnum.DataGridHeaderOnBanner:
                case (int)ThemeEnum.CalendarHeaderMonthBackground:
                case AppThemeItemNumber.ForeBackgroundColorHighlighted:
                    item.BackColor = item.EnabledBackColor = blue;
                    item.ForeColor = item.EnabledForeColor = Color.White;
                    break;
                case (int)ThemeEnum.LateralBannerBackground:
                case AppThemeItemNumber.BackgroundColorMenu:
                    item.BackColor = item.EnabledBackColor = DefaultVisual.BleuPale;
                    break;
                case (int)ThemeEnum.Transparent:
                    item.BackColor = item.EnabledBackColor = Color.Empty;
                    break;
            }
            return item;
        }
    }
}
