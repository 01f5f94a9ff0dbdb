// Stand-in for the maker's touch framework (Dravator.Framework.Windows.Forms): touch lists and
// their scroll bars of big buttons, on Windows Forms as Mono runs it.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Dravator.Framework.Windows.Forms
{
    /// <summary>
    /// A column of big arrow buttons (first, previous page, previous record, next record, next
    /// page, last) that raises Command when one is pressed.
    /// </summary>
    public class BigListControlScrollBarBase : StateCurvedPanel
    {
        public enum BigListControlScrollBarCommand
        {
            OnFirstItem,
            OnPreviousPage,
            PageUp = OnPreviousPage,
            OnPreviousRecord,
            RecordUp = OnPreviousRecord,
            OnNextRecord,
            RecordDown = OnNextRecord,
            OnNextPage,
            PageDown = OnNextPage,
            OnLastItem,
        }

        public delegate void CommandEventHandler(object sender, BigListControlScrollBarCommand command);

        private readonly ArrowButton[] _buttons = new ArrowButton[6];
        private bool _showFirstLastRecord;
        private bool _showNextPreviousPage = true;
        private bool _showNextPreviousRecord = true;
        private int _buttonsSpace = 3;

        public BigListControlScrollBarBase()
        {
            HaveState = false;
            BorderWidth = 0;
            for (int i = 0; i < _buttons.Length; i++)
            {
                var command = (BigListControlScrollBarCommand)i;
                _buttons[i] = new ArrowButton(command);
                _buttons[i].Click += (s, e) => { if (Command != null) Command(this, command); };
                Controls.Add(_buttons[i]);
            }
            Width = 60;
            LayoutButtons();
        }

        public event CommandEventHandler Command;

        public bool ShowFirstLastRecord
        {
            get { return _showFirstLastRecord; }
            set { _showFirstLastRecord = value; LayoutButtons(); }
        }

        public bool ShowNextPreviousPage
        {
            get { return _showNextPreviousPage; }
            set { _showNextPreviousPage = value; LayoutButtons(); }
        }

        public bool ShowNextPreviousRecord
        {
            get { return _showNextPreviousRecord; }
            set { _showNextPreviousRecord = value; LayoutButtons(); }
        }

        public int ButtonsSpace
        {
            get { return _buttonsSpace; }
            set { _buttonsSpace = value; LayoutButtons(); }
        }

        public void SetButtonEnabled(BigListControlScrollBarCommand button, bool enabled)
        {
            _buttons[(int)button].Enabled = enabled;
        }

        private bool IsShown(int index)
        {
            var command = (BigListControlScrollBarCommand)index;
            switch (command)
            {
                case BigListControlScrollBarCommand.OnFirstItem:
                case BigListControlScrollBarCommand.OnLastItem:
                    return _showFirstLastRecord;
                case BigListControlScrollBarCommand.OnPreviousPage:
                case BigListControlScrollBarCommand.OnNextPage:
                    return _showNextPreviousPage;
                default:
                    return _showNextPreviousRecord;
            }
        }

        private void LayoutButtons()
        {
            int shown = 0;
            for (int i = 0; i < _buttons.Length; i++) if (IsShown(i)) shown++;
            int height = shown == 0 ? 0 : (Height - (shown - 1) * _buttonsSpace) / shown;
            int y = 0;
            for (int i = 0; i < _buttons.Length; i++)
            {
                _buttons[i].Visible = IsShown(i);
                if (!_buttons[i].Visible) continue;
                _buttons[i].Bounds = new Rectangle(0, y, Width, Math.Max(0, height));
                y += height + _buttonsSpace;
            }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            LayoutButtons();
        }

        /// <summary>A big button painted with the arrows of its command.</summary>
        private class ArrowButton : Button
        {
            private readonly BigListControlScrollBarCommand _command;

            public ArrowButton(BigListControlScrollBarCommand command)
            {
                _command = command;
                FlatStyle = FlatStyle.Flat;
                BackColor = Color.FromArgb(235, 235, 235);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                bool up = _command <= BigListControlScrollBarCommand.OnPreviousRecord;
                int count = (_command == BigListControlScrollBarCommand.OnPreviousPage || _command == BigListControlScrollBarCommand.OnNextPage) ? 2 : 1;
                bool bar = _command == BigListControlScrollBarCommand.OnFirstItem || _command == BigListControlScrollBarCommand.OnLastItem;
                int side = Math.Max(4, Math.Min(Width, Height) / 4);
                int total = count * side + (bar ? 3 : 0);
                int y = (Height - total) / 2;
                int cx = Width / 2;
                using (var brush = new SolidBrush(Enabled ? Color.Black : Color.Gray))
                {
                    if (bar && up) { e.Graphics.FillRectangle(brush, cx - side, y, 2 * side, 2); y += 3; }
                    for (int i = 0; i < count; i++, y += side)
                    {
                        Point[] arrow = up
                            ? new[] { new Point(cx, y), new Point(cx - side, y + side), new Point(cx + side, y + side) }
                            : new[] { new Point(cx - side, y), new Point(cx + side, y), new Point(cx, y + side) };
                        e.Graphics.FillPolygon(brush, arrow);
                    }
                    if (bar && !up) e.Graphics.FillRectangle(brush, cx - side, y + 1, 2 * side, 2);
                }
            }
        }
    }

    public class BigListScrollBar : BigListControlScrollBarBase
    {
        public BigListScrollBar(int borderWidth, int curveWidth, int innerBorderWidth, int innerCurveWidth, int buttonsSpace)
        {
            BorderWidth = borderWidth;
            CurveWidth = curveWidth;
            ButtonsSpace = buttonsSpace;
        }
    }

    /// <summary>A list of big rows over a list control, with its scroll bar.</summary>
    public class BigListControlBase : StateCurvedPanel
    {
        public enum SelectedInViewTypeEnum
        {
            None,
            InView,
        }

        protected SelectedInViewTypeEnum _selectedInViewType;
        protected readonly Control _listControl;
        private readonly BigListScrollBar _scrollBar;
        private int _nbRows = 5;
        private bool _haveScrollBar = true;
        private Size _sizeOfElements = new Size(200, 40);

        protected BigListControlBase(Control listControl, Control parentToAttach)
        {
            _listControl = listControl ?? new ListBox();
            HaveState = false;
            _scrollBar = new BigListScrollBar(0, 0, 0, 0, 3);
            _scrollBar.Command += ScrollBar_Command;
            Controls.Add(_listControl);
            Controls.Add(_scrollBar);
            var listBox = _listControl as ListBox;
            if (listBox != null)
            {
                listBox.DrawMode = DrawMode.OwnerDrawFixed;
                listBox.DrawItem += ListBox_DrawItem;
            }
            if (parentToAttach != null) parentToAttach.Controls.Add(this);
            ReSynchronizeControls();
        }

        public int NbRows
        {
            get { return _nbRows; }
            set { _nbRows = Math.Max(0, value); ReSynchronizeControls(); }
        }

        public bool HaveScrollBar
        {
            get { return _haveScrollBar; }
            set { _haveScrollBar = value; ReSynchronizeControls(); }
        }

        public int MaxLinesInCaption { get; set; }

        public BigListControlScrollBarBase ScrollBar
        {
            get { return _scrollBar; }
        }

        public Size SizeOfElements
        {
            get { return _sizeOfElements; }
            set { _sizeOfElements = value; ReSynchronizeControls(); }
        }

        /// <summary>Sizes the list to NbRows rows of SizeOfElements, with the scroll bar on its right.</summary>
        public void ReSynchronizeControls()
        {
            int border = BorderWidth;
            int rowHeight = Math.Max(16, _sizeOfElements.Height);
            int barWidth = _haveScrollBar ? Math.Max(40, rowHeight) : 0;
            int listWidth = Math.Max(_sizeOfElements.Width, 20);
            var listBox = _listControl as ListBox;
            if (listBox != null) listBox.ItemHeight = Math.Min(255, rowHeight);
            Size = new Size(listWidth + barWidth + 2 * border, Math.Max(1, _nbRows) * rowHeight + 2 * border);
            _listControl.Bounds = new Rectangle(border, border, listWidth, Height - 2 * border);
            _scrollBar.Visible = _haveScrollBar;
            _scrollBar.Bounds = new Rectangle(border + listWidth, border, barWidth, Height - 2 * border);
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            int border = BorderWidth;
            int barWidth = _haveScrollBar ? _scrollBar.Width : 0;
            _listControl.Bounds = new Rectangle(border, border, Math.Max(0, Width - barWidth - 2 * border), Math.Max(0, Height - 2 * border));
            _scrollBar.Bounds = new Rectangle(Width - border - barWidth, border, barWidth, Math.Max(0, Height - 2 * border));
        }

        private void ScrollBar_Command(object sender, BigListControlScrollBarBase.BigListControlScrollBarCommand command)
        {
            int count, top;
            var listBox = _listControl as ListBox;
            var listView = _listControl as ListView;
            if (listBox != null) { count = listBox.Items.Count; top = listBox.TopIndex; }
            else if (listView != null) { count = listView.Items.Count; top = listView.TopItem != null ? listView.TopItem.Index : 0; }
            else return;
            int page = Math.Max(1, _nbRows);
            switch (command)
            {
                case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnFirstItem: top = 0; break;
                case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnPreviousPage: top -= page; break;
                case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnPreviousRecord: top -= 1; break;
                case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnNextRecord: top += 1; break;
                case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnNextPage: top += page; break;
                case BigListControlScrollBarBase.BigListControlScrollBarCommand.OnLastItem: top = count - page; break;
            }
            top = Math.Max(0, Math.Min(top, count - page));
            if (count == 0) return;
            if (listBox != null) listBox.TopIndex = top;
            else if (listView != null) listView.TopItem = listView.Items[top];
        }

        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            var listBox = (ListBox)sender;
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < listBox.Items.Count)
            {
                var format = new StringFormat { LineAlignment = StringAlignment.Center };
                using (var brush = new SolidBrush(e.ForeColor))
                {
                    e.Graphics.DrawString(listBox.GetItemText(listBox.Items[e.Index]), e.Font, brush, e.Bounds, format);
                }
            }
            e.DrawFocusRectangle();
        }
    }

    public class BigListBox : BigListControlBase
    {
        public BigListBox(Control initialListControl, Control parentToAttach)
            : this(initialListControl, parentToAttach, false)
        {
        }

        public BigListBox(Control initialListControl, Control parentToAttach, bool isOnBanner)
            : base(initialListControl, parentToAttach)
        {
        }
    }

    /// <summary>A list of items with check boxes; a touch on a row ticks or unticks it.</summary>
    public class ListViewForBigListBox : ListView
    {
        public ListViewForBigListBox()
        {
            View = View.Details;
            CheckBoxes = true;
            FullRowSelect = true;
            HeaderStyle = ColumnHeaderStyle.None;
            MultiSelect = false;
        }

        public void AddItem(object item)
        {
            // Clear() removes the column too.
            if (Columns.Count == 0) Columns.Add("", Math.Max(20, ClientSize.Width - 4));
            Items.Add(new ListViewItem(item == null ? "" : item.ToString()) { Tag = item });
        }

        public void CheckItem(int index, bool check)
        {
            Items[index].Checked = check;
        }

        /// <summary>The objects of the ticked rows, in list order.</summary>
        public IList GetCheckedItems()
        {
            var items = new ArrayList();
            foreach (ListViewItem item in Items)
            {
                if (item.Checked) items.Add(item.Tag);
            }
            return items;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ListViewHitTestInfo hit = HitTest(e.Location);
            if (hit.Item != null && hit.Location != ListViewHitTestLocations.StateImage)
            {
                hit.Item.Checked = !hit.Item.Checked;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (Columns.Count > 0) Columns[0].Width = Math.Max(20, ClientSize.Width - 4);
        }
    }
}
