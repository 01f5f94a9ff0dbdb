using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Dravator.Framework.Drawing;
using Dravator.Framework.Windows.Forms;
using Mivimex;
using UIspw.Theme;

namespace UIspw
{
    #region BigDataGridCell

    /// <summary>
    /// Wraps a <see cref="StateCurvedPanel"/> that represents a cell of
    /// a <see cref="BigDataGrid"/>.
    /// </summary>
    /// <remarks>
    /// This class is abstract because it can represent different types of data.
    /// To get an instance of this class, use an adapted derived implementation,
    /// such as <see cref="BigDataGridTextBoxCell"/>.
    /// </remarks>
    public abstract class BigDataGridCell
    {
        #region Fields

        protected BigDataGrid _dataGrid;
        protected BigDataGridColumn _column;
        protected StateCurvedPanel _control;
        protected int _columnIndex;
        protected int _rowIndex;
        protected bool _raiseCellChanged;

        #endregion

        #region Constructor

        private BigDataGridCell()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Instanciates a new cell.
        /// </summary>
        /// <param name="dataGrid">
        /// The <see cref="BigDataGrid"/> in which the cell resides.
        /// </param>
        /// <param name="column">
        /// The <see cref="BigDataGridColumn"/> in which the cell resides.
        /// </param>
        /// <param name="rowIndex">
        /// The index of the row in which the cell resides.
        /// This can be -1 to represent column headers.
        /// </param>
        /// <param name="columnIndex">
        /// The index of the column in which the cell resides.
        /// </param>
        public BigDataGridCell(BigDataGrid dataGrid, BigDataGridColumn column, int rowIndex, int columnIndex)
        {
            if (dataGrid == null)
            {
                throw new ArgumentNullException("dataGrid");
            }
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            // -1 is allowed and marks a header cell; lower values are rejected.
            if (rowIndex < -1)
            {
                throw new ArgumentOutOfRangeException("rowIndex");
            }
            if (columnIndex < 0)
            {
                throw new ArgumentOutOfRangeException("columnIndex");
            }
            _dataGrid = dataGrid;
            _column = column;
            _rowIndex = rowIndex;
            _columnIndex = columnIndex;
            // InitializeControl is a virtual call made from this base constructor, so it runs
            // before any derived constructor body. Fields a derived constructor assigns, such as
            // _adapter in the picture cells, are still null here and in InitializeEditor and
            // SetDefaultTheme.
            InitializeControl();
            // Every InitializeControl must assign _control, because every step below uses it.
            if (_control == null)
            {
                throw new NullReferenceException("Le controle de la cellule n'est pas instancié.");
            }
            BigComboBoxEx.CollapseAllOnControlClick(_control);
            InitializeEditor();
            SetDefaultTheme();

            _control.Click += _control_Click;
            // Until this line the flag keeps its default of false, so change handlers fired while
            // the control, editor and theme are being built do not reach the grid. The one
            // exception is SetDataSource, which turns the flag on early.
            _raiseCellChanged = true;
        }

        #endregion

        #region Overridables Control Events

        protected virtual void _control_Click(object sender, EventArgs e)
        {
            _dataGrid.OnCellClick(this);
        }

        #endregion

        #region Members

        /// <summary>
        /// Gets the item of the row to which the current cell belongs.
        /// </summary>
        /// <returns>
        /// The item of the row to which the current cell belongs.
        /// </returns>
        /// <remarks>
        /// If the cell is located on the first header row, this method returns null.
        /// </remarks>
        public object GetRowItem()
        {
            // Header cells have no bound row.
            if (_rowIndex == -1)
            {
                return null;
            }
            return _dataGrid.GetRowItem(_rowIndex);
        }

        protected abstract object GetValue();

        /// <summary>
        /// Initializes the <see cref="StateCurvedPanel"/> control of the cell.
        /// </summary>
        /// <remarks>
        /// Each derived class must implement this method to adjust the control type
        /// to its own needs.
        /// </remarks>
        protected abstract void InitializeControl();

        protected abstract void SetValue(object value);

        internal protected virtual void InitializeEditor()
        {
        }

        /// <summary>
        /// Calls <see cref="BigDataGrid.SynchronizeCell"/> to replace the
        /// content of the current cell by the value of bound data item of the cell.
        /// </summary>
        public void ResetValue()
        {
            // Header cells have no bound row to resynchronize.
            if (_rowIndex != -1)
            {
                _dataGrid.SynchronizeCell(this);
            }
        }

        /// <summary>
        /// Sets cell theme color.
        /// </summary>
        public virtual void SetDefaultTheme()
        {
            if (_dataGrid._isOnBanner)
            {
                // Attention: on ne doit modifier que les valeurs de theme sur la banniere
                AppThemeHelper.SetThemeItem<DataGridCellOnBannerTheme>(_control);

                // Only BigControlBase controls have an info panel to theme.
                BigControlBase ctl = _control as BigControlBase;

                // Ctl peut etre nul si ceci est une cellule d'entete
                if (ctl != null && ctl.InfoPanel != null)
                {
                    AppThemeHelper.SetThemeItem<DataGridCellInfoOnBannerTheme>(ctl.InfoPanel);
                }
            }
            else
            {
                AppThemeHelper.SetThemeItem<DataGridCellTheme>(_control);

                BigControlBase ctl = _control as BigControlBase;

                // Ctl peut etre nul si ceci est une cellule d'entete
                if (ctl != null && ctl.InfoPanel != null)
                {
                    AppThemeHelper.SetThemeItem<DataGridCellInfoTheme>(ctl.InfoPanel);
                }
            }
        }

