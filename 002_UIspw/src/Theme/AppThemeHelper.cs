using System;
using System.Collections.Generic;
using System.Linq;
using Dravator.Framework.Windows.Forms;

namespace UIspw.Theme
{
    /// <summary>
    /// Helps application themes to work with customized controls.
    /// </summary>
    public static class AppThemeHelper
    {
        #region Fields.

        /// <summary>
        /// Null until DiurneTheme is first read; afterwards the same theme object is returned.
        /// </summary>
        private static AppTheme _diurneTheme = null;
        /// <summary>
        /// One instance per theme item type, filled by DefineThemeItem; its entries are the same
        /// objects that were added to the Diurne theme.
        /// </summary>
        private static Dictionary<Type, AppThemeItem> _typeThemeItem = new Dictionary<Type, AppThemeItem>();

        #endregion

        #region Methods.

        /// <summary>
        /// Copies the AppThemeItem instance.
        /// </summary>
        /// <param name="source">Source instance.</param>
        /// <param name="target">Target instance.</param>
        public static void CopyThemeItem(AppThemeItem source, AppThemeItem target)
        {
            target.ColorTransformForbidden = source.ColorTransformForbidden;
        }

        /// <summary>
        /// Copies the AppThemeItemControl instance.
        /// </summary>
        /// <param name="source">Source instance.</param>
        /// <param name="target">Target instance.</param>
        public static void CopyThemeItem(AppThemeItemControl source, AppThemeItemControl target)
        {
            // The explicit cast makes the call go to the base overload; without it, overload
            // resolution picks this same method and it recurses until the stack overflows.
            CopyThemeItem((AppThemeItem)source, (AppThemeItem)target);

            target.BackColor = source.BackColor;
            // The font is cloned so that each item owns its own instance; a null source font
            // leaves the target's font as it was instead of clearing it.
            if (source.Font != null)
                target.Font = (System.Drawing.Font)source.Font.Clone();
            target.ForeColor = source.ForeColor;
        }

        /// <summary>
        /// Copies the AppThemeItemCurvedPanel instance.
        /// </summary>
        /// <param name="source">Source instance.</param>
        /// <param name="target">Target instance.</param>
        public static void CopyThemeItem(AppThemeItemCurvedPanel source, AppThemeItemCurvedPanel target)
        {
            // Each overload copies only the fields its own level adds and passes the inherited
            // ones down the chain, from AppThemeItem upwards.
            CopyThemeItem((AppThemeItemControl)source, (AppThemeItemControl)target);

            target.BorderColor = source.BorderColor;
            target.BorderColorInternal = source.BorderColorInternal;
        }

        /// <summary>
        /// Copies the AppThemeItemStateCurvedPanel instance.
        /// </summary>
        /// <param name="source">Source instance.</param>
        /// <param name="target">Target instance.</param>
        public static void CopyThemeItem(AppThemeItemStateCurvedPanel source, AppThemeItemStateCurvedPanel target)
        {
            // Same chain for the state panel; every enabled, disabled, pushing and pushed value is
            // copied one by one.
            CopyThemeItem((AppThemeItemCurvedPanel)source, (AppThemeItemCurvedPanel)target);

            target.DisabledBackColor = source.DisabledBackColor;
            target.DisabledBorderColor = source.DisabledBorderColor;
            target.DisabledBorderColorInternal = source.DisabledBorderColorInternal;
            target.DisabledBorderWidth = source.DisabledBorderWidth;
            target.DisabledBorderWidthInternal = source.DisabledBorderWidthInternal;
            target.DisabledForeColor = source.DisabledForeColor;
            target.DisabledPushedBackColor = source.DisabledPushedBackColor;
            target.DisabledPushedBorderColor = source.DisabledPushedBorderColor;
            target.DisabledPushedBorderColorInternal = source.DisabledPushedBorderColorInternal;
            target.DisabledPushedBorderWidth = source.DisabledPushedBorderWidth;
            target.DisabledPushedBorderWidthInternal = source.DisabledPushedBorderWidthInternal;
            target.DisabledPushedForeColor = source.DisabledPushedForeColor;
            target.EnabledBackColor = source.EnabledBackColor;
            target.EnabledBorderColor = source.EnabledBorderColor;
            target.EnabledBorderColorInternal = source.EnabledBorderColorInternal;
            target.EnabledBorderWidth = source.EnabledBorderWidth;
            target.EnabledBorderWidthInternal = source.EnabledBorderWidthInternal;
            target.EnabledForeColor = source.EnabledForeColor;
            target.EnabledPushedBackColor = source.EnabledPushedBackColor;
            target.EnabledPushedBorderColor = source.EnabledPushedBorderColor;
            target.EnabledPushedBorderColorInternal = source.EnabledPushedBorderColorInternal;
            target.EnabledPushedBorderWidth = source.EnabledPushedBorderWidth;
            target.EnabledPushedBorderWidthInternal = source.EnabledPushedBorderWidthInternal;
            target.EnabledPushedForeColor = source.EnabledPushedForeColor;
            target.EnabledPushingBackColor = source.EnabledPushingBackColor;
            target.EnabledPushingBorderColor = source.EnabledPushingBorderColor;
            target.EnabledPushingBorderColorInternal = source.EnabledPushingBorderColorInternal;
            target.EnabledPushingBorderWidth = source.EnabledPushingBorderWidth;
            target.EnabledPushingBorderWidthInternal = source.EnabledPushingBorderWidthInternal;
            target.EnabledPushingForeColor = source.EnabledPushingForeColor;
        }

