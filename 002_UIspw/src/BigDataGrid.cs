/*
 * Implements a Windows Forms panel that shows a sliding window of rows from a data-bound list: a
 * fixed pool of cell controls, one header per column, and an optional vertical scroll bar beside
 * them. The constructor, Redraw and SetColumns all run the same chain (size the panels, build and
 * lay out headers and cells, set their curves and visibility, then load values). Row i of the cell
 * array always shows item _firstItemIndex + i of the CurrencyManager held by _dataConnection, so
 * scrolling only moves that index and rewrites values. Selection is kept as item objects in
 * _selectedItems and shown through the cells' Pushed state. Cell edits and clicks come back
 * through OnCellChanged and OnCellClick, which are ignored while _hookCellEvents is false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Lanlavik.Windows.Forms;
using Dravator.Framework;
using Dravator.Framework.Windows.Forms;

namespace UIspw {
	/// <summary>
	/// Scrolling never creates controls: the cell array is sized from VisibleRows when built, and
	/// SynchronizeCells rewrites the values of the same cells for the new window of items.
	/// </summary>
	public class BigDataGrid : StateCurvedPanel {
		// Evènements
		public event EventHandler<BindingEventArgs> CellBindingComboBox;
		/// <summary>
		/// Raised after the new value has been written back through SetMemberValue; the old value
		/// is read just before the write.
		/// </summary>
		public event EventHandler<CellChangedEventArgs> CellChanged;
		public event EventHandler CellClick;
		public event EventHandler CellSynchronized;
		/// <summary>
		/// Computed columns get their value only from handlers of this event; with no handler their
		/// value is null.
		/// </summary>
		public event EventHandler<ValueEventArgs> GettingComputedValue;
		/// <summary>
		/// The event argument carries the toggled or chosen item index, or -1 when the whole
		/// selection was replaced, cleared or pruned.
		/// </summary>
		public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

		// Gestionnaire du clavier
		private BigLargeKeyboardManager _largeKbdManager;

		// Données membres
		internal bool _initialized;
		/// <summary>
		/// Fixed at construction; it only chooses which set of theme entries SetDefaultThemes
		/// applies.
		/// </summary>
		internal bool _isOnBanner;
		protected Color _inputControlBackColor;
		protected Color _labelBackColor;
		protected Color _labelForeColor;

		// Position actuelle vue par l'utilisateur
		protected enum CurrentInViewType {
			None,
			InView,
			InTheMiddle,	// Au milieu de la grille de données
		}
		/// <summary>
		/// Read by ViewItemIndex: None never scrolls, InView scrolls only when the item lies
		/// outside the shown rows, InTheMiddle recentres on every call.
		/// </summary>
		protected CurrentInViewType _currentInViewType;

		/// <summary>
		/// OneRow keeps a single selected item that follows the current position; MultiRow toggles
		/// items by clicking any cell of their row; MultiChecked toggles only through the selector
		/// column while clicks move the current position; MultiBoth allows both kinds of toggle.
		/// </summary>
		public enum SelectionType {
			OneRow,
			MultiRow,
			MultiChecked,
			MultiBoth,
		}
		// Espace entre la bordure et les parties intérieures de type contrôle
		protected enum SpaceAroundType {
			None,
			CellSpacing,
			CurveWidthIn,
			BorderWidthIn,
		}
		/// <summary>
		/// Chooses the inset that SpaceAround returns; the two curve-based choices give a non-zero
		/// inset only while CurveStyle is Standard.
		/// </summary>
		protected SpaceAroundType _spaceAroundType;

		// Géométrie
		protected int _cellsHorizontalSpacing;
		/// <summary>
		/// Both spacings are added between cells in ComputeSizes and the layout methods, and
		/// SpaceAround can also derive the outer inset from them.
		/// </summary>
		protected int _cellsVerticalSpacing;
		protected int _partsSpacing;
		/// <summary>
		/// Width of the scroll bar itself; ComputeSizes adds twice the scroll bar panel's border to
		/// get the panel width.
		/// </summary>
		protected int _scrollBarWidth;

		// Barre de défilement
		public enum Visibility {
			Auto,
			Yes,
			No,
		}

		/// <summary>
		/// This panel stays in Controls even without a scroll bar; ComputeSizes then shrinks it to
		/// 0 by 0.
		/// </summary>
		protected StateCurvedPanel _verticalScrollBarPanel;

		protected BigListControlScrollBarBase _verticalScrollBar;
		/// <summary>
		/// Auto shows the bar only while there are more items than _maxVisibleRows; Yes and No
		/// force it on or off.
		/// </summary>
		protected Visibility _haveVerticalScrollBar;

		/// <summary>
		/// Flags can be combined, each bit showing one pair of scroll bar buttons; the
		/// VerticalScrollBarButtons setter rejects None.
		/// </summary>
		[FlagsAttribute]
		public enum ScrollBarButtons {
			None				= 0x0,
			NextPreviousRecord	= 0x1,
			NextPreviousPage	= 0x2,
			FirstLastRecord		= 0x4,
		}
		/// <summary>
		/// Copied onto the scroll bar when it is created and again whenever the property changes
		/// while a bar exists.
		/// </summary>
		protected ScrollBarButtons _verticalScrollBarButtons;

		// Grille de données
		internal StateCurvedPanel _dataGridPanel;
		protected AnchorStyles _dataGridAnchor;
		protected int _dataGridBorderWidth;
		protected int _headerHeight;
		/// <summary>
		/// Pushed to every simple header when changed; at least 1.
		/// </summary>
		protected int _headerMaxLines;
		protected int _rowHeight;
		/// <summary>
		/// Upper bound on shown rows; the actual count is the derived VisibleRows.
		/// </summary>
		protected int _maxVisibleRows;
		/// <summary>
		/// When true the row count stays at _maxVisibleRows and rows with no item are only removed
		/// from the panel; when false VisibleRows shrinks with the items left after
		/// _firstItemIndex.
		/// </summary>
		protected bool _showEmptyRows;
		/// <summary>
		/// Columns before this index have no header or cell in the panel and layout starts from
		/// this column.
		/// </summary>
		protected int _firstColumnIndex;
		/// <summary>
		/// Item index shown in row 0; each row maps to this index plus its row number.
		/// </summary>
		protected int _firstItemIndex;

		protected SelectionType _selectionType;
		/// <summary>
		/// Holds item objects rather than indices, so the selection survives scrolling;
		/// RefreshSelectedItems drops items that have left the list.
		/// </summary>
		protected List<Object> _selectedItems;

		// Données
		internal BigDataGridConnection _dataConnection;

		// Colonnes
		protected List<BigDataGridColumn> _columns;

		// En-têtes
		protected BigDataGridHeader[] _headers;

		// Cellules
		protected BigDataGridCell[,] _cells;

		// Constructeurs
		public BigDataGrid(Control parentToAttach, IEnumerable<BigDataGridColumn> columns)
			: this(parentToAttach, columns, false) {
		}
		/// <summary>
		/// Throws when columns is null or empty; the sequence is enumerated twice, once to count it
		/// and once to copy it.
		/// </summary>
		public BigDataGrid(Control parentToAttach, IEnumerable<BigDataGridColumn> columns, bool isOnBanner) {
			// Initialisation
			if(columns == null) {
				throw new ArgumentNullException("columns");
			}
			if(columns.Count() == 0) {
				throw new ArgumentException("Il n'y a aucune description de colonne.", "columns");
			}
			_initialized = false;
			_isOnBanner = isOnBanner;
			// The fields are set directly so the overridden corner setters, which would curve the
			// inner panels, do not run here.
			_topLeftCornerIsCurved = false;
			_topRightCornerIsCurved = false;
			_bottomLeftCornerIsCurved = false;
			_bottomRightCornerIsCurved = false;
			_currentInViewType = CurrentInViewType.InView;
			_borderWidth = 3;
			_borderColor = Color.Black;
			_labelBackColor = Color.White;
			_inputControlBackColor = Color.Yellow;
			_labelForeColor = Color.Black;
			_dataGridAnchor = AnchorStyles.Left;
			_dataGridBorderWidth = 3;
			// The outer size leaves a margin of _borderWidth around the inner panels, so painting
			// this control in the border colour draws that margin as the border.
			BackColor = _borderColor;
			_headerMaxLines = 1;
			_firstColumnIndex = 0;
			_firstItemIndex = 0;
			_selectedItems = new List<Object>();
			// The columns are copied into a list of their own, so later changes to the caller's
			// collection do not change the grid.
			_columns = new List<BigDataGridColumn>(columns);
			// Gives each column a back-reference to this grid; SynchronizeColumn compares that
			// reference with this grid to check ownership.
			_columns.ForEach(c => c.SetDataGrid(this));

			// Barre de défilement verticale
			_haveVerticalScrollBar = Visibility.Yes;
			_verticalScrollBarPanel = new StateCurvedPanel();
			_verticalScrollBarPanel.BackColor = _labelBackColor;
			_verticalScrollBar = null;
			_verticalScrollBarButtons = ScrollBarButtons.NextPreviousRecord;

			// Grille de données
			_dataGridPanel = new StateCurvedPanel();
			_dataGridPanel.BackColor = _inputControlBackColor;

			// Création de la grille
			Controls.Add(_verticalScrollBarPanel);
			Controls.Add(_dataGridPanel);
			// Attaching to a parent is optional; a null parent leaves the grid detached.
			if(parentToAttach != null) {
				parentToAttach.Controls.Add(this);
			}
			// The order matters: defaults first, because the scroll bar and the sizes read them;
			// the scroll bar exists before ComputeSizes so its panel gets a width; cells and
			// headers exist before layout, curving and visibility touch them. SetDefaultValues
			// sets curve properties while _initialized is still false, so their overrides skip
			// CurveDataGrid and CurveCells.
			SetDefaultValues();
			RefreshVerticalScrollBar();
			ComputeSizes();
			BuildHeaders();
			BuildCells();
			LayoutHeaders();
			LayoutCells();
			CurveCells();
			SetHeadersVisibility();
			SetCellsVisibility();
			SynchronizeCells();
			SetDefaultThemes();
			// From here on, changes to border width, curve style, curve width or top corners
			// recompute the curves of the inner panels.
			_initialized = true;
		}

		// Méthodes
		internal void OnCellBindingComboBox(BigDataGridComboBoxCell cell) {
			// Does nothing without a handler; with one, the cell receives whatever DataSource the
			// handler set, which is null if it set none.
			if(CellBindingComboBox != null) {
				BindingEventArgs args = new BindingEventArgs();
				CellBindingComboBox(cell, args);
				cell.SetDataSource(args.DataSource);
			}
		}

		/// <summary>
		/// _hookCellEvents starts false and is only set true when a push pass ends, so changes the
		/// grid makes to Pushed during PushCurrentItem or PushSelectedItems are not handled as user
		/// edits.
		/// </summary>
		internal void OnCellChanged(BigDataGridCell cell) {
			if(!_hookCellEvents) {
				return;
			}
			BigDataGridColumn column = cell.Column;
			// A selector cell toggles the selection of its item; nothing is written to the data
			// source.
			if(column is BigDataGridSelectorColumn) {
				ReverseSelectedItemIndex(cell.ItemIndex);
				return;
			}
			// The old value is read by the same path as synchronization, so for a computed column
			// it raises GettingComputedValue, and SetMemberValue then writes nothing for that
			// column.
			Object oldValue = GetMemberValue(cell);
			SetMemberValue(cell, cell.Value);
			if(CellChanged != null) {
				CellChanged(cell, new CellChangedEventArgs(oldValue, cell.Value));
			}
		}

		/// <summary>
		/// Like OnCellChanged, ignored while cell events are not hooked.
		/// </summary>
		internal void OnCellClick(BigDataGridCell cell) {
			if(!_hookCellEvents) {
				return;
			}
			int itemIndex = cell.ItemIndex;
			// OneRow and MultiChecked move the current position, which replaces the selection in
			// OneRow only. MultiRow and MultiBoth toggle the row's item, except for selector
			// cells, whose toggle goes through OnCellChanged.
			switch(_selectionType) {
				case SelectionType.OneRow:
				case SelectionType.MultiChecked:
					SetCurrentItemIndex(itemIndex);
					break;
				case SelectionType.MultiRow:
				case SelectionType.MultiBoth:
					if(!(cell.Column is BigDataGridSelectorColumn)) {
						ReverseSelectedItemIndex(itemIndex);
					}
					break;
			}
			if(CellClick != null) {
				CellClick(cell, EventArgs.Empty);
			}
		}

		internal void OnCellSynchronized(BigDataGridCell cell) {
			if(CellSynchronized != null) {
				CellSynchronized(cell, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Every row of the cell array gets the new data source, including rows past VisibleRows,
		/// but only shown rows are reloaded. The cast requires every cell of this column to be a
		/// combo box cell.
		/// </summary>
		internal void OnComboBoxColumnDataSourceChanged(BigDataGridComboBoxColumn column) {
			int columnIndex = GetColumnIndex(column);
			int rows = _cells.GetLength(0);
			int visibleRows = VisibleRows;
			for(int i = 0; i < rows; i++) {
				BigDataGridComboBoxCell cell = (BigDataGridComboBoxCell)_cells[i, columnIndex];
				cell.SetDataSource(column.DataSource);
				if(i < visibleRows) {
					SynchronizeCellCore(cell);
				}
			}
		}

		/// <summary>
		/// args is never null on return; with no handler its Value stays null.
		/// </summary>
		private void OnGettingComputedValue(BigDataGridCell cell, out ValueEventArgs args) {
			args = new ValueEventArgs();
			if(GettingComputedValue != null) {
				GettingComputedValue(cell, args);
			}
		}

		private void OnSelectionChanged(int itemIndex) {
			if(SelectionChanged != null) {
				SelectionChanged(this, new SelectionChangedEventArgs(itemIndex));
			}
		}

		/// <summary>
		/// Computes a new first item index and applies it through SetFirstItemIndex. With 10 items
		/// and 4 rows, next record from 5 gives 6, and from 6 gives 7, which 7 + 4 &gt; 10 pulls
		/// back to 6. Previous page from 3 gives max(0, -1) = 0. Last item gives 6, or stays at 0
		/// when all items fit.
		/// </summary>
		private void _verticalScrollBar_Command(object sender, BigListControlScrollBarBase.BigListControlScrollBarCommand command) {
			int firstItemIndex = 0;
			bool setFirstItemIndex = false;
			int itemsCount = GetItemCount();
			int visibleRows = VisibleRows;
			switch(command) {
				case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnPreviousRecord:
					firstItemIndex = Math.Max(0, _firstItemIndex - 1);
					setFirstItemIndex = true;
					break;
				case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnNextRecord:
					firstItemIndex = _firstItemIndex + 1;
					// If there are fewer items than rows the clamp gives a negative index, which
					// SetFirstItemIndex ignores.
					if(firstItemIndex + visibleRows > itemsCount) {
						firstItemIndex = itemsCount - visibleRows;
					}
					setFirstItemIndex = true;
					break;
				case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnPreviousPage:
					firstItemIndex = Math.Max(0, _firstItemIndex - visibleRows);
					setFirstItemIndex = true;
					break;
				case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnNextPage:
					firstItemIndex = _firstItemIndex + visibleRows;
					if(firstItemIndex + visibleRows > itemsCount) {
						firstItemIndex = itemsCount - visibleRows;
					}
					setFirstItemIndex = true;
					break;
				case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnFirstItem:
					firstItemIndex = 0;
					setFirstItemIndex = true;
					break;
				case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnLastItem:
					if(itemsCount > visibleRows) {
						firstItemIndex = itemsCount - visibleRows;
					}
					setFirstItemIndex = true;
					break;
			}
			if(setFirstItemIndex) {
				SetFirstItemIndex(firstItemIndex, true);
			}
		}

		/// <summary>
		/// No event when nothing was selected; otherwise every cell is released and
		/// SelectionChanged carries -1.
		/// </summary>
		public void ClearSelectedItems() {
			if(_selectedItems.Count == 0) {
				return;
			}
			_selectedItems.Clear();
			PushSelectedItems(_selectedItems);
			OnSelectionChanged(-1);
		}

		/// <summary>
		/// Fits the scroll bar inside the panel's border on all four sides; a 48 by 200 panel with
		/// border 3 gives bounds (3, 3, 42, 194). SetDefaultValues sets that border to 0, so by
		/// default the bar fills the panel.
		/// </summary>
		private void ComputeVerticalScrollBarSize() {
			if(_verticalScrollBar != null) {
				// Définition la zone anti-bordures
				Rectangle controlBounds = new Rectangle(_verticalScrollBarPanel.BorderWidth, _verticalScrollBarPanel.BorderWidth,
					_verticalScrollBarPanel.Width - 2 * _verticalScrollBarPanel.BorderWidth,
					_verticalScrollBarPanel.Height - 2 * _verticalScrollBarPanel.BorderWidth);
				if(_verticalScrollBar.Bounds != controlBounds) {
					_verticalScrollBar.Bounds = controlBounds;
				}
			}
		}

		/// <summary>
		/// bool properties get a check box column and any other type a text column, left-aligned
		/// for strings and right-aligned otherwise. The header uses the display name, or the
		/// property name when that is null or empty, and every column starts 150 pixels wide.
		/// </summary>
		internal BigDataGridColumn CreateColumn(PropertyDescriptor property) {
			BigDataGridColumn column;
			if(property.PropertyType == typeof(bool)) {
				column = new BigDataGridCheckBoxColumn();
			} else {
				BigDataGridTextBoxColumn textBoxColumn = new BigDataGridTextBoxColumn();
				if(property.PropertyType == typeof(String)) {
					textBoxColumn.TextAlign = ContentAlignment.TopLeft;
				} else {
					textBoxColumn.TextAlign = ContentAlignment.TopRight;
				}
				column = textBoxColumn;
			}
			column.HeaderAlign = ContentAlignment.TopCenter;
			column.HeaderText = !String.IsNullOrEmpty(property.DisplayName) ? property.DisplayName : property.Name;
			column.MemberName = property.Name;
			column.ReadOnly = property.IsReadOnly;
			column.Width = 150;
			column.SetDataGrid(this);
			return column;
		}

		/// <summary>
		/// The column picks the concrete cell type; the row and column indices are passed to it.
		/// </summary>
		private BigDataGridCell CreateCell(int rowIndex, int columnIndex) {
			BigDataGridColumn column = _columns[columnIndex];
			return column.CreateCell(rowIndex, columnIndex);
		}

		private BigDataGridHeader CreateHeader(int columnIndex) {
			BigDataGridColumn column = _columns[columnIndex];
			return column.CreateHeader(columnIndex);
		}

		/// <summary>
		/// The row range is checked against VisibleRows, not against the size of the cell array.
		/// </summary>
		public BigDataGridCell GetCell(int rowIndex, int columnIndex) {
			if(rowIndex < 0 || rowIndex >= VisibleRows) {
				throw new ArgumentOutOfRangeException("rowIndex");
			}
			if(columnIndex < 0 || columnIndex >= _columns.Count) {
				throw new ArgumentOutOfRangeException("columnIndex");
			}
			return _cells[rowIndex, columnIndex];
		}

		/// <summary>
		/// Returns null when no column matches memberName; the match ignores case through
		/// GetColumn.
		/// </summary>
		public BigDataGridCell GetCell(int rowIndex, string memberName) {
			if(rowIndex < 0 || rowIndex >= VisibleRows) {
				throw new ArgumentOutOfRangeException("rowIndex");
			}
			if(memberName == null) {
				throw new ArgumentNullException("memberName");
			}
			BigDataGridColumn column = GetColumn(memberName);
			if(column == null) {
				return null;
			}
			return GetCell(rowIndex, _columns.IndexOf(column));
		}

		public BigDataGridColumn GetColumn(int columnIndex) {
			if(columnIndex < 0 || columnIndex >= _columns.Count) {
				throw new ArgumentOutOfRangeException("columnIndex");
			}
			return _columns[columnIndex];
		}

		public BigDataGridColumn GetColumn(string memberName) {
			if(memberName == null) {
				throw new ArgumentNullException("memberName");
			}
			// Matching ignores case and the first column in list order wins; a column whose
			// MemberName is null never matches; null when none match.
			return _columns.FirstOrDefault(c => memberName.Equals(c.MemberName, StringComparison.OrdinalIgnoreCase));
		}

		public int GetColumnCount() {
			return _columns.Count;
		}
		public int GetColumnIndex(BigDataGridColumn column) {
			return _columns.IndexOf(column);
		}

		/// <summary>
		/// Includes columns scrolled off to the left, so the panel width from ComputeSizes does not
		/// change with _firstColumnIndex.
		/// </summary>
		private int GetColumnsWidth() {
			return _columns.Sum(c => c.Width);
		}

		/// <summary>
		/// Returns null when there is no connection or no current item; otherwise the list entry at
		/// the current index.
		/// </summary>
		public Object GetCurrentItem() {
			int currentItemIndex = GetCurrentItemIndex();
			if(currentItemIndex == -1) {
				return null;
			}
			CurrencyManager cm = _dataConnection.CurrencyManager;
			return cm.List[currentItemIndex];
		}

		/// <summary>
		/// In MultiRow and MultiBoth the current item is the selection when it holds exactly one
		/// item, so zero or several selected give -1; the other modes use CurrencyManager.Position.
		/// </summary>
		private int GetCurrentItemIndex() {
			if(_dataConnection == null) {
				return -1;
			}
			if(_dataConnection.CurrencyManager == null) {
				return -1;
			}
			CurrencyManager cm = _dataConnection.CurrencyManager;
			if(_selectionType == SelectionType.MultiRow || _selectionType == SelectionType.MultiBoth) {
				return _selectedItems.Count == 1 ? cm.List.IndexOf(_selectedItems[0]) : -1;
			}
			return cm.Position;
		}

		public BigDataGridHeader GetHeader(int columnIndex) {
			if(columnIndex < 0 || columnIndex >= _columns.Count) {
				throw new ArgumentOutOfRangeException("columnIndex");
			}
			return _headers[columnIndex];
		}

		public BigDataGridHeader GetHeader(string memberName) {
			if(memberName == null) {
				throw new ArgumentNullException("memberName");
			}
			BigDataGridColumn column = GetColumn(memberName);
			if(column == null) {
				return null;
			}
			return GetHeader(_columns.IndexOf(column));
		}

		/// <summary>
		/// Returns null without a connection; with one, an index outside 0 to Count - 1 throws.
		/// </summary>
		public Object GetItem(int itemIndex) {
			if(_dataConnection != null) {
				CurrencyManager cm = _dataConnection.CurrencyManager;
				if(itemIndex < 0 || itemIndex >= cm.Count) {
					throw new ArgumentOutOfRangeException("itemIndex");
				}
				return cm.List[itemIndex];
			}
			return null;
		}

		public int GetItemCount() {
			if(_dataConnection != null && _dataConnection.CurrencyManager != null) {
				return _dataConnection.CurrencyManager.Count;
			}
			return 0;
		}

		/// <summary>
		/// Adds the row to _firstItemIndex with no upper bound check: row 2 with first item 7 gives
		/// 9 even if the list holds fewer items. Negative rows give -1.
		/// </summary>
		public int GetItemIndex(int rowIndex) {
			if(rowIndex >= 0) {
				return _firstItemIndex + rowIndex;
			}
			return -1;
		}

		/// <summary>
		/// -1 for a null item, when there is no connection, or when the list does not contain the
		/// item.
		/// </summary>
		public int GetItemIndex(Object item) {
			if(item == null) {
				return -1;
			}
			if(_dataConnection == null) {
				return -1;
			}
			if(_dataConnection.CurrencyManager == null) {
				return -1;
			}
			CurrencyManager cm = _dataConnection.CurrencyManager;
			return cm.List.IndexOf(item);
		}

		/// <summary>
		/// Computed columns take their value from GettingComputedValue; other columns are read from
		/// the connection only when it reports the member, otherwise null.
		/// </summary>
		internal Object GetMemberValue(BigDataGridCell cell) {
			BigDataGridColumn column = cell.Column;
			if(column.IsComputed) {
				ValueEventArgs args;
				OnGettingComputedValue(cell, out args);
				return args.Value;
			}
			if(_dataConnection != null && _dataConnection.Contains(column.MemberName, true)) {
				return _dataConnection.GetValue(cell.ItemIndex, column.MemberName);
			}
			return null;
		}

		/// <summary>
		/// Reads the list entry for the row with no upper bound check, so a row past the last item
		/// reaches the list indexer out of range.
		/// </summary>
		public Object GetRowItem(int rowIndex) {
			if(_dataConnection != null && rowIndex >= 0) {
				return _dataConnection.List[GetItemIndex(rowIndex)];
			}
			return null;
		}

		private int GetScrollBarWidth() {
			return _scrollBarWidth;
		}

		/// <summary>
		/// Returns a new list in data-source order, not selection order, keeping only selected
		/// items still in the list; empty when there is no connection.
		/// </summary>
		public List<Object> GetSelectedItems() {
			List<Object> selectedItems = new List<Object>();
			if(_dataConnection != null && _selectedItems.Count != 0) {
				foreach(Object item in _dataConnection.List) {
					if(_selectedItems.Contains(item)) {
						selectedItems.Add(item);
					}
				}
			}
			return selectedItems;
		}

		// Empêche la (dé)synchronisation
		private bool _hookCellEvents;
		private void HookCellEvents(bool hook) {
			_hookCellEvents = hook;
		}

		/// <summary>
		/// Creates the bar only once; a second call while one exists does nothing. The shown
		/// buttons follow the flag bits, and Command is subscribed here and unsubscribed in
		/// ReleaseVerticalScrollBar.
		/// </summary>
		private void InitializeVerticalScrollBar() {
			if(_verticalScrollBar == null) {
				_verticalScrollBar = new BigListScrollBar(0, 0, 0, 0, 3);
				_verticalScrollBarPanel.Controls.Add(_verticalScrollBar);
				_verticalScrollBar.Command += _verticalScrollBar_Command;
				_verticalScrollBar.ShowFirstLastRecord = (_verticalScrollBarButtons & ScrollBarButtons.FirstLastRecord) != 0;
				_verticalScrollBar.ShowNextPreviousPage = (_verticalScrollBarButtons & ScrollBarButtons.NextPreviousPage) != 0;
				_verticalScrollBar.ShowNextPreviousRecord = (_verticalScrollBarButtons & ScrollBarButtons.NextPreviousRecord) != 0;
				_verticalScrollBar.ButtonsSpace = 3;

				AppThemeManager.Instance.SetThemeItem(_verticalScrollBar, -1306);
			}
		}

		private bool IsCurrentInView() {
			return IsItemIndexInView(GetCurrentItemIndex());
		}

		/// <summary>
		/// Checks the half-open window from _firstItemIndex to _firstItemIndex + VisibleRows; -1 is
		/// never inside because the first index is never negative.
		/// </summary>
		private bool IsItemIndexInView(int itemIndex) {
			return itemIndex >= _firstItemIndex && itemIndex < _firstItemIndex + VisibleRows;
		}

		/// <summary>
		/// Returns to the top before redrawing so the new member is not shown from an index that
		/// may be past its end.
		/// </summary>
		private void OnDataMemberChanged(EventArgs e) {
			_firstItemIndex = 0;
			UpdateVerticalScrollBarAvailability();
			RebuildColumns();
		}

		/// <summary>
		/// Same reset as for a member change: top of the list, button states, then a
		/// resynchronization.
		/// </summary>
		private void OnDataSourceChanged(EventArgs e) {
			_firstItemIndex = 0;
			UpdateVerticalScrollBarAvailability();
			RebuildColumns();
		}

		/// <summary>
		/// Releases pushed cells in all shown rows, then pushes every cell of currentItem's row if
		/// that row is shown. In MultiChecked and MultiBoth the selector column is left alone so
		/// its checked state is kept.
		/// </summary>
		private void PushCurrentItem(Object currentItem) {
			if(_columns.Count == 0) {
				return;
			}
			HookCellEvents(false);
			// Il y a une possibilité que la colonne ayant des check box soit la colonne sélecteur
			int selectorColumnIndex = -1;
			BigDataGridColumn selectorColumn;
			// In the other modes the index stays -1, so no column is skipped.
			if(SelectionMode == SelectionType.MultiChecked || SelectionMode == SelectionType.MultiBoth) {
				selectorColumn = _columns.FirstOrDefault(c => c is BigDataGridSelectorColumn);
				selectorColumnIndex = _columns.IndexOf(selectorColumn);
			}
			// Relâchement des cellules enfoncées
			int visibleRows = VisibleRows;
			for(int i = 0; i < visibleRows; i++) {
				for(int j = 0; j < _columns.Count; j++) {
					if(j != selectorColumnIndex) {
						BigDataGridCell cell = _cells[i, j];
						if(cell != null && cell.Pushed) {
							cell.Pushed = false;
						}
					}
				}
			}
			// Enfoncer la colonne spécifiée
			int itemIndex = _dataConnection.List.IndexOf(currentItem);
			if(itemIndex != -1) {
				// Turns the item index into a row: item 12 with first item 10 is row 2, which is
				// pushed only if fewer than VisibleRows rows are shown.
				int rowIndex = itemIndex - _firstItemIndex;
				if(rowIndex >= 0 && rowIndex < visibleRows) {
					for(int j = 0; j < _columns.Count; j++) {
						if(j != selectorColumnIndex) {
							BigDataGridCell cell = _cells[rowIndex, j];
							if(cell != null && !cell.Pushed) {
								cell.Pushed = true;
							}
						}
					}
				}
			}
			HookCellEvents(true);
		}

		/// <summary>
		/// Dispatches on the selection mode with cell events suspended, so setting Pushed is not
		/// taken for a user edit.
		/// </summary>
		private void PushSelectedItems(List<Object> selectedItems) {
			if(_columns.Count == 0) {
				return;
			}
			HookCellEvents(false);
			switch(SelectionMode) {
				case SelectionType.OneRow:
				case SelectionType.MultiRow:
				case SelectionType.MultiBoth:
					PushSelectedItemsOneRowMultiRowMultiBoth(selectedItems);
					break;
				case SelectionType.MultiChecked:
					PushSelectedItemsMultiChecked(selectedItems);
					break;
			}
			HookCellEvents(true);
		}

		/// <summary>
		/// Releases every cell in the array, shown or not, then pushes whole rows for selected
		/// items that are on screen, so in OneRow this pushes the single current row.
		/// </summary>
		private void PushSelectedItemsOneRowMultiRowMultiBoth(List<Object> selectedItems) {
			// Préparation
			int visibleRows = VisibleRows;
			BigDataGridColumn selectorColumn = _columns.FirstOrDefault(c => c is BigDataGridSelectorColumn);
			int selectorColumnIndex = _columns.IndexOf(selectorColumn);
			if(selectorColumnIndex != -1) {
				BigDataGridHeader selectorColumnHeader = _headers[selectorColumnIndex];
				if(selectorColumnHeader != null) {
					// The select-all header is pushed when the selection count equals the list
					// count, for example 5 of 5, and released when nothing is selected.
					selectorColumnHeader.Pushed = selectedItems.Count != 0 && selectedItems.Count == _dataConnection.List.Count;
				}
			}
			// Relâchement des cellules enfoncées
			foreach(BigDataGridCell cell in _cells) {
				if(cell != null && cell.Pushed) {
					cell.Pushed = false;
				}
			}
			// Enfoncer les cellules concernées
			foreach(Object item in selectedItems) {
				int itemIndex = _dataConnection.List.IndexOf(item);
				int rowIndex = itemIndex - _firstItemIndex;
				if(rowIndex >= 0 && rowIndex < visibleRows) {
					for(int j = 0; j < _columns.Count; j++) {
						BigDataGridCell cell = _cells[rowIndex, j];
						if(cell != null && !cell.Pushed) {
							cell.Pushed = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only the selector column is touched, and nothing at all without one; the other columns
		/// show the current row, which SynchronizeCells pushes afterwards in this mode.
		/// </summary>
		private void PushSelectedItemsMultiChecked(List<Object> selectedItems) {
			// Préparation
			int visibleRows = VisibleRows;
			BigDataGridColumn selectorColumn = _columns.FirstOrDefault(c => c is BigDataGridSelectorColumn);
			int selectorColumnIndex = _columns.IndexOf(selectorColumn);
			if(selectorColumnIndex != -1) {
				BigDataGridHeader selectorColumnHeader = _headers[selectorColumnIndex];
				if(selectorColumnHeader != null) {
					selectorColumnHeader.Pushed = selectedItems.Count != 0 && selectedItems.Count == _dataConnection.List.Count;
				}
				// Relâchement des cellules enfoncées
				for(int k = 0; k < visibleRows; k++) {
					BigDataGridCell cell = _cells[k, selectorColumnIndex];
					if(cell != null && cell.Pushed) {
						cell.Pushed = false;
					}
				}
				// Enfoncer les cellules concernées
				foreach(Object item in selectedItems) {
					int itemIndex = _dataConnection.List.IndexOf(item);
					int rowIndex = itemIndex - _firstItemIndex;
					if(rowIndex >= 0 && rowIndex < visibleRows) {
						BigDataGridCell cell = _cells[rowIndex, selectorColumnIndex];
						if(cell != null && !cell.Pushed) {
							cell.Pushed = true;
						}
					}
				}
			}
		}

		// Redessine la grille entière à partir des colonnes, mais sans retoucher à la barre de défilement
		internal void RebuildColumns() {
			// Redraw only runs when ShowEmptyRows is false, because only then does the row count
			// depend on the item count; otherwise visibility and values are refreshed in place.
			ReSynchronizeCells(true);
		}

		/// <summary>
		/// Clamps the first index so the last page is full: with 10 items and 4 rows, 8 becomes
		/// min(8, 6) = 6; with 3 items it becomes 0. The rest repeats the constructor's chain, but
		/// cells are only reallocated when needed and headers are not rebuilt.
		/// </summary>
		private void Redraw() {
			_firstItemIndex = Math.Min(_firstItemIndex, Math.Max(0, GetItemCount() - _maxVisibleRows));

			RefreshVerticalScrollBar();
			ComputeSizes();
			RebuildCells();
			LayoutHeaders();
			LayoutCells();
			CurveCells();
			SetHeadersVisibility();
			SetCellsVisibility();
			SynchronizeCells();
		}

		/// <summary>
		/// Auto creates the bar only when there are more items than _maxVisibleRows and releases it
		/// otherwise; it updates button states only when the bar is newly created, while Yes
		/// updates them on every call.
		/// </summary>
		private void RefreshVerticalScrollBar() {
			switch(_haveVerticalScrollBar) {
				case Visibility.Auto:
					if(GetItemCount() > _maxVisibleRows) {
						if(_verticalScrollBar == null) {
							InitializeVerticalScrollBar();
							UpdateVerticalScrollBarAvailability();
						}
					} else if(_verticalScrollBar != null) {
						ReleaseVerticalScrollBar();
					}
					break;
				case Visibility.Yes:
					InitializeVerticalScrollBar();
					UpdateVerticalScrollBarAvailability();
					break;
				case Visibility.No:
					ReleaseVerticalScrollBar();
					break;
			}
		}

		/// <summary>
		/// Stale items are collected first and removed afterwards, because removing from a List
		/// while enumerating it throws. SelectionChanged(-1) is raised only when something was
		/// removed, or when there is no connection and the selection was not empty.
		/// </summary>
		private void RefreshSelectedItems() {
			// Préparation
			bool selectedItemsChanged = false;
			// Les éléments sélectionnés doivent forcément appartenir à l'ensemble des éléments de la grille
			if(_dataConnection == null || _dataConnection.CurrencyManager == null) {
				selectedItemsChanged = _selectedItems.Count != 0;
				_selectedItems.Clear();
			} else {
				CurrencyManager cm = _dataConnection.CurrencyManager;
				List<Object> wrongItems = new List<Object>();
				foreach(Object item in _selectedItems) {
					if(!cm.List.Contains(item)) {
						wrongItems.Add(item);
					}
				}
				foreach(Object item in wrongItems) {
					_selectedItems.Remove(item);
					selectedItemsChanged = true;
				}
			}
			if(selectedItemsChanged) {
				OnSelectionChanged(-1);
			}
		}

		/// <summary>
		/// Unsubscribes before disposing, then clears the field, which makes ComputeSizes collapse
		/// the panel and drop the parts spacing.
		/// </summary>
		private void ReleaseVerticalScrollBar() {
			if(_verticalScrollBar != null) {
				_verticalScrollBar.Command -= _verticalScrollBar_Command;
				_verticalScrollBarPanel.Controls.Remove(_verticalScrollBar);
				_verticalScrollBar.Dispose();
				_verticalScrollBar = null;
			}
		}

		/// <summary>
		/// Drops selected items no longer in the list, then either redraws or refreshes visibility
		/// and values in place.
		/// </summary>
		public void ReSynchronizeCells(bool redraw) {
			RefreshSelectedItems();
			if(!_showEmptyRows && redraw) {
				Redraw();
			} else {
				SetCellsVisibility();
				SynchronizeCells();
			}
		}

		/// <summary>
		/// Ignored in OneRow and without a connection. -1 is the select-all toggle: with 5 items, 3
		/// selected become all 5, and 5 selected become none. Other indices toggle one item, and
		/// indices outside the list are ignored without an event.
		/// </summary>
		public void ReverseSelectedItemIndex(int itemIndex) {
			if(_selectionType == SelectionType.OneRow) {
				return;
			}
			if(_dataConnection == null) {
				return;
			}
			if(_dataConnection.CurrencyManager == null) {
				return;
			}
			CurrencyManager cm = _dataConnection.CurrencyManager;
			if(itemIndex == -1) {
				// Only counts are compared, so the toggle clears when the selection holds as many
				// entries as the list.
				if(_selectedItems.Count == cm.Count) {
					_selectedItems.Clear();
				} else {
					_selectedItems.Clear();
					_selectedItems.AddRange(cm.List.Cast<Object>());
				}
				PushSelectedItems(_selectedItems);
				OnSelectionChanged(itemIndex);
			} else if(itemIndex >= 0 && itemIndex < cm.Count) {
				Object item = cm.List[itemIndex];
				if(_selectedItems.Contains(item)) {
					_selectedItems.Remove(item);
				} else {
					_selectedItems.Add(item);
				}
				PushSelectedItems(_selectedItems);
				OnSelectionChanged(itemIndex);
			}
		}

		/// <summary>
		/// Gives both inner panels the same colour; the border colour behind them is not changed.
		/// </summary>
		private void SetBackgroundColor(Color newColor) {
			_labelBackColor = newColor;
			_verticalScrollBarPanel.BackColor = _labelBackColor;
			_inputControlBackColor = newColor;
			_dataGridPanel.BackColor = _inputControlBackColor;
		}

		/// <summary>
		/// Ignores items not in the list. The position is moved first, then the window scrolls if
		/// needed, and the row is pushed last so the pushed state matches the final window.
		/// </summary>
		public void SetCurrentItem(Object item) {
			int itemIndex = GetItemIndex(item);
			if(itemIndex != -1) {
				SetCurrentItemIndex(itemIndex);
				ViewCurrentItem();
				PushCurrentItem(item);
			}
		}

		/// <summary>
		/// Out-of-range indices and a missing connection are ignored. OneRow, MultiRow and
		/// MultiBoth replace the selection with this one item and raise SelectionChanged with its
		/// index; MultiChecked leaves the checked items alone and only pushes the row.
		/// </summary>
		private void SetCurrentItemIndex(int itemIndex) {
			if(_dataConnection == null) {
				return;
			}
			if(_dataConnection.CurrencyManager == null) {
				return;
			}
			CurrencyManager cm = _dataConnection.CurrencyManager;
			if(itemIndex < 0 || itemIndex >= cm.Count) {
				return;
			}
			cm.Position = itemIndex;
			Object item = cm.List[itemIndex];
			switch(_selectionType) {
				case SelectionType.OneRow:
				case SelectionType.MultiRow:
				case SelectionType.MultiBoth:
					_selectedItems.Clear();
					_selectedItems.Add(item);
					PushCurrentItem(item);
					OnSelectionChanged(itemIndex);
					break;
				case SelectionType.MultiChecked:
					PushCurrentItem(item);
					break;
			}
		}

		/// <summary>
		/// Registers this control and both inner panels with the application theme manager, using a
		/// separate set of theme entries when the grid sits on a banner.
		/// </summary>
		private void SetDefaultThemes() {
			if(_isOnBanner) {
				AppThemeManager.Instance.SetThemeItem(this, -1400);
				AppThemeManager.Instance.SetThemeItem(_dataGridPanel, -1401);
				AppThemeManager.Instance.SetThemeItem(_verticalScrollBarPanel, -1402);
			} else {
				AppThemeManager.Instance.SetThemeItem(this, -1300);
				AppThemeManager.Instance.SetThemeItem(_dataGridPanel, -1301);
				AppThemeManager.Instance.SetThemeItem(_verticalScrollBarPanel, -1302);
			}
		}

		/// <summary>
		/// The curve properties go through their overrides, which skip curving here because
		/// _initialized is still false during construction.
		/// </summary>
		private void SetDefaultValues() {
			_cellsHorizontalSpacing = _cellsVerticalSpacing = 3;
			_maxVisibleRows = 4;
			_showEmptyRows = true;
			_headerHeight = 64;
			_rowHeight = 50;
			_scrollBarWidth = 48;
			_currentInViewType = CurrentInViewType.InView;
			_spaceAroundType = SpaceAroundType.None;
			_partsSpacing = 3;
			_verticalScrollBarPanel.BorderWidth = 0;
			_haveVerticalScrollBar = Visibility.Yes;
			_verticalScrollBarButtons = ScrollBarButtons.NextPreviousRecord;
			_selectionType = SelectionType.OneRow;
			CurveStyle = CurveStyleEnum.Standard;
			TopLeftCornerIsCurved = true;
			TopRightCornerIsCurved = true;
			CurveWidth = 12;
		}

		/// <summary>
		/// Accepts 0 to Count - 2, so the last two columns stay shown when scrolled fully right;
		/// with a single column no index is accepted. Sizes are not recomputed, so the panel width
		/// stays the same.
		/// </summary>
		private void SetFirstColumnIndex(int columnIndex) {
			if(columnIndex >= 0 && columnIndex < _columns.Count - 1) {
				if(columnIndex != _firstColumnIndex) {
					_firstColumnIndex = columnIndex;
					LayoutHeaders();
					LayoutCells();
					CurveCells();
					SetHeadersVisibility();
					SetCellsVisibility();
					SynchronizeCells();
				}
			}
		}

		/// <summary>
		/// Indices outside 0 to itemCount - 1 and unchanged values are ignored, and no clamping is
		/// done, so starting near the end shows a partial page. With synchronize false only the
		/// index and button states change; the cells keep their old values until the caller
		/// synchronizes.
		/// </summary>
		public void SetFirstItemIndex(int itemIndex, bool synchronize) {
			int itemCount = GetItemCount();
			if(itemIndex >= 0 && itemIndex < itemCount) {
				if(itemIndex != _firstItemIndex) {
					_firstItemIndex = itemIndex;
					if(synchronize) {
						SetCellsVisibility();
						SynchronizeCells();
					}
					UpdateVerticalScrollBarAvailability();
				}
			}
		}

		/// <summary>
		/// A header or cell is marked really transparent when the data grid panel does not report
		/// its bounds as lying in its solid zone, for example near a curved corner; the property is
		/// set only when it changes.
		/// </summary>
		private void SetIsReallyTransparent(StateCurvedPanel control) {
			if(control != null) {
				bool isReallyTransparent = !_dataGridPanel.IsRectInSolidZone(control.Bounds);
				if(isReallyTransparent != control.IsReallyTransparent) {
					control.IsReallyTransparent = isReallyTransparent;
				}
			}
		}

		/// <summary>
		/// Computed columns are never written; values for members the connection does not report
		/// are dropped.
		/// </summary>
		internal void SetMemberValue(BigDataGridCell cell, Object value) {
			BigDataGridColumn column = cell.Column;
			if(column.IsComputed) {
				return;
			}
			if(_dataConnection != null && _dataConnection.Contains(column.MemberName, true)) {
				_dataConnection.SetValue(cell.ItemIndex, column.MemberName, value);
			}
		}

		/// <summary>
		/// Negative widths become 0; sizes are recomputed only when the value changes.
		/// </summary>
		private void SetScrollBarWidth(int value) {
			value = Math.Max(0, value);
			if(value != _scrollBarWidth) {
				_scrollBarWidth = value;
				ComputeSizes();
			}
		}

		/// <summary>
		/// A null argument throws before the selection is cleared. Items not in the list are
		/// dropped without notice, and SelectionChanged(-1) is raised even when the selection did
		/// not change.
		/// </summary>
		public void SetSelectedItems(IEnumerable<Object> items) {
			if(items == null) {
				throw new ArgumentNullException("items");
			}
			if(_selectedItems.Count != 0) {
				_selectedItems.Clear();
			}
			if(_dataConnection != null) {
				foreach(Object item in items) {
					if(_dataConnection.List.Contains(item)) {
						_selectedItems.Add(item);
					}
				}
			}
			PushSelectedItems(_selectedItems);
			OnSelectionChanged(-1);
		}

		/// <summary>
		/// Runs over every cell in the array, including rows not shown, whenever the keyboard
		/// manager is set.
		/// </summary>
		private void UpdateCellsEditor() {
			foreach(BigDataGridCell cell in _cells) {
				cell.InitializeEditor();
			}
		}

		/// <summary>
		/// Backward buttons are disabled on the first page and forward buttons on the last: with 10
		/// items and 4 rows, first item 6 gives 6 + 4 &gt;= 10, the last page. Before
		/// initialization both checks are true, so all six buttons are disabled.
		/// </summary>
		private void UpdateVerticalScrollBarAvailability() {
			if(_verticalScrollBar != null) {
				bool is_on_first_page = IsOnFirstPage;
				_verticalScrollBar.SetButtonEnabled(BigListControlScrollBarBase.BigListControlScrollBarCommand.OnFirstItem, !is_on_first_page);
				_verticalScrollBar.SetButtonEnabled(BigListControlScrollBarBase.BigListControlScrollBarCommand.OnPreviousPage, !is_on_first_page);
				_verticalScrollBar.SetButtonEnabled(BigListControlScrollBarBase.BigListControlScrollBarCommand.OnPreviousRecord, !is_on_first_page);
				bool is_on_last_page = IsOnLastPage;
				_verticalScrollBar.SetButtonEnabled(BigListControlScrollBarBase.BigListControlScrollBarCommand.OnNextRecord, !is_on_last_page);
				_verticalScrollBar.SetButtonEnabled(BigListControlScrollBarBase.BigListControlScrollBarCommand.OnNextPage, !is_on_last_page);
				_verticalScrollBar.SetButtonEnabled(BigListControlScrollBarBase.BigListControlScrollBarCommand.OnLastItem, !is_on_last_page);
			}
		}

		private void ViewCurrentItem() {
			ViewItemIndex(GetCurrentItemIndex());
		}

		public void ViewItem(Object item) {
			ViewItemIndex(GetItemIndex(item));
		}

		/// <summary>
		/// Centres the item when it must scroll: item 9 with 4 rows gives 9 - 2 = 7, and with 10
		/// items 7 + 4 &gt; 10 pulls it back to 6. With fewer items than rows the clamp goes
		/// negative and SetFirstItemIndex ignores it.
		/// </summary>
		public void ViewItemIndex(int itemIndex) {
			if(itemIndex == -1) {
				return;
			}
			if(_currentInViewType == CurrentInViewType.None) {
				return;
			}
			bool viewCurrentItem = false;
			switch(_currentInViewType) {
				case CurrentInViewType.InView:
					if(!IsItemIndexInView(itemIndex)) {
						viewCurrentItem = true;
					}
					break;
				case CurrentInViewType.InTheMiddle:
					viewCurrentItem = true;
					break;
			}
			if(viewCurrentItem) {
				int visibleRows = VisibleRows;
				int itemsCount = GetItemCount();
				if(itemsCount > 0 && visibleRows > 0) {
					int firstItemIndex = Math.Max(0, itemIndex - visibleRows / 2);
					if(firstItemIndex + visibleRows > itemsCount) {
						firstItemIndex = itemsCount - visibleRows;
					}
					SetFirstItemIndex(firstItemIndex, true);
				}
			}
		}

		// Méthodes d'interface
		private void ComputeSizes() {
			// Inner width is twice the border and inset, plus all column widths and the gaps
			// between them: three 150-pixel columns, spacing 3, border 3 and inset 0 give 6 + 450
			// + 6 = 462. Height with 4 rows of 50 and a 64-pixel header is 6 + 200 + 9 + 67 = 282.
			int dataGridWidth = 2 * (_dataGridPanel.BorderWidth + SpaceAround);
			if(_columns.Count != 0) {
				dataGridWidth += GetColumnsWidth() + (_columns.Count - 1) * _cellsHorizontalSpacing;
			}
			int dataGridHeight = 2 * (_dataGridPanel.BorderWidth + SpaceAround);
			dataGridHeight += VisibleRows * _rowHeight + (VisibleRows - 1) * _cellsVerticalSpacing;
			if(_headerHeight != 0) {
				dataGridHeight += _headerHeight + _cellsVerticalSpacing;
			}
			if(dataGridWidth != _dataGridPanel.Width || dataGridHeight != _dataGridPanel.Height) {
				_dataGridPanel.Size = new Size(dataGridWidth, dataGridHeight);
			}
			// The scroll bar panel takes the full grid height; its width is the bar width plus its
			// own border on both sides.
			if(_verticalScrollBar != null) {
				int scrollBarWidth = _scrollBarWidth + 2 * _verticalScrollBarPanel.BorderWidth;
				int scrollBarHeight = _dataGridPanel.Height;
				if(scrollBarWidth != _verticalScrollBarPanel.Width || scrollBarHeight != _verticalScrollBarPanel.Height) {
					_verticalScrollBarPanel.Size = new Size(scrollBarWidth, scrollBarHeight);
					ComputeVerticalScrollBarSize();
				}
			} else if(_verticalScrollBarPanel.Width != 0 || _verticalScrollBarPanel.Height != 0) {
				_verticalScrollBarPanel.Size = new Size(0, 0);
			}
			int dataGridX = _borderWidth;
			int dataGridY = _borderWidth;
			if(dataGridX != _dataGridPanel.Location.X || dataGridY != _dataGridPanel.Location.Y) {
				_dataGridPanel.Location = new Point(dataGridX, dataGridY);
			}
			// The spacing between grid and bar only counts while a bar exists; with the figures
			// above and a 48-pixel bar, the outer size is 6 + 462 + 3 + 48 = 519 by 288.
			int partsSpacing = _verticalScrollBar != null ? _partsSpacing : 0;
			int scrollBarX = _borderWidth + _dataGridPanel.Width + partsSpacing;
			int scrollBarY = _borderWidth;
			if(scrollBarX != _verticalScrollBarPanel.Location.X || scrollBarY != _verticalScrollBarPanel.Location.Y) {
				_verticalScrollBarPanel.Location = new Point(scrollBarX, scrollBarY);
			}
			int boundedPanelWidth = 2 * _borderWidth + _dataGridPanel.Width + partsSpacing + _verticalScrollBarPanel.Width;
			int boundedPanelHeight = 2 * _borderWidth + _dataGridPanel.Height;
			// Any exception raised while resizing is caught and ignored, so this step never
			// throws.
			try {
				if(boundedPanelWidth != Width || boundedPanelHeight != Height) {
					Size = new Size(boundedPanelWidth, boundedPanelHeight);
				}
			} catch {
			}
		}

		/// <summary>
		/// Flattens every header, cell and the scroll bar panel, then curves only the top-left
		/// corner of the first shown header and the top-right corner of the scroll bar panel. This
		/// happens only while the data grid panel has a standard curve wider than its border, and
		/// the inner radius is curve minus border, so 12 and 3 give 9.
		/// </summary>
		private void CurveCells() {
			if(_columns.Count == 0) {
				return;
			}
			// Modification
			foreach(BigDataGridHeader header in _headers) {
				if(header != null && header.Control != null) {
					StateCurvedPanel control = header.Control;
					if(control.CurveStyle != CurveStyleEnum.None) {
						control.CurveStyle = CurveStyleEnum.None;
					}
					SetIsReallyTransparent(control);
				}
			}
			foreach(BigDataGridCell cell in _cells) {
				if(cell != null && cell.Control != null) {
					StateCurvedPanel control = cell.Control;
					if(control.CurveStyle != CurveStyleEnum.None) {
						control.CurveStyle = CurveStyleEnum.None;
					}
					SetIsReallyTransparent(control);
				}
			}
			if(_verticalScrollBar != null && _verticalScrollBarPanel.CurveStyle != CurveStyleEnum.None) {
				_verticalScrollBarPanel.CurveStyle = CurveStyleEnum.None;
			}
			if(_dataGridPanel.CurveStyle == CurveStyleEnum.Standard && _dataGridPanel.BorderWidth < _dataGridPanel.CurveWidth) {
				if(_dataGridPanel.TopLeftCornerIsCurved) {
					BigDataGridHeader headerFirstColumnControlHeader = _headers[_firstColumnIndex];
					if(headerFirstColumnControlHeader != null && headerFirstColumnControlHeader.Control != null) {
						StateCurvedPanel headerFirstColumnControl = headerFirstColumnControlHeader.Control;
						headerFirstColumnControl.TopLeftCornerIsCurved = true;
						headerFirstColumnControl.TopRightCornerIsCurved = false;
						headerFirstColumnControl.BottomLeftCornerIsCurved = false;
						headerFirstColumnControl.BottomRightCornerIsCurved = false;
						int controlCurveWidth = _dataGridPanel.CurveWidth - _dataGridPanel.BorderWidth;
						headerFirstColumnControl.CurveWidth = Math.Max(0, controlCurveWidth);
						headerFirstColumnControl.CurveStyle = CurveStyleEnum.Standard;
					}
				}
				// The top-right curve moves to the scroll bar panel only when a bar exists.
				if(_dataGridPanel.TopRightCornerIsCurved && _verticalScrollBar != null) {
					_verticalScrollBarPanel.TopLeftCornerIsCurved = false;
					_verticalScrollBarPanel.TopRightCornerIsCurved = true;
					_verticalScrollBarPanel.BottomLeftCornerIsCurved = false;
					_verticalScrollBarPanel.BottomRightCornerIsCurved = false;
					int controlCurveWidth = _dataGridPanel.CurveWidth - _dataGridPanel.BorderWidth;
					_verticalScrollBarPanel.CurveWidth = Math.Max(0, controlCurveWidth);
					_verticalScrollBarPanel.CurveStyle = CurveStyleEnum.Standard;
				}
			}
		}

		/// <summary>
		/// The inner panel follows the outer curve style unless the border is at least as wide as
		/// the curve, in which case it stays flat. Only the top corners can curve, with radius
		/// CurveWidth - BorderWidth, so 12 and 3 give 9.
		/// </summary>
		private void CurveDataGrid() {
			CurveStyleEnum curveStyle = CurveStyle;
			if(BorderWidth >= CurveWidth) {
				curveStyle = CurveStyleEnum.None;
			}
			if(curveStyle != _dataGridPanel.CurveStyle) {
				_dataGridPanel.CurveStyle = curveStyle;
			}
			if(_dataGridPanel.CurveStyle == CurveStyleEnum.Standard) {
				_dataGridPanel.TopLeftCornerIsCurved = TopLeftCornerIsCurved;
				_dataGridPanel.TopRightCornerIsCurved = TopRightCornerIsCurved;
				_dataGridPanel.BottomLeftCornerIsCurved = false;
				_dataGridPanel.BottomRightCornerIsCurved = false;
				_dataGridPanel.CurveWidth = Math.Max(0, CurveWidth - BorderWidth);
			}
		}

		/// <summary>
		/// x accumulates the widths of shown columns plus one spacing per column: widths 100, 150
		/// and 80, spacing 3 and start 3 give x = 3, 106 and 259. Each row sits one row height plus
		/// one spacing below the previous, starting under the header.
		/// </summary>
		private void LayoutCells() {
			if(_columns.Count == 0) {
				return;
			}
			int pixelX = _dataGridPanel.BorderWidth + SpaceAround;
			int pixelY = _dataGridPanel.BorderWidth + SpaceAround;
			if(_headerHeight != 0) {
				pixelY += _headerHeight + _cellsVerticalSpacing;
			}
			int visibleRows = VisibleRows;
			int decalagePixelX = 0;
			for(int i = 0; i < visibleRows; i++) {
				decalagePixelX = 0;
				for(int j = _firstColumnIndex; j < _columns.Count; j++) {
					int rectX = pixelX + (j - _firstColumnIndex) * _cellsHorizontalSpacing + decalagePixelX;
					int rectY = pixelY + i * (_cellsVerticalSpacing + _rowHeight);
					int rectWidth = _columns[j].Width;
					BigDataGridCell cell = _cells[i, j];
					if(cell != null && cell.Control != null) {
						StateCurvedPanel control = cell.Control;
						Rectangle controlBounds = new Rectangle(rectX, rectY, rectWidth, _rowHeight);
						if(controlBounds != control.Bounds) {
							control.Bounds = controlBounds;
						}
					}
					decalagePixelX += rectWidth;
				}
			}
		}

		/// <summary>
		/// Uses the same x positions as LayoutCells, so headers line up over their columns; with a
		/// header height of 0 nothing is laid out.
		/// </summary>
		private void LayoutHeaders() {
			if(_headerHeight == 0) {
				return;
			}
			if(_columns.Count == 0) {
				return;
			}
			int pixelX = _dataGridPanel.BorderWidth + SpaceAround;
			int pixelY = _dataGridPanel.BorderWidth + SpaceAround;
			int decalagePixelX = 0;
			for(int i = _firstColumnIndex; i < _columns.Count; i++) {
				int rectX = pixelX + (i - _firstColumnIndex) * _cellsHorizontalSpacing + decalagePixelX;
				int rectWidth = _columns[i].Width;
				BigDataGridHeader header = _headers[i];
				if(header != null && header.Control != null) {
					StateCurvedPanel control = header.Control;
					Rectangle controlBounds = new Rectangle(rectX, pixelY, rectWidth, _headerHeight);
					if(controlBounds != control.Bounds) {
						control.Bounds = controlBounds;
					}
				}
				decalagePixelX += rectWidth;
			}
		}

		/// <summary>
		/// Reallocates only when the column count differs from the header count or more cells are
		/// needed than the array holds, so shrinking the row count keeps the larger array.
		/// </summary>
		private void RebuildCells() {
			int cellsCount = VisibleRows * _columns.Count;
			if(_columns.Count != _headers.Length || cellsCount > _cells.Length) {
				ReleaseCells();
				BuildCells();
			}
		}

		/// <summary>
		/// Headers are released and rebuilt only when the column count no longer matches.
		/// </summary>
		private void RebuildHeaders() {
			if(_columns.Count != _headers.Length) {
				ReleaseHeaders();
				BuildHeaders();
			}
		}

		/// <summary>
		/// Allocates the array only when it is null, sized to the current VisibleRows by column
		/// count, then fills every slot with a new cell from its column.
		/// </summary>
		private void BuildCells() {
			int visibleRows = VisibleRows;
			if(_cells == null) {
				if(_columns.Count == 0) {
					_cells = new BigDataGridCell[0, 0];
				} else {
					_cells = new BigDataGridCell[visibleRows, _columns.Count];
				}
			}
			if(_columns.Count == 0) {
				return;
			}
			for(int i = 0; i < visibleRows; i++) {
				for(int j = 0; j < _columns.Count; j++) {
					_cells[i, j] = CreateCell(i, j);
				}
			}
		}

		/// <summary>
		/// As with cells, the array is allocated only when null, then every column gets a new
		/// header.
		/// </summary>
		private void BuildHeaders() {
			if(_headers == null) {
				_headers = new BigDataGridHeader[_columns.Count];
			}
			if(_columns.Count == 0) {
				return;
			}
			for(int i = 0; i < _columns.Count; i++) {
				_headers[i] = CreateHeader(i);
			}
		}

		/// <summary>
		/// Each control is removed from the panel before it is disposed, and the array is cleared
		/// so BuildCells allocates a new one.
		/// </summary>
		private void ReleaseCells() {
			foreach(BigDataGridCell cell in _cells) {
				if(cell != null && cell.Control != null) {
					_dataGridPanel.Controls.Remove(cell.Control);
					cell.Control.Dispose();
				}
			}
			_cells = null;
		}

		private void ReleaseHeaders() {
			foreach(BigDataGridHeader header in _headers) {
				if(header != null && header.Control != null) {
					_dataGridPanel.Controls.Remove(header.Control);
					header.Control.Dispose();
				}
			}
			_headers = null;
		}

		/// <summary>
		/// Cells left of _firstColumnIndex and cells in rows past the last item leave the panel;
		/// the rest are added back if missing. With 6 items, first item 4 and 4 rows, rows 0 and 1
		/// are shown and rows 2 and 3 removed.
		/// </summary>
		private void SetCellsVisibility() {
			if(_columns.Count == 0) {
				return;
			}
			int itemCount = GetItemCount();
			int visibleRows = VisibleRows;
			for(int i = 0; i < visibleRows; i++) {
				for(int j = 0; j < _columns.Count; j++) {
					BigDataGridCell cell = _cells[i, j];
					if(cell != null && cell.Control != null) {
						StateCurvedPanel control = cell.Control;
						int controlIndex = _dataGridPanel.Controls.IndexOf(control);
						if(j < _firstColumnIndex) {
							if(controlIndex != -1) {
								_dataGridPanel.Controls.Remove(control);
							}
						} else {
							if(GetItemIndex(i) < itemCount) {
								if(controlIndex == -1) {
									_dataGridPanel.Controls.Add(control);
								}
							} else {
								if(controlIndex != -1) {
									_dataGridPanel.Controls.Remove(control);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A header height of 0 removes every header; otherwise only headers left of
		/// _firstColumnIndex are removed.
		/// </summary>
		private void SetHeadersVisibility() {
			if(_columns.Count == 0) {
				return;
			}
			for(int j = 0; j < _columns.Count; j++) {
				BigDataGridHeader header = _headers[j];
				if(header != null && header.Control != null) {
					StateCurvedPanel control = header.Control;
					int controlIndex = _dataGridPanel.Controls.IndexOf(control);
					if(_headerHeight == 0 || j < _firstColumnIndex) {
						if(controlIndex != -1) {
							_dataGridPanel.Controls.Remove(control);
						}
					} else {
						if(controlIndex == -1) {
							_dataGridPanel.Controls.Add(control);
						}
					}
				}
			}
		}

		// Méthodes publiques
		public void SetColumns(IEnumerable<BigDataGridColumn> columns) {
			// Préparation
			if(columns == null) {
				throw new ArgumentNullException("columns");
			}
			if(columns.Count() == 0) {
				throw new ArgumentException("Il n'y a aucune description de colonne.", "columns");
			}
			// Rebuild
			_columns = new List<BigDataGridColumn>(columns);
			_columns.ForEach(c => c.SetDataGrid(this));
			// The old headers and cells are removed and disposed before the new ones are built;
			// cell values are not loaded here, so they are filled by the next synchronization.
			ReleaseHeaders();
			ReleaseCells();
			ComputeSizes();
			BuildHeaders();
			BuildCells();
			LayoutHeaders();
			LayoutCells();
			CurveCells();
			SetHeadersVisibility();
			SetCellsVisibility();
		}

		/// <summary>
		/// Throws when the cell is null or its DataGrid reference is another grid.
		/// </summary>
		public void SynchronizeCell(BigDataGridCell cell) {
			if(cell == null) {
				throw new ArgumentNullException("cell");
			}
			if(!ReferenceEquals(cell.DataGrid, this)) {
				throw new ArgumentException("La cellule n'appartient pas à la grille de données.");
			}
			SynchronizeCellCore(cell);
		}

		// Version qui admet que la cellule appartienne à la grille de données
		internal void SynchronizeCellCore(BigDataGridCell cell) {
			// Reads through GetMemberValue, so computed columns raise GettingComputedValue before
			// CellSynchronized is raised.
			Object value = GetMemberValue(cell);
			cell.Value = value;
			OnCellSynchronized(cell);
		}

		/// <summary>
		/// Does nothing without columns or a CurrencyManager. Only rows that have an item are
		/// loaded: 6 items from first item 4 with 4 rows loads rows 0 and 1.
		/// </summary>
		public void SynchronizeCells() {
			if(_columns.Count == 0) {
				return;
			}
			if(_dataConnection == null) {
				return;
			}
			if(_dataConnection.CurrencyManager == null) {
				return;
			}
			int visibleRows = VisibleRows;
			int itemIndex = _firstItemIndex;
			for(int count = _dataConnection.CurrencyManager.Count, i = 0; i < visibleRows && itemIndex < count; i++, itemIndex++) {
				SynchronizeRow(i);
			}
			// Pushed state is applied again after the values are rewritten; MultiChecked also
			// needs the current row pushed, since its selector pushes show only the checks.
			PushSelectedItems(_selectedItems);
			if(SelectionMode == SelectionType.MultiChecked) {
				PushCurrentItem(GetCurrentItem());
			}
			UpdateVerticalScrollBarAvailability();
		}

		/// <summary>
		/// The binding event runs before the value is set, so the value is applied against the list
		/// the handler supplied.
		/// </summary>
		private void SynchronizeComboBoxCell(BigDataGridComboBoxCell comboBoxCell) {
			OnCellBindingComboBox(comboBoxCell);
			SynchronizeCellCore(comboBoxCell);
		}

		private void SynchronizeComboBoxCells(List<BigDataGridComboBoxCell> comboBoxCells) {
			foreach(BigDataGridComboBoxCell cell in comboBoxCells) {
				SynchronizeComboBoxCell(cell);
			}
		}

		/// <summary>
		/// Throws when the column belongs to another grid or is not in the column list.
		/// </summary>
		public void SynchronizeColumn(BigDataGridColumn column) {
			if(column == null) {
				throw new ArgumentNullException("column");
			}
			if(!ReferenceEquals(column.DataGrid, this)) {
				throw new ArgumentException("La colonne n'appartient pas à la grille de données.");
			}
			int columnIndex = _columns.IndexOf(column);
			if(columnIndex == -1) {
				throw new ArgumentException(String.Format("La colonne {0} est introuvable.", column.MemberName), "column");
			}
			SynchronizeColumn(columnIndex);
		}

		/// <summary>
		/// Unlike SynchronizeRow, combo box cells without a column data source are bound and loaded
		/// one at a time as they are reached.
		/// </summary>
		public void SynchronizeColumn(int columnIndex) {
			if(columnIndex < 0 || columnIndex >= _columns.Count) {
				throw new ArgumentOutOfRangeException("columnIndex");
			}
			int visibleRows = VisibleRows;
			int itemIndex = _firstItemIndex;
			for(int count = _dataConnection.CurrencyManager.Count, i = 0; i < visibleRows && itemIndex < count; i++, itemIndex++) {
				BigDataGridCell cell = _cells[i, columnIndex];
				if(cell != null) {
					BigDataGridComboBoxColumn comboBoxColumn = cell.Column as BigDataGridComboBoxColumn;
					if(comboBoxColumn != null && comboBoxColumn.DataSource == null) {
						SynchronizeComboBoxCell((BigDataGridComboBoxCell)cell);
					} else {
						SynchronizeCellCore(cell);
					}
				}
			}
		}

		/// <summary>
		/// Each shown row with an item is loaded for the named members; an unknown name throws from
		/// SynchronizeRow on the first row.
		/// </summary>
		public void SynchronizeColumns(params string[] memberNames) {
			if(memberNames == null) {
				throw new ArgumentNullException("memberNames");
			}
			int visibleRows = VisibleRows;
			int itemIndex = _firstItemIndex;
			for(int count = _dataConnection.CurrencyManager.Count, i = 0; i < visibleRows && itemIndex < count; i++, itemIndex++) {
				SynchronizeRow(i, memberNames);
			}
		}

		/// <summary>
		/// Columns left of _firstColumnIndex are skipped. Combo box cells whose column has no data
		/// source are collected and loaded after the row's other cells.
		/// </summary>
		public void SynchronizeRow(int rowIndex) {
			if(rowIndex < 0 || rowIndex >= VisibleRows) {
				throw new ArgumentOutOfRangeException("rowIndex");
			}
			// Synchronisation
			List<BigDataGridComboBoxCell> comboBoxCells = new List<BigDataGridComboBoxCell>();
			for(int j = _firstColumnIndex; j < _columns.Count; j++) {
				BigDataGridCell cell = _cells[rowIndex, j];
				if(cell != null) {
					SynchronizeSimpleCell(cell, comboBoxCells);
				}
			}
			// Exécution synchrone des combo box (incompatibles avec l'asynchronisme)
			SynchronizeComboBoxCells(comboBoxCells);
		}

		/// <summary>
		/// Named columns are used even if they are scrolled off to the left. An unknown name throws
		/// after the simple cells of earlier names are loaded but before any collected combo box
		/// cell is.
		/// </summary>
		public void SynchronizeRow(int rowIndex, params string[] memberNames) {
			if(rowIndex < 0 || rowIndex >= VisibleRows) {
				throw new ArgumentOutOfRangeException("rowIndex");
			}
			if(memberNames == null) {
				throw new ArgumentNullException("memberNames");
			}
			// Synchronisation
			List<BigDataGridComboBoxCell> comboBoxCells = new List<BigDataGridComboBoxCell>();
			foreach(string memberName in memberNames) {
				BigDataGridColumn column = GetColumn(memberName);
				if(column == null) {
					throw new ArgumentException(String.Format("La colonne {0} est introuvable.", memberName), "memberName");
				}
				int columnIndex = _columns.IndexOf(column);
				BigDataGridCell cell = _cells[rowIndex, columnIndex];
				if(cell != null) {
					SynchronizeSimpleCell(cell, comboBoxCells);
				}
			}
			// Exécution synchrone des combo box (incompatibles avec l'asynchronisme)
			SynchronizeComboBoxCells(comboBoxCells);
		}

		/// <summary>
		/// A combo box column without its own data source needs per-cell binding through
		/// CellBindingComboBox, so its cell is queued; every other cell is loaded at once.
		/// </summary>
		private void SynchronizeSimpleCell(BigDataGridCell cell, List<BigDataGridComboBoxCell> comboBoxCells) {
			BigDataGridComboBoxColumn comboBoxColumn = cell.Column as BigDataGridComboBoxColumn;
			if(comboBoxColumn != null && comboBoxColumn.DataSource == null) {
				comboBoxCells.Add((BigDataGridComboBoxCell)cell);
			} else {
				SynchronizeCellCore(cell);
			}
		}

		// Propriétés
		public Color BackgroungColor {
			// Returns the label colour, which matches the input colour only after the setter has
			// run.
			get {
				return _labelBackColor;
			}
			set {
				SetBackgroundColor(value);
			}
		}

		/// <summary>
		/// Negative values become 0. Sizes are recomputed whenever the value differs from the
		/// stored width, and curves only when the base width really changed after construction.
		/// </summary>
		public override int BorderWidth {
			get {
				return base.BorderWidth;
			}
			set {
				int newBorderWidth = Math.Max(0, value);
				if(newBorderWidth != _borderWidth) {
					int oldBorderWidth = BorderWidth;
					base.BorderWidth = newBorderWidth;
					bool borderWidthChanged = oldBorderWidth != BorderWidth;
					ComputeSizes();
					if(_initialized) {
						if(borderWidthChanged) {
							CurveDataGrid();
							CurveCells();
						}
					}
				}
			}
		}

		/// <summary>
		/// Always stores false whatever value is given.
		/// </summary>
		public override bool BottomLeftCornerIsCurved {
			get {
				return base.BottomLeftCornerIsCurved;
			}
			set {
				// Sans objet dans une grille de données
				base.BottomLeftCornerIsCurved = false;
			}
		}

		/// <summary>
		/// Always stores false whatever value is given.
		/// </summary>
		public override bool BottomRightCornerIsCurved {
			get {
				return base.BottomRightCornerIsCurved;
			}
			set {
				// Sans objet dans une grille de données
				base.BottomRightCornerIsCurved = false;
			}
		}

		/// <summary>
		/// Negative values become 0; only ComputeSizes runs, so positions are recomputed by the
		/// next layout pass such as Redraw.
		/// </summary>
		public int CellsHorizontalSpacing {
			get {
				return _cellsHorizontalSpacing;
			}
			set {
				value = Math.Max(0, value);
				if(value != _cellsHorizontalSpacing) {
					_cellsHorizontalSpacing = value;
					ComputeSizes();
				}
			}
		}

		public int CellsVerticalSpacing {
			get {
				return _cellsVerticalSpacing;
			}
			set {
				value = Math.Max(0, value);
				if(value != _cellsVerticalSpacing) {
					_cellsVerticalSpacing = value;
					ComputeSizes();
				}
			}
		}

		/// <summary>
		/// Curves are recomputed only after construction and only when the stored style changed.
		/// </summary>
		public override CurveStyleEnum CurveStyle {
			get {
				return base.CurveStyle;
			}
			set {
				CurveStyleEnum oldCurveStyle = CurveStyle;
				base.CurveStyle = value;
				bool curveStyleChanged = oldCurveStyle != CurveStyle;
				if(_initialized) {
					if(curveStyleChanged) {
						CurveDataGrid();
						CurveCells();
					}
				}
			}
		}

		public override int CurveWidth {
			get {
				return base.CurveWidth;
			}
			set {
				int oldCurveWidth = CurveWidth;
				base.CurveWidth = value;
				bool curveWidthChanged = oldCurveWidth != CurveWidth;
				if(_initialized) {
					if(curveWidthChanged) {
						CurveDataGrid();
						CurveCells();
					}
				}
			}
		}

		/// <summary>
		/// Creates the connection on first use, rebinds with the current data source, then returns
		/// to the top and resynchronizes.
		/// </summary>
		public string DataMember {
			get {
				if(_dataConnection != null) {
					return _dataConnection.DataMember;
				}
				return String.Empty;
			}
			set {
				if(DataMember != value) {
					if(_dataConnection == null) {
						_dataConnection = new BigDataGridConnection(this);
					}
					_dataConnection.SetDataConnection(DataSource, value);
					OnDataMemberChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Changes are detected by reference. Setting null drops the connection, so the item count
		/// becomes 0 and GetItem and GetCurrentItem return null.
		/// </summary>
		public Object DataSource {
			get {
				if(_dataConnection != null) {
					return _dataConnection.DataSource;
				}
				return null;
			}
			set {
				if(DataSource != value) {
					if(_dataConnection == null) {
						_dataConnection = new BigDataGridConnection(this);
						_dataConnection.SetDataConnection(value, DataMember);
					} else {
						if(_dataConnection.ShouldChangeDataMember(value)) {
							// Going through the DataMember property runs its own rebind and
							// resynchronization before the new source is bound.
							DataMember = String.Empty;
						}
						_dataConnection.SetDataConnection(value, DataMember);
						if(value == null) {
							_dataConnection = null;
						}
					}
					OnDataSourceChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Adds or removes the bar before resizing so the outer width includes or drops it.
		/// </summary>
		public Visibility HaveVerticalScrollBar {
			get {
				return _haveVerticalScrollBar;
			}
			set {
				if(value != _haveVerticalScrollBar) {
					_haveVerticalScrollBar = value;
					RefreshVerticalScrollBar();
					ComputeSizes();
				}
			}
		}

		/// <summary>
		/// 0 hides headers; any other value is raised to at least 50, so 30 becomes 50, and the
		/// grid is redrawn.
		/// </summary>
		public int HeaderHeight {
			get {
				return _headerHeight;
			}
			set {
				if(value != 0) {
					value = Math.Max(50, value);
				}
				if(value != _headerHeight) {
					_headerHeight = value;
					Redraw();
				}
			}
		}

		/// <summary>
		/// At least 1; applied at once to the existing simple headers.
		/// </summary>
		public int HeaderMaxLines {
			get {
				return _headerMaxLines;
			}
			set {
				value = Math.Max(1, value);
				if(value != _headerMaxLines) {
					_headerMaxLines = value;
					foreach(BigDataGridSimpleHeader header in _headers.OfType<BigDataGridSimpleHeader>()) {
						if(header != null) {
							header.MaxLines = _headerMaxLines;
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes the absolute value, so -4 becomes 4.
		/// </summary>
		public int InputControlBorderWidth {
			get {
				return _dataGridBorderWidth;
			}
			set {
				int newInputControlBorderWidth = Math.Abs(value);
				if(newInputControlBorderWidth != _dataGridBorderWidth) {
					_dataGridBorderWidth = newInputControlBorderWidth;
					ComputeSizes();
				}
			}
		}

		public bool IsOnBanner {
			get {
				return _isOnBanner;
			}
		}

		/// <summary>
		/// True before construction ends and while row 0 shows the first item.
		/// </summary>
		public bool IsOnFirstPage {
			get {
				return !_initialized || _firstItemIndex == 0;
			}
		}

		/// <summary>
		/// True before construction ends and when the shown rows reach the last item.
		/// </summary>
		public bool IsOnLastPage {
			get {
				if(!_initialized) {
					return true;
				}
				return _firstItemIndex + VisibleRows >= GetItemCount();
			}
		}

		/// <summary>
		/// Every cell editor is reinitialized on each set, even when the manager is the same.
		/// </summary>
		public BigLargeKeyboardManager KeyboardManager {
			get {
				return _largeKbdManager;
			}
			set {
				_largeKbdManager = value;
				UpdateCellsEditor();
			}
		}

		/// <summary>
		/// At least 1; the redraw may reallocate cells when more rows are needed.
		/// </summary>
		public int MaxVisibleRows {
			get {
				return _maxVisibleRows;
			}
			set {
				value = Math.Max(1, value);
				if(value != _maxVisibleRows) {
					_maxVisibleRows = value;
					Redraw();
				}
			}
		}

		public int PartsSpacing {
			get {
				return _partsSpacing;
			}
			set {
				int newPartsSpacing = Math.Max(0, value);
				if(newPartsSpacing != _partsSpacing) {
					_partsSpacing = newPartsSpacing;
					ComputeSizes();
				}
			}
		}

		/// <summary>
		/// Raised to at least 50, then the grid is redrawn.
		/// </summary>
		public int RowHeight {
			get {
				return _rowHeight;
			}
			set {
				value = Math.Max(50, value);
				if(value != _rowHeight) {
					_rowHeight = value;
					Redraw();
				}
			}
		}

		/// <summary>
		/// Switching to OneRow reapplies the current position, which collapses the selection to
		/// that one item; other changes keep _selectedItems and do not push again.
		/// </summary>
		public SelectionType SelectionMode {
			get {
				return _selectionType;
			}
			set {
				if(value != _selectionType) {
					_selectionType = value;
					if(_selectionType == SelectionType.OneRow) {
						SetCurrentItemIndex(GetCurrentItemIndex());
					}
				}
			}
		}

		/// <summary>
		/// The redraw recomputes VisibleRows, so turning this off can shrink the grid to the item
		/// count.
		/// </summary>
		public bool ShowEmptyRows {
			get {
				return _showEmptyRows;
			}
			set {
				if(value != _showEmptyRows) {
					_showEmptyRows = value;
					Redraw();
				}
			}
		}

		/// <summary>
		/// CellSpacing gives the larger of the two spacings, so 3 and 5 give 5; the curve-based
		/// choices give 0 unless CurveStyle is Standard.
		/// </summary>
		public int SpaceAround {
			get {
				switch(_spaceAroundType) {
					case SpaceAroundType.CellSpacing:
						return Math.Max(_cellsHorizontalSpacing, _cellsVerticalSpacing);
					case SpaceAroundType.CurveWidthIn:
						if(CurveStyle == CurveStyleEnum.Standard) {
							return _dataGridPanel.CurveWidthIn;
						}
						break;
					case SpaceAroundType.BorderWidthIn:
						if(CurveStyle == CurveStyleEnum.Standard) {
							return _dataGridPanel.BorderWidthIn;
						}
						break;
				}
				return 0;
			}
		}

		/// <summary>
		/// Curves are recomputed only after construction and only when the stored flag changed.
		/// </summary>
		public override bool TopLeftCornerIsCurved {
			get {
				return base.TopLeftCornerIsCurved;
			}
			set {
				bool oldTopLeftCornerIsCurved = TopLeftCornerIsCurved;
				base.TopLeftCornerIsCurved = value;
				bool topLeftCornerIsCurvedChanged = (oldTopLeftCornerIsCurved != TopLeftCornerIsCurved);
				if(_initialized) {
					if(topLeftCornerIsCurvedChanged) {
						CurveDataGrid();
						CurveCells();
					}
				}
			}
		}

		/// <summary>
		/// Same rule as the top-left corner.
		/// </summary>
		public override bool TopRightCornerIsCurved {
			get {
				return base.TopRightCornerIsCurved;
			}
			set {
				bool oldTopRightCornerIsCurved = base.TopRightCornerIsCurved;
				base.TopRightCornerIsCurved = value;
				bool topRightCornerIsCurvedChanged = oldTopRightCornerIsCurved != TopRightCornerIsCurved;
				if(_initialized) {
					if(topRightCornerIsCurvedChanged) {
						CurveDataGrid();
						CurveCells();
					}
				}
			}
		}

		public BigListControlScrollBarBase VerticalScrollBar {
			get {
				return _verticalScrollBar;
			}
		}

		/// <summary>
		/// None throws; an existing bar shows or hides its buttons at once, otherwise the flags
		/// apply when the bar is created.
		/// </summary>
		public ScrollBarButtons VerticalScrollBarButtons {
			get {
				return _verticalScrollBarButtons;
			}
			set {
				if(value == ScrollBarButtons.None) {
					throw new ArgumentOutOfRangeException("value", "La valeur doit être différente de None.");
				}
				if(value != _verticalScrollBarButtons) {
					_verticalScrollBarButtons = value;
					if(_verticalScrollBar != null) {
						_verticalScrollBar.ShowFirstLastRecord = (value & ScrollBarButtons.FirstLastRecord) != 0;
						_verticalScrollBar.ShowNextPreviousPage = (value & ScrollBarButtons.NextPreviousPage) != 0;
						_verticalScrollBar.ShowNextPreviousRecord = (value & ScrollBarButtons.NextPreviousRecord) != 0;
					}
				}
			}
		}

		/// <summary>
		/// Never below 1: with empty rows hidden, 4 rows, 10 items and first item 8 give min(4, 2)
		/// = 2, and an empty list gives 1.
		/// </summary>
		public int VisibleRows {
			get {
				if(_showEmptyRows) {
					return _maxVisibleRows;
				}
				return Math.Max(1, Math.Min(_maxVisibleRows, GetItemCount() - _firstItemIndex));
			}
		}

		// Classes enfant
		public class BindingEventArgs : EventArgs {
			/// <summary>
			/// A handler of CellBindingComboBox sets DataSource; it stays null if none does.
			/// </summary>
			public BindingEventArgs() {
				DataSource = null;
			}

			public Object DataSource {
				get;
				set;
			}
		}

		/// <summary>
		/// Carries the member value read before the write and the cell's new value.
		/// </summary>
		public class CellChangedEventArgs : EventArgs {
			public CellChangedEventArgs(Object oldValue, Object newValue) {
				OldValue = oldValue;
				NewValue = newValue;
			}

			public Object OldValue {
				get;
				private set;
			}

			public Object NewValue {
				get;
				private set;
			}
		}

		/// <summary>
		/// ItemIndex is -1 when the selection changed as a whole rather than by one item.
		/// </summary>
		public class SelectionChangedEventArgs : EventArgs {
			public SelectionChangedEventArgs(int itemIndex) {
				ItemIndex = itemIndex;
			}

			public int ItemIndex {
				get;
				private set;
			}
		}

		/// <summary>
		/// GettingComputedValue handlers set Value; it starts null.
		/// </summary>
		public class ValueEventArgs : EventArgs {
			public ValueEventArgs()
				: this(null){}
			public ValueEventArgs(Object value) {
				Value = value;
			}

			public Object Value {
				get;
				set;
			}
		}
	}
}
