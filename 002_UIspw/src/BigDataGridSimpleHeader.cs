/*
 * Provides the plain text header of a grid column, built on a BigSimpleButton whose info control
 * is expected to be a Label holding the caption. The caption starts as the column's HeaderText, or
 * its MemberName when HeaderText is null, aligned with HeaderAlign and limited to the grid's
 * HeaderMaxLines. GetValue and SetValue read and write that label's text. MaxLines exposes the
 * button's caption line limit. The button neither keeps a pushed state nor toggles.
 */
using System.Windows.Forms;
using UIspw;
using Dravator.Framework.Windows.Forms;

namespace UIspw
{
    /// <summary>
    /// Contrôle personnalisé pour l'entête de contrôle LDG simple.
    /// C'est à dire un simple texte.
    /// </summary>
    public class BigDataGridSimpleHeader : BigDataGridHeader
    {
        #region Constructeur

        public BigDataGridSimpleHeader(BigDataGrid dataGrid, BigDataGridColumn column, int columnIndex)
            : base(dataGrid, column, columnIndex)
        {
        }

        #endregion

        #region Méthodes

        protected override object GetValue()
        {
            BigSimpleButton spb = (BigSimpleButton)_control;
            // If the info control is not a Label, the header has no readable value and null is
            // returned.
            Label lab = spb.InfoControl as Label;
            if (lab != null)
            {
                return lab.Text;
            }
            return null;
        }

        /// <summary>
        /// Initialisation du contrôle personnalisé.
        /// </summary>
        protected override void InitializeControl()
        {
            BigSimpleButton spb = new BigSimpleButton(null, _dataGrid._dataGridPanel);
            _control = spb;

            Label lab = spb.InfoControl as Label;
            if (lab != null)
            {
                lab.TextAlign = _column.HeaderAlign;
                // The fallback applies only to null, so an empty HeaderText gives an empty caption
                // rather than MemberName.
                lab.Text = _column.HeaderText ?? _column.MemberName;
            }

            spb.HaveState = false;
            spb.IsToggle = false;
            // The caption line limit comes from the grid, so every simple header starts with the
            // same value.
            spb.MaxLinesInCaption = _dataGrid.HeaderMaxLines;
            spb.Width = _column.Width;
        }

        protected override void SetValue(object value)
        {
            BigSimpleButton spb = (BigSimpleButton)_control;
            Label lab = spb.InfoControl as Label;
            if (lab != null)
            {
                // Null becomes an empty caption; any other value shows its ToString text, for
                // example the integer 12 shows as "12".
                lab.Text = value == null ? string.Empty : value.ToString();
            }
        }

        #endregion

        #region Propriétés

        internal int MaxLines
        {
            get
            {
                // When the control is not a BigControlBase, the getter reports 0 and the setter
                // does nothing.
                Dravator.Framework.Windows.Forms.BigControlBase baseCtrl = _control as Dravator.Framework.Windows.Forms.BigControlBase;
                if (baseCtrl != null)
                {
                    return baseCtrl.MaxLinesInCaption;
                }

                return 0;
            }
            set
            {
                Dravator.Framework.Windows.Forms.BigControlBase baseCtrl = _control as Dravator.Framework.Windows.Forms.BigControlBase;
                // The limit is written only when it differs from the current one.
                if ((baseCtrl != null) && (value != baseCtrl.MaxLinesInCaption))
                {
                    baseCtrl.MaxLinesInCaption = value;
                }
            }
        }

        #endregion
    }
}