        /// <summary>
        /// Defines a custom theme item on AppThemeManager.Instance.DiurneTheme theme.
        /// </summary>
        /// <typeparam name="TThemeItem">Type of theme item to instanciate and put on theme.</typeparam>
        /// <exception cref="System.ArgumentNullException">
        /// If themeItemType is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// If themeItemType is not an inheritor of AppThemeItem.
        /// </exception>
        /// <exception cref="System.MissingMethodException">
        /// If themeItemType has no public constructor without argument.
        /// </exception>
        public static void DefineThemeItem<TThemeItem>()
            where TThemeItem : AppThemeItem
        {
            DefineThemeItem(typeof(TThemeItem));
        }

        /// <summary>
        /// Validates the type, creates one instance through its public parameterless constructor,
        /// then registers it both here and on the Diurne theme.
        /// </summary>
        public static void DefineThemeItem(Type themeItemType)
        {
            if (themeItemType == null)
                throw new ArgumentNullException("themeItemType");

            if (!themeItemType.IsSubclassOf(typeof(AppThemeItem)))
            {
                string message = String.Format("{0} doit dériver de AppThemeItem.", themeItemType.Name);
                throw new ArgumentException(message, "themeItemType");
            }

            // An empty type array matches only a public constructor without arguments; a
            // constructor that is not public is not found and is reported as missing.
            var constructorInfo = themeItemType.GetConstructor(new Type[] { });
            if (constructorInfo == null)
            {
                string message = String.Format("{0} doit avoir un constructeur public sans argument.", themeItemType.FullName);
                throw new MissingMethodException(message);
            }

            // Each call builds a new instance and replaces any earlier one in both places, so a
            // second definition discards the earlier item and its settings.
            var themeItem = (AppThemeItem)constructorInfo.Invoke(null);
            _typeThemeItem[themeItemType] = themeItem;

            // The theme stores the item under the name given to its base constructor; the shown
            // items pass their type's FullName, the same key SetThemeItem uses below.
            DiurneTheme.AddOrReplaceThemeItem(themeItem);
        }

        /// <summary>
        /// Retrieves the custom theme item for theme.
        /// </summary>
        /// <param name="themeItemType">Type of theme item to retrieve.</param>
        /// <returns>The theme item on AppThemeManager.Instance.DiurneTheme theme.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// If themeItemType is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// If themeItemType is not an inheritor of AppThemeItem.
        /// </exception>
        public static TThemeItem GetThemeItem<TThemeItem>()
            where TThemeItem : AppThemeItem
        {
            return (TThemeItem)GetThemeItem(typeof(TThemeItem));
        }

        public static AppThemeItem GetThemeItem(Type themeItemType)
        {
            if (themeItemType == null)
                throw new ArgumentNullException("themeItemType");

            if (!themeItemType.IsSubclassOf(typeof(AppThemeItem)))
            {
                string message = String.Format("{0} doit dériver de AppThemeItem.", themeItemType.Name);
                throw new ArgumentException(message, "themeItemType");
            }

            // A type that was never defined is created on first request, so this never returns a
            // missing entry.
            if (!_typeThemeItem.ContainsKey(themeItemType))
                DefineThemeItem(themeItemType);

            return _typeThemeItem[themeItemType];
        }

        /// <summary>
        /// Attach the custom theme item to a list of control.
        /// </summary>
        /// <typeparam name="TThemeItem">Type of theme item to attach.</typeparam>
        /// <param name="controls">Controls to controls to attach.</param>
        /// <exception cref="System.ArgumentNullException">
        /// If themeItemType or controls is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// If themeItemType is not an inheritor of AppThemeItem.
        /// </exception>
        public static void SetThemeItem<TThemeItem>(params System.Windows.Forms.Control[] controls)
            where TThemeItem : AppThemeItem
        {
            SetThemeItem(typeof(TThemeItem), controls);
        }

        /// <summary>
        /// Attach the custom theme item to a list of control.
        /// </summary>
        /// <param name="themeItemType">Type of theme item to attach.</param>
        /// <param name="controls">Controls to controls to attach.</param>
        /// <exception cref="System.ArgumentNullException">
        /// If themeItemType or controls is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// If themeItemType is not an inheritor of AppThemeItem.
        /// </exception>
        public static void SetThemeItem(Type themeItemType, params System.Windows.Forms.Control[] controls)
        {
            if (themeItemType == null)
                throw new ArgumentNullException("themeItemType");

            if (!themeItemType.IsSubclassOf(typeof(AppThemeItem)))
            {
                string message = String.Format("{0} doit dériver de AppThemeItem.", themeItemType.Name);
                throw new ArgumentException(message, "themeItemType");
            }

            if (controls == null)
                throw new ArgumentNullException("controls");

            // Rejects an empty array as well as one holding only nulls.
            if (controls.Count(c => c != null) == 0)
                throw new ArgumentException("Au moins un controle non null attendu.");

            // The type must be registered on the theme before the manager is asked to attach it by
            // name.
            if (!_typeThemeItem.ContainsKey(themeItemType))
                DefineThemeItem(themeItemType);

            foreach (var control in controls)
                AppThemeManager.Instance.SetThemeItem(control, themeItemType.FullName);
        }

        #endregion

        #region Properties.

        /// <summary>
        /// Gets the not empty "Diurne" theme.
        /// The real main theme is AppThemeManager.Instance.GetTheme(-100), but this property
        /// ensures that it is initialized.
        /// </summary>
        public static AppTheme DiurneTheme
        {
            get
            {
                // If the manager returns null, the lookup is repeated on the next read instead of
                // caching null.
                if (AppThemeHelper._diurneTheme == null)
                    AppThemeHelper._diurneTheme = AppThemeManager.Instance.GetTheme(-100);

                return AppThemeHelper._diurneTheme;
            }
        }

        #endregion
    }
}
