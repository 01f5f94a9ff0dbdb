/*
 * Specializes BigComboBox with theme selection and a hide routine that hands the drop-down list
 * back to the control it was first attached to. The constructors record that control and whether
 * the combo sits on the banner, then apply the matching theme items to the combo, its input panel
 * and its info panel. HideAndRefreshParent hides BLB, returns it to that control at the same
 * screen position, and clears the shown and pushed states.
 */
using System;
using System.Collections.Generic;
using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;
using System.Drawing;

namespace UIspw
{
    public class SPWBigComboBox : BigComboBox
    {
        #region Variables

        /// <summary>
        /// Le parent qui affiche le BigList
        /// </summary>
        private Control _parent;
        /// <summary>
        /// Selects the ButtonCancel theme family instead of the Button family in SetDefaultTheme.
        /// </summary>
        private Boolean _isComboOnBanner;

        #endregion

        #region Contructors
        public SPWBigComboBox(ComboBox comboBox, Control parentToAttach, AnchorStyles anchorList)
            : this(comboBox, parentToAttach, anchorList, false, false)
        {
        }

        /// <summary>
        /// One flag places both the combo and its list on the banner.
        /// </summary>
        public SPWBigComboBox(ComboBox comboBox, Control parentToAttach, AnchorStyles anchorList, Boolean isOnBanner)
            : this(comboBox, parentToAttach, anchorList, isOnBanner, isOnBanner)
        {
        }

        public SPWBigComboBox(ComboBox comboBox, Control parentToAttach, AnchorStyles anchorList, Boolean isComboOnBanner, Boolean isListOnBanner)
            : base(comboBox, parentToAttach, anchorList, isListOnBanner)
        {
            this._parent = parentToAttach;
            _isComboOnBanner = isComboOnBanner;
            // Runs after _isComboOnBanner is assigned, so the banner choice decides which theme
            // items apply.
            SetDefaultTheme();
        }

        #endregion

        #region Theme

        protected override void SetDefaultTheme()
        {
            if (_isComboOnBanner)
            {
                AppThemeManager.Instance.SetThemeItem(this, (int)AppThemeManager.DefaultThemeItems.ButtonCancel);
                AppThemeManager.Instance.SetThemeItem(this.InputPanel, (int)AppThemeManager.DefaultThemeItems.ButtonCancelInput);
                AppThemeManager.Instance.SetThemeItem(this.InfoPanel, (int)AppThemeManager.DefaultThemeItems.ButtonCancelInfo);
            }
            else
            {            
                AppThemeManager.Instance.SetThemeItem(this, (int)AppThemeManager.DefaultThemeItems.Button);
                AppThemeManager.Instance.SetThemeItem(this.InputPanel, (int)AppThemeManager.DefaultThemeItems.ButtonInput);
                AppThemeManager.Instance.SetThemeItem(this.InfoPanel, (int)AppThemeManager.DefaultThemeItems.ButtonInfo);            
            }
        }

        #endregion

        #region Others


        public override void HideAndRefreshParent()
        {
            // Calling this while already hidden does nothing.
            if (!Showed)
            {
                return;
            }

            try
            {
                if (this.Parent != null)
                {
                    // Layout of the combo's parent is suspended while the list moves and resumed
                    // in finally, even if the move throws.
                    this.Parent.SuspendLayout();
                }

                BLB.Hide();

                Point p;
                // The absolute location is captured before reparenting, because relative
                // coordinates change meaning under a different parent.
                ControlsSizeHelper.GetAbsoluteLocation(BLB, out p);                

                //Comme on bidouille le contenu du parent (enlever la liste de la liste du parent qui l'affiche
                //et remplacer par ce qu'il y avait avant sinon sinon y'a un PB a force de cacher/afficher par exemple
                //une pulldown dans le banner
                BLB.Parent.Controls.Remove(BLB);
                // Moves BLB from whichever control currently holds it back to the control given at
                // construction, then restores the captured screen position.
                _parent.Controls.Add(BLB);

                ControlsSizeHelper.SetAbsoluteLocation(BLB, p);

                Showed = false;
            }
            finally
            {
                if (this.Parent != null)
                {
                    this.Parent.ResumeLayout(true);
                }
            }

            // Cleared only after a completed hide; the early return and an exception both leave
            // Pushed unchanged.
            Pushed = false;
        }
        #endregion
    }
}