        /// <summary>
        /// Gets a textual representation of the current cell.
        /// </summary>
        /// <returns>
        /// The name of the associated column.
        /// </returns>
        public override string ToString()
        {
            return _column.ToString();
        }

        /// <summary>
        /// Updates cell visual for the new theme.
        /// </summary>
        public virtual void UpdateVisual()
        {
            _control.UpdateVisual();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the column to which the current cell belongs.
        /// </summary>
        public BigDataGridColumn Column
        {
            get
            {
                return _column;
            }
        }
        public int ColumnIndex
        {
            get
            {
                return _columnIndex;
            }
        }
        /// <summary>
        /// Gets the <see cref="StateCurvedPanel"/> control that represents the
        /// cell.
        /// </summary>
        public StateCurvedPanel Control
        {
            get
            {
                return _control;
            }
        }
        /// <summary>
        /// Gets the grid to which the current cell belongs.
        /// </summary>
        public BigDataGrid DataGrid
        {
            get
            {
                return _dataGrid;
            }
        }
        /// <summary>
        /// Gets the index in <see cref="BigDataGrid.Items"/> that corresponds to the bound item of the
        /// cell.
        /// </summary>
        public int ItemIndex
        {
            get
            {
                // Header cells map to no item.
                if (_rowIndex == -1)
                {
                    return -1;
                }
                return _dataGrid.GetItemIndex(_rowIndex);
            }
        }
        /// <summary>
        /// Gets the index of the row that contains this cell.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return _rowIndex;
            }
        }
        internal object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                try
                {
                    // Programmatic writes go through here with change events off, so loading a
                    // bound value does not report a user edit. The finally block turns events back
                    // on even if SetValue throws.
                    _raiseCellChanged = false;
                    SetValue(value);
                }
                finally
                {
                    _raiseCellChanged = true;
                }
            }
        }

        /// <summary>
        /// Détermine si l'état enfoncé du contrôle doit être affiché.
        /// </summary>
        protected internal abstract bool Pushed
        {
            get;
            set;
        }
        #endregion
    }

    #endregion

    #region BigDataGridCheckBoxCell

    /// <summary>
    /// Wraps a <see cref="BigCheckBox"/> that represents a cell of
    /// a <see cref="BigDataGrid"/>.
    /// </summary>
    public class BigDataGridCheckBoxCell : BigDataGridCell
    {
        #region Fields

        private CheckBox _checkBox;
        private bool _pushed;

        #endregion

        #region Constructors

        /// <summary>
        /// Instanciates a new cell.
        /// </summary>
        /// <param name="dataGrid">
        /// The <see cref="BigDataGrid"/> in which the cell resides.
        /// </param>
        /// <param name="column">
        /// The <see cref="BigDataGridCheckBoxColumn"/> in which the cell resides.
        /// </param>
        /// <param name="rowIndex">
        /// The index of the row in which the cell resides.
        /// This can be -1 to represent column headers.
        /// </param>
        /// <param name="columnIndex">
        /// The index of the column in which the cell resides.
        /// </param>
        public BigDataGridCheckBoxCell(BigDataGrid dataGrid, BigDataGridCheckBoxColumn column, int rowIndex, int columnIndex)
            : base(dataGrid, column, rowIndex, columnIndex)
        {
        }

        #endregion

        #region Control events

        private void _checkBox_CheckStateChanged(object sender, EventArgs e)
        {
            // Programmatic writes through Value arrive here with the flag off and are not
            // reported.
            if (!_raiseCellChanged)
            {
                return;
            }
            // The change is reported first and then the synchronization, in that order.
            _dataGrid.OnCellChanged(this);
            _dataGrid.OnCellSynchronized(this);
        }

        #endregion

        #region Members

        protected override object GetValue()
        {
            // Only Checked reads as true, so Indeterminate reads as false.
            return _checkBox.CheckState == CheckState.Checked;
        }

        /// <summary>
        /// Initializes a new <see cref="BigCheckBox"/> cell control.
        /// </summary>
        protected override void InitializeControl()
        {
            _checkBox = new CheckBox();
            BigCheckBox bigCheckBox = new BigCheckBox(_checkBox, null, _dataGrid._dataGridPanel, BigCheckBox.VisibleElementsEnum.Value);
            _control = bigCheckBox;
            bigCheckBox.HaveState = true;
            bigCheckBox.IsToggle = true;
            bigCheckBox.Width = _column.Width;

            _checkBox.CheckStateChanged += _checkBox_CheckStateChanged;
        }

        protected override void SetValue(object value)
        {
            // Non-bool values, null included, leave the check state unchanged.
            if (value is bool)
            {
                _checkBox.CheckState = ((bool)value ? CheckState.Checked : CheckState.Unchecked);
            }
        }

        public override void UpdateVisual()
        {
            base.UpdateVisual();
            // This flips _pushed and then assigns back the old value, so the setter's change guard
            // always passes. The pushed or normal colors are then re-applied from the new theme
            // while the pressed state stays the same.
            bool newValue = _pushed;
            _pushed = !_pushed;
            Pushed = newValue;
        }

        protected internal override bool Pushed
        {
            get
            {
                return _pushed;
            }
            set
            {
                if (value != _pushed)
                {
                    _pushed = value;
                    // The cast holds because InitializeControl always creates a BigCheckBox.
                    BigCheckBox bigCheckbox = (BigCheckBox)_control;
                    if (_pushed)
                    {
                        bigCheckbox.InputPanel.BackColor = bigCheckbox.EnabledCheckPushedBackColor;
                        bigCheckbox.CheckBackColor = bigCheckbox.EnabledCheckPushedBackColor;
                        bigCheckbox.CheckBorderColor = bigCheckbox.EnabledPushedForeColor;
                    }
                    else
                    {
                        bigCheckbox.InputPanel.BackColor = bigCheckbox.EnabledCheckBackColor;
                        bigCheckbox.CheckBackColor = bigCheckbox.EnabledCheckBackColor;
                        bigCheckbox.CheckBorderColor = bigCheckbox.EnabledCheckBorderColor;
                    }
                }
            }
        }

        #endregion
    }

    #endregion

    #region BigDataGridComboBoxCell

    /// <summary>
    /// Wraps a <see cref="BigComboBox"/> that represents a cell of
    /// a <see cref="BigDataGrid"/>.
    /// </summary>
    public class BigDataGridComboBoxCell : BigDataGridCell
    {
        #region Fields

        private ComboBox _comboBox;
        private bool _pushed;

        #endregion

        #region Constructors

        /// <summary>
        /// Instanciates a new cell.
        /// </summary>
        /// <param name="dataGrid">
        /// The <see cref="BigDataGrid"/> in which the cell resides.
        /// </param>
        /// <param name="column">
        /// The <see cref="BigDataGridComboBoxColumn"/> in which the cell resides.
        /// </param>
        /// <param name="rowIndex">
        /// TThe index of the row in which the cell resides.
        /// This can be -1 to represent column headers.
        /// </param>
        /// <param name="columnIndex">
        /// The index of the column in which the cell resides.
        /// </param>
        public BigDataGridComboBoxCell(BigDataGrid dataGrid, BigDataGridComboBoxColumn column, int rowIndex, int columnIndex)
            : base(dataGrid, column, rowIndex, columnIndex)
        {
        }

        #endregion

        #region Control events

        private void _comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_raiseCellChanged)
            {
                return;
            }
            _dataGrid.OnCellChanged(this);
            _dataGrid.OnCellSynchronized(this);

            // The same flip-and-restore as in UpdateVisual re-applies the current pushed or normal
            // colors to the info panel after a new selection.
            bool newValue = _pushed;
            _pushed = !_pushed;
            Pushed = newValue;
        }

        #endregion

        #region Members

        protected override object GetValue()
        {
            // An empty list or no selection both read as null.
            if (_comboBox.Items.Count == 0)
            {
                return null;
            }

            object currentItem = _comboBox.SelectedItem;

            if (currentItem == null)
            {
                return null;
            }

            BigDataGridComboBoxColumn sourceColumn = (BigDataGridComboBoxColumn)Column;

            // Without a ValueMember the selected item itself is the value.
            if (string.IsNullOrEmpty(sourceColumn.ValueMember))
            {
                return currentItem;
            }
            // Property lookup needs a list. When the column has no DataSource, a list is built
            // from the current items.
            object source = sourceColumn.DataSource ?? _comboBox.Items.Enumerate().ToList();
            if (source == null)
            {
                return null;
            }

            try
            {
                PropertyDescriptorCollection props = ListBindingHelper.GetListItemProperties(source);
                // The indexer returns null for an unknown member name, and the resulting exception
                // is swallowed below. Any lookup or read failure therefore gives null.
                object value = props[sourceColumn.ValueMember].GetValue(currentItem);
                // A member value equal to the column's NullValue is reported as null, mirroring
                // SetValue.
                if (sourceColumn.NullValue != null && sourceColumn.NullValue.Equals(value))
                {
                    return null;
                }
                return value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Initializes a new <see cref="ComboBox"/> cell control.
        /// </summary>
        protected override void InitializeControl()
        {
            BigDataGridComboBoxColumn safeColumn = (BigDataGridComboBoxColumn)_column;
            _comboBox = new ComboBox();
            BigComboBox comboControl = new SPWBigComboBox(_comboBox, _dataGrid._dataGridPanel, safeColumn.AnchorList);
            _control = comboControl;
            comboControl.HaveState = false;
            comboControl.CurveStyle = CurvedPanel.CurveStyleEnum.CurveNone;
            comboControl.IsInputSquaredRatio = false;
            comboControl.InputControlPercentSize = 0;
            comboControl.Width = safeColumn.Width;
            comboControl.BLB.CurveStyle = CurvedPanel.CurveStyleEnum.CurveNone;
            comboControl.BLB.MaxLinesInCaption = 2;

            SetDataSource(safeColumn.DataSource);

            _comboBox.SelectedIndexChanged += _comboBox_SelectedIndexChanged;
        }

        internal void SetDataSource(object dataSource)
        {
            _raiseCellChanged = false;

            try
            {
                // The selection is cleared before the items, with events off, so replacing the
                // list does not report a change.
                _comboBox.SelectedIndex = -1;
                _comboBox.Items.Clear();

                // A non-enumerable or null source leaves the list empty.
                IEnumerable db = dataSource as IEnumerable;
                if (db != null)
                {
                    _comboBox.Items.AddRange(db);
                }
                BigDataGridComboBoxColumn sourceColumn = (BigDataGridComboBoxColumn)_column;
                BigComboBox control = (BigComboBox)_control;

                // The visible rows are capped at MaxRows. For example, 12 items with MaxRows 8
                // give 8 rows and a scroll bar, while 5 items give 5 rows and none.
                control.BLB.NbRows = Math.Min(_comboBox.Items.Count, sourceColumn.MaxRows);

                control.BLB.HaveScrollBar = (_comboBox.Items.Count > control.BLB.NbRows);
                if (control.BLB.HaveScrollBar)
                {
                    BigListControlScrollBarBase scrollBar = (BigListControlScrollBarBase)control.BLB.ScrollBar;

                    // Each scroll-bar button group is shown only when its flag is set in the
                    // column's ScrollBarButtons.
                    scrollBar.ShowFirstLastRecord = ((sourceColumn.ScrollBarButtons & BigDataGrid.ScrollBarButtons.FirstLastRecord) != 0);
                    scrollBar.ShowNextPreviousPage = ((sourceColumn.ScrollBarButtons & BigDataGrid.ScrollBarButtons.NextPreviousPage) != 0);
                    scrollBar.ShowNextPreviousRecord = ((sourceColumn.ScrollBarButtons & BigDataGrid.ScrollBarButtons.NextPreviousRecord) != 0);
                }

                control.BLB.ReSynchronizeControls();
                // An empty list cannot be toggled open.
                control.IsToggle = (_comboBox.Items.Count != 0);
            }
            finally
            {
                // The flag is set to true here, not restored to its earlier value. When this runs
                // from InitializeControl during construction, or inside the Value setter, events
                // are on from this point.
                _raiseCellChanged = true;
            }
        }

        protected override void SetValue(object value)
        {
            // With no items there is nothing to select, so the current selection is left as is.
            if (_comboBox.Items.Count == 0)
            {
                return;
            }

            BigDataGridComboBoxColumn sourceColumn = (BigDataGridComboBoxColumn)Column;
            object source = sourceColumn.DataSource ?? _comboBox.Items.Enumerate().ToList();
            IEnumerable sourceEnumerable = source as IEnumerable;
            if (sourceEnumerable == null)
            {
                return;
            }

            PropertyDescriptor valueProp = null;
            if (!string.IsNullOrEmpty(sourceColumn.ValueMember))
            {
                try
                {
                    PropertyDescriptorCollection props = ListBindingHelper.GetListItemProperties(source);
                    // A ValueMember name that is not found yields a null descriptor, so items are
                    // then compared as whole objects.
                    valueProp = props[sourceColumn.ValueMember];
                }
                catch
                {
                    // If the item properties cannot be read, the selection is left unchanged.
                    return;
                }
            }

            if (value == null)
            {
                // Null is looked up as the column's NullValue, so an item carrying that value gets
                // selected.
                value = sourceColumn.NullValue;
            }

            object data = null;

            // This is a linear search, and the first matching item wins when values are
            // duplicated.
            foreach (object item in sourceEnumerable)
            {
                bool matches = false;
                if (valueProp == null)
                {
                    matches = item.Equals(value);
                }
                else
                {
                    object itemValue = valueProp.GetValue(item);
                    if (itemValue == null)
                    {
                        matches = (value == null);
                    }
                    else
                    {
                        matches = itemValue.Equals(value);
                    }
                }
                if (matches)
                {
                    data = item;
                    break;
                }
            }

            // When nothing matches, data is null and the selection is cleared. Change events are
            // off here because SetValue runs inside the Value setter.
            _comboBox.SelectedItem = data;
        }

        public override void UpdateVisual()
        {
            base.UpdateVisual();
            bool newValue = _pushed;
            _pushed = !_pushed;
            Pushed = newValue;
        }

        protected internal override bool Pushed
        {
            get
            {
                return _pushed;
            }
            set
            {
                if (value != _pushed)
                {
                    _pushed = value;
                    // The cast holds because InitializeControl always creates a BigComboBox.
                    BigComboBox control = (BigComboBox)_control;
                    if (_pushed)
                    {
                        control.InfoPanel.BackColor = control.EnabledPushedBackColor;
                        control.InfoPanel.ForeColor = control.EnabledPushedForeColor;
                    }
                    else
                    {
                        control.InfoPanel.BackColor = control.EnabledBackColor;
                        control.InfoPanel.ForeColor = control.EnabledForeColor;
                    }
                }
            }
        }

        #endregion
    }

    #endregion

    #region BigDataGridPictureBoxCell

    /// <summary>
    /// Wraps a <see cref="BigPngPictureBox"/> that represents a cell of
    /// a <see cref="BigDataGrid"/>.
    /// </summary>
    public class BigDataGridPictureBoxCell : BigDataGridCell
    {
        #region Fields

        private BigDataGridAdapter _adapter;
        private bool _pushed;

        #endregion

        #region Constructors

        /// <summary>
        /// Instanciates a new cell.
        /// </summary>
        /// <param name="dataGrid">
        /// The <see cref="BigDataGrid"/> in which the cell resides.
        /// </param>
        /// <param name="column">
        /// The <see cref="BigDataGridPictureBoxColumn"/> in which the cell resides.
        /// </param>
        /// <param name="rowIndex">
        /// The index of the row in which the cell resides.
        /// This can be -1 to represent column headers.
        /// </param>
        /// <param name="columnIndex">
        /// The index of the column in which the cell resides.
        /// </param>
        public BigDataGridPictureBoxCell(BigDataGrid dataGrid, BigDataGridPictureBoxColumn column, int rowIndex, int columnIndex)
            : base(dataGrid, column, rowIndex, columnIndex)
        {
            _adapter = column.Adapter;
        }

        #endregion

        #region Members

        protected override object GetValue()
        {
            if (_adapter != null)
            {
                // When the column has an adapter, the adapter alone reads and writes the value.
                // Otherwise the value is the displayed image.
                return _adapter.GetValue(this);
            }
            return ((BigPngPictureBox)_control).EnableImage;
        }

        /// <summary>
        /// Initializes a new <see cref="BigPngPictureBox"/> cell control.
        /// </summary>
        protected override void InitializeControl()
        {
            _control = new BigPngPictureBox(null, null, _dataGrid._dataGridPanel);
            _control.HaveState = true;
            _control.Width = _column.Width;
        }

        protected override void SetValue(object value)
        {
            if (_adapter != null)
            {
                _adapter.SetValue(this, value);
                return;
            }
            // Any value that is not an IDrawable clears the image.
            IDrawable drawable = value as IDrawable;

            BigPngPictureBox control = (BigPngPictureBox)_control;
            // The same image is used for enabled and disabled states, so a disabled cell shows the
            // same picture.
            control.EnableImage = drawable;
            control.DisableImage = drawable;
            control.Invalidate();
        }

        public override void UpdateVisual()
        {
            base.UpdateVisual();
            bool newValue = _pushed;
            _pushed = !_pushed;
            Pushed = newValue;
        }

        protected internal override bool Pushed
        {
            get
            {
                return _pushed;
            }
            set
            {
                if (value != _pushed)
                {
                    _pushed = value;
                    BigPngPictureBox control = (BigPngPictureBox)_control;
                    if (_pushed)
                    {
                        control.BackColor = control.EnabledPushedBackColor;
                    }
                    else
                    {
                        control.BackColor = control.EnabledBackColor;
                    }
                }
            }
        }

        #endregion
    }

    #endregion

    #region BigDataGridPictureStackCell

    /// <summary>
    /// Wraps a <see cref="BigPictureStack"/> that represents a cell of
    /// a <see cref="BigDataGrid"/>.
    /// </summary>
    public class BigDataGridPictureStackCell : BigDataGridCell
    {
        #region Fields

        private BigDataGridAdapter _adapter;
        private bool _pushed;

        #endregion

        #region Constructors

        /// <summary>
        /// Instanciates a new cell.
        /// </summary>
        /// <param name="dataGrid">
        /// The <see cref="BigDataGrid"/> in which the cell resides.
        /// </param>
        /// <param name="column">
        /// The <see cref="BigDataGridPictureStackColumn"/> in which the cell resides.
        /// </param>
        /// <param name="rowIndex">
        /// The index of the row in which the cell resides.
        /// This can be -1 to represent column headers.
        /// </param>
        /// <param name="columnIndex">
        /// The index of the column in which the cell resides.
        /// </param>
        public BigDataGridPictureStackCell(BigDataGrid dataGrid, BigDataGridPictureStackColumn column, int rowIndex, int columnIndex)
            : base(dataGrid, column, rowIndex, columnIndex)
        {
            _adapter = column.Adapter;
        }

        #endregion

        #region Members

        protected override object GetValue()
        {
            if (_adapter != null)
            {
                return _adapter.GetValue(this);
            }
            // Without an adapter this cell has no value, and SetValue ignores writes.
            return null;
        }

        /// <summary>
        /// Initializes a new <see cref="BigPictureStack"/> cell control.
        /// </summary>
        protected override void InitializeControl()
        {
            _control = new BigPngPictureStack(_dataGrid._dataGridPanel);
            _control.HaveState = true;
            _control.Width = _column.Width;
        }

        protected override void SetValue(object value)
        {
            if (_adapter != null)
            {
                _adapter.SetValue(this, value);
            }
        }

        public override void UpdateVisual()
        {
            base.UpdateVisual();
            bool newValue = _pushed;
            _pushed = !_pushed;
            Pushed = newValue;
        }

        protected internal override bool Pushed
        {
            get
            {
                return _pushed;
            }
            set
            {
                if (value != _pushed)
                {
                    _pushed = value;
                    BigPngPictureStack control = (BigPngPictureStack)_control;
                    if (_pushed)
                    {
                        control.InputPanel.BackColor = control.EnabledPushedBackColor;
                        control.InputPanel.ForeColor = control.EnabledPushedForeColor;
                    }
                    else
                    {
                        control.InputPanel.BackColor = control.EnabledBackColor;
                        control.InputPanel.ForeColor = control.EnabledForeColor;
                    }
                }
            }
        }
        #endregion
    }

    #endregion

    #region DataGridSelectorCell

    /// <summary>
    /// Wraps a <see cref="BigCheckBox"/> that represents a cell holding selection
    /// state of a row of a <see cref="BigDataGrid"/>.
    /// </summary>
    public class BigDataGridSelectorCell : BigDataGridCell
    {
        #region Fields

        private CheckBox _checkBox;
        #endregion

        #region Constructors

        /// <summary>
        /// Instanciates a new cell.
        /// </summary>
        /// <param name="dataGrid">
        /// The <see cref="BigDataGrid"/> in which the cell resides.
        /// </param>
        /// <param name="column">
        /// The <see cref="BigDataGridSelectorColumn"/> in which the cell resides.
        /// </param>
        /// <param name="rowIndex">
        /// The index of the row in which the cell resides.
        /// This can be -1 to represent column headers.
        /// </param>
        /// <param name="columnIndex">
        /// The index of the column in which the cell resides.
        /// </param>
        public BigDataGridSelectorCell(BigDataGrid dataGrid, BigDataGridSelectorColumn column, int rowIndex, int columnIndex)
            : base(dataGrid, column, rowIndex, columnIndex)
        {
        }

        #endregion

        #region Control events

        private void _checkBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (!_raiseCellChanged)
            {
                return;
            }
            _dataGrid.OnCellChanged(this);
            _dataGrid.OnCellSynchronized(this);
        }

        #endregion

        #region Members

        protected override object GetValue()
        {
            // Only Checked reads as true, so Indeterminate reads as false.
            return (_checkBox.CheckState == CheckState.Checked);
        }

        /// <summary>
        /// Initializes a new <see cref="BigCheckBox"/> cell control.
        /// </summary>
        protected override void InitializeControl()
        {
            _checkBox = new CheckBox();
            BigCheckBox bigCheckBox = new BigCheckBox(_checkBox, null, _dataGrid._dataGridPanel, BigCheckBox.VisibleElementsEnum.Value);
            _control = bigCheckBox;
            bigCheckBox.HaveState = true;
            bigCheckBox.IsToggle = true;
            bigCheckBox.Width = _column.Width;

            _checkBox.CheckStateChanged += _checkBox_CheckStateChanged;
        }

        protected override void SetValue(object value)
        {
            // Non-bool values, null included, leave the selection state unchanged.
            if (value is bool)
            {
                _checkBox.CheckState = ((bool)value ? CheckState.Checked : CheckState.Unchecked);
            }
        }

        protected internal override bool Pushed
        {
            get
            {
                // The pressed state lives in the BigCheckBox itself, so this cell keeps no _pushed
                // copy and needs no UpdateVisual override.
                return ((BigCheckBox)_control).Pushed;
            }
            set
            {
                BigCheckBox bigCheckBox = (BigCheckBox)_control;
                if (value != bigCheckBox.Pushed)
                {
                    bigCheckBox.Pushed = value;
                }
            }
        }

        #endregion
    }

    #endregion

    #region BigDataGridTextBoxCell

    /// <summary>
    /// Wraps a <see cref="BigTextBox"/> that represents a cell of
    /// a <see cref="BigDataGrid"/>.
    /// </summary>
    public class BigDataGridTextBoxCell : BigDataGridCell
    {
        #region Fields

        private TextBox _dataTextBox;
        private TextBox _gridTextBox;
        private bool _pushed;
        #endregion

        #region Constructors

        /// <summary>
        /// Instanciates a new cell.
        /// </summary>
        /// <param name="dataGrid">
        /// The <see cref="BigDataGrid"/> in which the cell resides.
        /// </param>
        /// <param name="column">
        /// The <see cref="BigDataGridTextBoxColumn"/> in which the cell resides.
        /// </param>
        /// <param name="rowIndex">
        /// The index of the row in which the cell resides.
        /// This can be -1 to represent column headers.
        /// </param>
        /// <param name="columnIndex">
        /// The index of the column in which the cell resides.
        /// </param>
        public BigDataGridTextBoxCell(BigDataGrid dataGrid, BigDataGridTextBoxColumn column, int rowIndex, int columnIndex)
            : base(dataGrid, column, rowIndex, columnIndex)
        {
        }

        #endregion

        #region Control events

        private void _dataTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!_raiseCellChanged)
            {
                return;
            }
            BigDataGridTextBoxColumn safeCol = (BigDataGridTextBoxColumn)_column;
            // Clearing the text is only reported when the column allows null. Any non-empty text
            // is always reported.
            if (!string.IsNullOrEmpty(_dataTextBox.Text) || safeCol.AllowNull)
            {
                _dataGrid.OnCellChanged(this);
                _dataGrid.OnCellSynchronized(this);
            }
            // The value is written back through the Value setter, so the resulting TextChanged
            // returns early and cannot recurse. Both text boxes are then rewritten from what the
            // grid returns for this cell, even when the change above was not reported.
            Value = _dataGrid.GetMemberValue(this);
        }

        private void _gridTextBox_GotFocus(object sender, EventArgs e)
        {
            // Focus landing on the displayed box is passed on to the hidden data box, so typing
            // edits the value text.
            _dataTextBox.Focus();
        }

        #endregion

        #region Members

        /// <summary>
        /// A format such as "N2" becomes "{0:N2}", so 3.5 with an invariant provider gives "3.50".
        /// An empty format falls back to plain "{0}".
        /// </summary>
        private string GetFormattedValue(IFormatProvider provider, string format, object value)
        {
            if (string.IsNullOrEmpty(format))
            {
                return string.Format(provider, "{0}", value);
            }
            return string.Format(provider, "{0:" + format + "}", value);
        }

        protected override object GetValue()
        {
            string str = _dataTextBox.Text;
            BigDataGridTextBoxColumn c = (BigDataGridTextBoxColumn)Column;
            // String members return the raw text, so an empty box gives "" here, not null.
            if (c.MemberType == typeof(string))
            {
                return str;
            }
            // For non-string members, empty text means no value.
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            try
            {
                Type memberType = c.MemberType;
                // Convert.ChangeType cannot target Nullable<T>, so for a type such as int? the
                // conversion targets the underlying type.
                if (memberType.IsGenericType && memberType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    memberType = memberType.GetNullableTypeArgument();
                }
                object t = Convert.ChangeType(str, memberType, c.FormatProvider);
                // A parsed value equal to the column's NullValue reads back as null. For example,
                // with NullValue 0 on an int column, the text "0" gives null.
                return (c.NullValue != null && c.NullValue.Equals(t)) ? null : t;
            }
            catch
            {
                // Text that does not convert to the member type reads as null rather than
                // throwing. For example, "abc" on an int column gives null.
                return null;
            }
        }

        /// <summary>
        /// Initializes a new <see cref="TextBox"/> cell control.
        /// </summary>
        protected override void InitializeControl()
        {
            BigDataGridTextBoxColumn safeColumn = (BigDataGridTextBoxColumn)_column;
            _gridTextBox = new TextBox();
            BigTextBox textControl = new BigTextBox(_gridTextBox, null, _dataGrid._dataGridPanel, BigTextBox.VisibleElementsEnum.Value);
            _control = textControl;
            // The hidden data box holds the edit-format text that is actually read and changed.
            // The visible grid box only shows the display format.
            _dataTextBox = new TextBox();
            // Zero bounds keep the data box out of view. It is parented to the grid so it can
            // still hold text and take focus.
            _dataTextBox.Bounds = new System.Drawing.Rectangle(0, 0, 0, 0);
            _dataGrid.Controls.Add(_dataTextBox);

            textControl.HaveState = false;
            textControl.IsToggle = false;
            textControl.InputTextAlign = safeColumn.TextAlign;
            textControl.MaxLinesInValue = safeColumn.MaxLines;
            textControl.Width = safeColumn.Width;

            _dataTextBox.TextChanged += _dataTextBox_TextChanged;
            _gridTextBox.GotFocus += _gridTextBox_GotFocus;
        }

        internal protected override void InitializeEditor()
        {
            // An editor is attached only to writable columns that have one. It is called from the
            // base constructor once the control exists.
            if (!_column.ReadOnly && _column.Editor != null)
            {
                _column.Editor.Initialize(this);
            }
        }

        protected override void SetValue(object value)
        {
            BigDataGridTextBoxColumn c = (BigDataGridTextBoxColumn)Column;
            if (value == null)
            {
                // Null is shown as the column's NullValue. Only when that is also null are both
                // boxes emptied.
                value = c.NullValue;
            }

            string editFormat = null;
            if (value != null)
            {
                try
                {
                    editFormat = GetFormattedValue(c.FormatProvider, c.EditionFormat, value);
                }
                catch
                {
                    // An edit-format failure leaves the hidden data box empty.
                    editFormat = null;
                }
            }
            string displayFormat = null;
            if (value != null)
            {
                try
                {
                    displayFormat = GetFormattedValue(c.FormatProvider, c.DisplayFormat, value);
                }
                catch (Exception e)
                {
                    // A display-format failure shows the exception's type name in the grid, for
                    // example "FormatException", while the edit text becomes empty.
                    displayFormat = e.GetType().Name;
                }
            }
            _dataTextBox.Text = editFormat;
            _gridTextBox.Text = displayFormat;
        }

        public override void UpdateVisual()
        {
            base.UpdateVisual();
            bool newValue = _pushed;
            _pushed = !_pushed;
            Pushed = newValue;
        }

        internal TextBox DataTextBox
        {
            get
            {
                return _dataTextBox;
            }
        }

        protected internal override bool Pushed
        {
            get
            {
                return _pushed;
            }
            set
            {
                if (value != _pushed)
                {
                    _pushed = value;
                    BigTextBox control = (BigTextBox)_control;
                    if (_pushed)
                    {
                        control.InputPanel.BackColor = control.EnabledPushedBackColor;
                        control.InputPanel.ForeColor = control.EnabledPushedForeColor;
                    }
                    else
                    {
                        control.InputPanel.BackColor = control.EnabledBackColor;
                        control.InputPanel.ForeColor = control.EnabledForeColor;
                    }
                }
            }
        }

        #endregion
    }

    #endregion

    #region BigDataGridHeader

    /// <summary>
    /// Base class for headers of <see cref="BigDataGrid"/>.
    /// </summary>
    public abstract class BigDataGridHeader : BigDataGridCell
    {
        /// <summary>
        /// Instanciates a new <see cref="BigDataGridHeader"/>.
        /// </summary>
        /// <param name="dataGrid">
        /// The parent grid.
        /// </param>
        /// <param name="column">
        /// The column to which the header belongs.
        /// </param>
        /// <param name="columnIndex">
        /// The index of header's column.
        /// </param>
        public BigDataGridHeader(BigDataGrid dataGrid, BigDataGridColumn column, int columnIndex)
            : base(dataGrid, column, -1, columnIndex)
        {
        }
        /// <summary>
        /// Sets header theme color.
        /// </summary>
        public override void SetDefaultTheme()
        {
            if (_dataGrid._isOnBanner)
            {
                // Attention: on ne doit modifier que les valeurs de theme sur la banniere
                AppThemeHelper.SetThemeItem<DataGridHeaderOnBannerTheme>(_control);
                BigControlBase ctl = _control as BigControlBase;

                // Ctl peut etre nul si ceci est une cellule d'entete
                if (ctl != null && ctl.InfoPanel != null)
                {
                    AppThemeHelper.SetThemeItem<DataGridHeaderInfoOnBannerTheme>(ctl.InfoPanel);
                }
            }
            else
            {
                AppThemeHelper.SetThemeItem<DataGridHeaderTheme>(_control);
                BigControlBase ctl = _control as BigControlBase;

                // Ctl peut etre nul si ceci est une cellule d'entete
                if (ctl != null && ctl.InfoPanel != null)
                {
                    AppThemeHelper.SetThemeItem<DataGridHeaderInfoTheme>(ctl.InfoPanel);
                }
            }
        }

        protected internal override bool Pushed
        {
            get
            {
                // Headers never show a pressed look, and assignments are ignored.
                return false;
            }
            set
            {
            }
        }
    }

    #endregion

    #region BigDataGridPictureBoxHeader

    /// <summary>
    /// Wraps a <see cref="BigPngPictureBox"/> that represents a header of a <see cref="BigDataGrid"/>.
    /// </summary>
    public class BigDataGridPictureBoxHeader : BigDataGridHeader
    {
        /// <summary>
        /// Instanciates a new <see cref="BigDataGridPictureBoxHeader"/>.
        /// </summary>
        /// <param name="dataGrid">
        /// The parent grid.
        /// </param>
        /// <param name="column">
        /// The column to which the header belongs.
        /// </param>
        /// <param name="columnIndex">
        /// The index of header's column.
        /// </param>
        public BigDataGridPictureBoxHeader(BigDataGrid dataGrid, BigDataGridColumn column, int columnIndex)
            : base(dataGrid, column, columnIndex)
        {
        }

        protected override object GetValue()
        {
            return ((BigPngPictureBox)_control).EnableImage;
        }

        /// <summary>
        /// Initializes a new <see cref="BigPngPictureBox"/> cell control.
        /// </summary>
        protected override void InitializeControl()
        {
            _control = new BigPngPictureBox(null, null, _dataGrid._dataGridPanel);
            ((BigPngPictureBox)_control).EnableImage = _column.HeaderImage;
            ((BigPngPictureBox)_control).DisableImage = _column.HeaderImage;
            _control.HaveState = true;
            _control.Width = _column.Width;
        }

        public override void SetDefaultTheme()
        {
            if (_dataGrid._isOnBanner)
            {
                // The picture header takes the info-panel header theme directly on its control.
                AppThemeHelper.SetThemeItem<DataGridHeaderInfoOnBannerTheme>(_control);
            }
            else
            {
                AppThemeHelper.SetThemeItem<DataGridHeaderInfoTheme>(_control);
            }
        }

        protected override void SetValue(object value)
        {
            IDrawable d = value as IDrawable;

            BigPngPictureBox control = (BigPngPictureBox)_control;
            control.EnableImage = d;
            control.DisableImage = d;
            control.Invalidate();
        }
    }

    #endregion
}
