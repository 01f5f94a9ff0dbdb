/*
 * Wraps a BindingList so bound views can sort it by one or several properties. Sort requests
 * arrive as a single property, as a description collection, or as a text such as "Name, Price
 * DESC". All three paths end in ApplySort(ListSortDescriptionCollection), which sorts the wrapped
 * List in place and keeps the descriptions in _sortDescriptions. The IsSorted, SortDirection and
 * SortProperty overrides answer from that field. Filtering is not supported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
namespace Mivimex.ComponentModel
{
    public class BindingListView<TItem> : BindingList<TItem>, IBindingListView
    {
        /// <summary>
        /// Null or empty means unsorted; otherwise it holds the descriptions last applied, in
        /// priority order.
        /// </summary>
        private ListSortDescriptionCollection _sortDescriptions;
        public BindingListView()
            : base()
        {
        }
        public BindingListView(IList<TItem> list)
            : base(list)
        {
        }
        #region IBindingList
        /// <summary>
        /// Re-applies the stored descriptions, for example after items were added; does nothing
        /// when no sort is active.
        /// </summary>
        public void ApplySort()
        {
            if (_sortDescriptions != null)
            {
                ApplySort(_sortDescriptions);
            }
        }
        public void ApplySort(string sortString)
        {
            // Parses the sort string to obtain
            // the sort descriptions in that sort string.
            ApplySort(ParseSortString(sortString));
        }
        /// <summary>
        /// A null property removes the sort. Otherwise the pair is wrapped in a one-element
        /// collection so that single- and multi-column sorts share one code path.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            if (property == null)
            {
                RemoveSortCore();
                return;
            }
            // Creates a new ListSortDescription.
            var sortDescription = new ListSortDescription(property, direction);
            // Creates a new ListSortDescriptionsCollection.
            var sortDescriptions = new ListSortDescriptionCollection(new ListSortDescription[] { sortDescription });
            ApplySort(sortDescriptions);
        }
        /// <summary>
        /// Only forgets the descriptions; items keep their current order and no ListChanged event
        /// is raised.
        /// </summary>
        protected override void RemoveSortCore()
        {
            _sortDescriptions = null;
        }
        protected override bool IsSortedCore
        {
            get
            {
                return (_sortDescriptions != null) && (_sortDescriptions.Count != 0);
            }
        }
        /// <summary>
        /// A multi-column sort has no single direction, so Ascending is reported unless exactly one
        /// description is stored.
        /// </summary>
        protected override ListSortDirection SortDirectionCore
        {
            get
            {
                if ((_sortDescriptions != null) && _sortDescriptions.Count == 1)
                {
                    return _sortDescriptions[0].SortDirection;
                }
                return ListSortDirection.Ascending;
            }
        }
        protected override PropertyDescriptor SortPropertyCore
        {
            get
            {
                if ((_sortDescriptions != null) && _sortDescriptions.Count == 1)
                {
                    return _sortDescriptions[0].PropertyDescriptor;
                }
                return null;
            }
        }
        /// <summary>
        /// Sorting needs List&lt;TItem&gt;.Sort, so it is only offered when the wrapped list is a
        /// List&lt;TItem&gt;.
        /// </summary>
        protected override bool SupportsSortingCore
        {
            get
            {
                return (base.Items as List<TItem>) != null;
            }
        }
        /// <summary>
        /// Splits on commas, strips a trailing case-insensitive " ASC" or " DESC", then removes
        /// optional square brackets. For example, "[Unit Price] DESC" has length 17; the last 5
        /// characters match " DESC", which gives "[Unit Price]" and then "Unit Price", Descending.
        /// </summary>
        private ListSortDescriptionCollection ParseSortString(string sortString)
        {
            // An empty collection makes ApplySort remove the sort.
            if (string.IsNullOrEmpty(sortString))
            {
                return new ListSortDescriptionCollection();
            }
            var sorts = new List<ListSortDescription>();
            var properties = TypeDescriptor.GetProperties(typeof(TItem));
            var strSorts = sortString.Split(',');
            for (int i = 0; i < strSorts.Length; i++)
            {
                var direction = ListSortDirection.Ascending;
                string title = strSorts[i].Trim();
                int pos = title.Length;
                // The required minimum lengths guarantee at least one character before the suffix,
                // so "x ASC" (5) qualifies but a bare "ASC" stays a property name.
                if ((pos >= 5) && (string.Compare(title, pos - 4, " ASC", 0, 4, true, CultureInfo.InvariantCulture) == 0))
                {
                    title = title.Substring(0, pos - 4).Trim();
                }
                else if ((pos >= 6) && (string.Compare(title, pos - 5, " DESC", 0, 5, true, CultureInfo.InvariantCulture) == 0))
                {
                    direction = ListSortDirection.Descending;
                    title = title.Substring(0, pos - 5).Trim();
                }
                if (title.StartsWith("["))
                {
                    if (!title.EndsWith("]"))
                    {
                        throw new ArgumentException("Expression de tri invalide.", sortString);
                    }
                    title = title.Substring(1, title.Length - 2);
                }
                // The second argument makes the lookup ignore case. An unknown name throws, and
                // the whole sort string is passed as the parameter name.
                var descriptor = properties.Find(title, true);
                if (descriptor == null)
                {
                    throw new ArgumentException("L'expression de tri utilise une propriété introuvable.", sortString);
                }
                sorts.Add(new ListSortDescription(descriptor, direction));
            }
            return new ListSortDescriptionCollection(sorts.ToArray());
        }
        #endregion
        #region IBindingListView
        /// <summary>
        /// If the list is not a List&lt;TItem&gt;, the call silently does nothing. List.Sort is not
        /// stable, so items that compare equal on every description may swap places.
        /// </summary>
        public void ApplySort(ListSortDescriptionCollection descriptions)
        {
            var list = (base.Items as List<TItem>);
            if (list == null)
            {
                return;
            }
            else if ((descriptions == null) || (descriptions.Count == 0))
            {
                RemoveSortCore();
                return;
            }
            list.Sort(new ItemComparer(descriptions));
            _sortDescriptions = descriptions;
            // A Reset with index -1 tells bound controls to reread the whole list.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
        public void RemoveFilter()
        {
            throw new NotSupportedException();
        }
        public string Filter
        {
            // No filter reads as null, and only clearing it (as Mono's BindingSource does when it
            // binds the list) is accepted.
            get
            {
                return null;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    throw new NotSupportedException();
            }
        }
        public ListSortDescriptionCollection SortDescriptions
        {
            get
            {
                return _sortDescriptions;
            }
        }
        public bool SupportsAdvancedSorting
        {
            get
            {
                return SupportsSortingCore;
            }
        }
        public bool SupportsFiltering
        {
            get
            {
                return false;
            }
        }
        #region Detalles
        /// <summary>
        /// Implementation of the IComparer interface for sorting
        /// using multiple properties or fields,
        /// with the option of changing the sort direction for each.
        /// </summary>
        private class ItemComparer : IComparer<TItem>
        {
            private ListSortDescriptionCollection _descriptions;
            public ItemComparer(ListSortDescriptionCollection descriptions)
            {
                if (descriptions == null)
                {
                    throw new ArgumentNullException("descriptions");
                }
                _descriptions = descriptions;
            }
            public int Compare(TItem item1, TItem item2)
            {
                int result = 0;
                // Descriptions are tried in order and the first non-zero result wins. For example,
                // with "Name, Price DESC", two items named "A" fall through to Price, and the
                // higher price comes first.
                foreach (ListSortDescription sortDescription in _descriptions)
                {
                    object value1 = sortDescription.PropertyDescriptor.GetValue(item1);
                    object value2 = sortDescription.PropertyDescriptor.GetValue(item2);
                    result = CompareValues(value1, value2, sortDescription.SortDirection);
                    if (result != 0)
                    {
                        break;
                    }
                }
                return result;
            }
            /// <summary>
            /// Ascending puts null before any value, and two nulls compare equal. Values that are
            /// not IComparable and are unequal are ordered by their ToString texts. Descending
            /// negates the whole result, so nulls then come last.
            /// </summary>
            private int CompareValues(object value1, object value2, ListSortDirection direction)
            {
                int result = 0;
                if (value1 != null)
                {
                    if (value2 == null)
                    {
                        result = 1; // item1 goes AFTER item2
                    }
                    else if (value1 is IComparable)
                    {
                        result = ((IComparable)value1).CompareTo(value2);
                    }
                    else if (!value1.Equals(value2))
                    {
                        result = value1.ToString().CompareTo(value2.ToString());
                    }
                }
                else if (value2 != null)
                {
                    if (value1 == null)
                    {
                        result = -1; // item1 goes BEFORE item2
                    }
                    else if (value2 is IComparable)
                    {
                        result = -((IComparable)value2).CompareTo(value1);
                    }
                    else if (!value2.Equals(value1))
                    {
                        result = -value2.ToString().CompareTo(value1.ToString());
                    }
                }
                if (direction == ListSortDirection.Descending)
                {
                    return -result;
                }
                else
                {
                    return result;
                }
            }
        }
        #endregion
        #endregion
    }
}
