/*
 * Wraps both BigListBox constructors and, once the base constructor has run, resets
 * _selectedInViewType to its enum default, whatever value the base assigned.
 */
using System;
using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw
{
    public class SPWBigListBox : BigListBox
    {
        #region Contructors

        public SPWBigListBox(Control initialListControl, Control parentToAttach)
            : base(initialListControl, parentToAttach)
        {
            _selectedInViewType = default(BigListControlBase.SelectedInViewTypeEnum);
        }

        public SPWBigListBox(Control initialListControl, Control parentToAttach, Boolean isOnBanner)
            : base(initialListControl, parentToAttach, isOnBanner)
        {
            _selectedInViewType = default(BigListControlBase.SelectedInViewTypeEnum);
        }

        #endregion
    }
}
