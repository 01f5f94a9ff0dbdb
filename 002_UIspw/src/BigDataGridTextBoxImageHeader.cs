/*
 * Provides a column header that shows an image beside a text box, which the base column picks when
 * it has a header image and a non-empty header text. InitializeControl builds the control with the
 * header image for both states, fills its text box with HeaderText or MemberName, and sizes the
 * text part to leave room for the image. GetValue and SetValue go through the same text box,
 * returning null or doing nothing when there is none. SetDefaultTheme applies an input panel theme
 * that depends on whether the grid is on a banner.
 */
using System.Windows.Forms;
using UIspw;

namespace UIspw
{
    /// <summary>
    /// Contrôle personnalisé pour l'entête de texte en entrée avec image.
    /// </summary>
    public class BigDataGridTextBoxImageHeader : BigDataGridHeader
    {
        #region Constructeur

        public BigDataGridTextBoxImageHeader(BigDataGrid dataGrid, BigDataGridColumn column, int columnIndex)
            : base(dataGrid, column, columnIndex)
        {
        }

        #endregion

        #region Méthodes

        protected override object GetValue()
        {
            TextBox tBox = ((SPWBigTextBoxImage)_control).TextBox;
            if (tBox != null)
            {
                return tBox.Text;
            }

            return null;
        }

        /// <summary>
        /// Initialisation du contrôle personnalisé.
        /// </summary>
        protected override void InitializeControl()
        {
            SPWBigTextBoxImage spw = new SPWBigTextBoxImage(_column.HeaderImage, _column.HeaderImage, null, _dataGrid._dataGridPanel);
            _control = spw;

            TextBox tBox = ((SPWBigTextBoxImage)_control).TextBox;
            if (tBox != null)
            {
                tBox.Text = _column.HeaderText ?? _column.MemberName;
            }

            spw.HaveState = false;
            spw.IsInputSquaredRatio = false;
            // The text part's share of the width in percent is the column width less one and a
            // half image widths, over the column width; for a width of 100 and an image 20 wide,
            // 100 * (100 - 30) / 100 gives 70. HeaderImage must not be null here.
            spw.InputControlPercentSize = 100d * (_column.Width - 1.5 * _column.HeaderImage.GetWidth()) / _column.Width;
            spw.InputTextAlign = _column.HeaderAlign;
            spw.IsToggle = false;
            // The value's line limit comes from the grid's HeaderMaxLines.
            spw.MaxLinesInValue = _dataGrid.HeaderMaxLines;
            spw.Width = _column.Width;
        }

        public override void SetDefaultTheme()
        {
            // The base theme is applied first, then the input panel gets the on-banner theme or
            // the normal header theme; both are skipped when the control is not a BigControlBase
            // or has no input panel.
            base.SetDefaultTheme();

            if (_dataGrid._isOnBanner)
            {
                Dravator.Framework.Windows.Forms.BigControlBase bigControl = _control as Dravator.Framework.Windows.Forms.BigControlBase;
                if ((bigControl != null) && (bigControl.InputPanel != null))
                {
                    UIspw.Theme.AppThemeHelper.SetThemeItem<UIspw.Theme.DataGridHeaderInfoOnBannerTheme>(bigControl.InputPanel);
                }
            }
            else
            {
                Dravator.Framework.Windows.Forms.BigControlBase bigControl = _control as Dravator.Framework.Windows.Forms.BigControlBase;
                if ((bigControl != null) && (bigControl.InputPanel != null))
                {
                    UIspw.Theme.AppThemeHelper.SetThemeItem<UIspw.Theme.DataGridHeaderInfoTheme>(bigControl.InputPanel);
                }
            }
        }

        protected override void SetValue(object value)
        {
            TextBox tBox = ((SPWBigTextBoxImage)_control).TextBox;
            if (tBox != null)
            {
                // Null becomes an empty text; any other value shows its ToString text.
                tBox.Text = value == null ? string.Empty : value.ToString();
            }
        }

        #endregion
    }
}
