/*
 * Provides the selector column header as a toggle check box wrapped in a BigCheckBox. The header's
 * value is the check box state as a bool. Any change of that state, whether made by the user or
 * through SetValue, tells the grid that the header changed and then that it is synchronized.
 * Pushed is read from the wrapping control rather than from the check box state. InitializeControl
 * has to run before GetValue, SetValue or Pushed, since they use the fields it fills.
 */
using System;
using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace UIspw
{
    /// <summary>
    /// Contrôle personnalisé pour l'entête de sélecteur.
    /// C'est à dire une case à cocher.
    /// </summary>
    public class BigDataGridSelectorHeader : BigDataGridHeader
    {
        #region Constructeur

        public BigDataGridSelectorHeader(BigDataGrid dataGrid, BigDataGridColumn column, int columnIndex)
            : base(dataGrid, column, columnIndex)
        {
        }

        #endregion

        #region Méthodes

        protected override object GetValue()
        {
            // Only Checked counts as true, so Unchecked and Indeterminate both give false.
            return (_checkBox.CheckState == CheckState.Checked);
        }

        protected override void SetValue(object value)
        {
            // Values that are not a bool, null included, are ignored and leave the check box as it
            // is.
            if (value is bool)
            {
                _checkBox.CheckState = ((bool)value ? CheckState.Checked : CheckState.Unchecked);
            }
        }

        /// <summary>
        /// Runs on every change of CheckState, including one made by SetValue, but not when the
        /// same state is assigned again.
        /// </summary>
        private void _checkBox_CheckStateChanged(Object sender, EventArgs e)
        {
            //
            // Simulation de l'enfoncement de la souris sur la case à cocher.
            //
            _dataGrid.OnCellChanged(this);
            _dataGrid.OnCellSynchronized(this);
        }

        /// <summary>
        /// Initialisation du contrôle personnalisé.
        /// </summary>
        protected override void InitializeControl()
        {
            _checkBox = new CheckBox();
            // The check box is handed to the BigCheckBox, which becomes the header's control;
            // _checkBox is kept so that its state can be read and set directly.
            BigCheckBox bc = new BigCheckBox(_checkBox, null, _dataGrid._dataGridPanel, Dravator.Framework.Windows.Forms.BigControlBase.VisibleElementsEnum.InputVisible);
            _control = bc;

            bc.HaveState = true;
            bc.IsToggle = true;
            bc.Width = _column.Width;

            _checkBox.CheckStateChanged += new System.EventHandler(_checkBox_CheckStateChanged);
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// Indique si l'élément est enfoncé ou non.
        /// </summary>
        protected internal override bool Pushed
        {
            get
            {
                return ((BigCheckBox)_control).Pushed;
            }
            set
            {
                BigCheckBox bc = (BigCheckBox)_control;
                // Assigns only when the value differs from the current pushed flag.
                if (value != bc.Pushed)
                {
                    bc.Pushed = value;
                }
            }
        }

        #endregion

        #region Champs

        private CheckBox _checkBox;

        #endregion
    }
}
