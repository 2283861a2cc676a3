/*
 * A ListView that shows a tree by keeping two lists apart: each TreeListViewItemCollection holds
 * the logical items (the list's top level, or one item's children), while the base ListView's
 * Items, reached as Rows, hold only the rows now shown. Add places an item in its collection by
 * the list's Comparer and also inserts a row when the parent's rows are shown. Expand inserts an
 * item's children as rows right under it, and Clear removes rows along with items. The list raises
 * BeforeExpand, AfterExpand and its own BeforeLabelEdit around these steps, and with Recursive
 * check boxes it copies an item's checked state to its children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public enum CheckBoxesTypes
    {
        None,
        Simple,
        Recursive
    }

    public class TreeListViewEventArgs : EventArgs
    {
        public TreeListViewItem Item { get; private set; }
        public TreeListViewEventArgs(TreeListViewItem item) { Item = item; }
    }

    public class TreeListViewCancelEventArgs : CancelEventArgs
    {
        public TreeListViewItem Item { get; private set; }
        public TreeListViewCancelEventArgs(TreeListViewItem item) { Item = item; }
    }

    public class TreeListViewBeforeLabelEditEventArgs : CancelEventArgs
    {
        public TreeListViewItem Item { get; private set; }
        public int ColumnIndex { get; set; }
        public Control Editor { get; set; }
        public TreeListViewBeforeLabelEditEventArgs(TreeListViewItem item, int columnIndex) { Item = item; ColumnIndex = columnIndex; }
    }

    public delegate void TreeListViewEventHandler(object sender, TreeListViewEventArgs e);
    public delegate void TreeListViewCancelEventHandler(object sender, TreeListViewCancelEventArgs e);
    public delegate void TreeListViewBeforeLabelEditEventHandler(object sender, TreeListViewBeforeLabelEditEventArgs e);

    /// <summary>
    /// A list view whose items may hold child items. The rows are the top-level items, each
    /// followed by its children once it is expanded.
    /// </summary>
    public class TreeListView : ListView
    {
        /// <summary>
        /// The logical top-level items; the rows actually shown live in base.Items (Rows).
        /// </summary>
        private readonly TreeListViewItemCollection _items;
        private CheckBoxesTypes _checkBoxes = CheckBoxesTypes.None;

        public event TreeListViewCancelEventHandler BeforeExpand;
        public event TreeListViewCancelEventHandler BeforeCollapse;
        public event TreeListViewEventHandler AfterExpand;
        public new event TreeListViewBeforeLabelEditEventHandler BeforeLabelEdit;

        public TreeListView()
        {
            // The list's own collection has a list and no owner, while an item's collection has an
            // owner and no list.
            _items = new TreeListViewItemCollection(this, null);
            View = View.Details;
        }

        public new TreeListViewItemCollection Items { get { return _items; } }

        /// <summary>
        /// A new wrapper is built on every read.
        /// </summary>
        public new SelectedTreeListViewItemCollection SelectedItems { get { return new SelectedTreeListViewItemCollection(this); } }

        /// <summary>
        /// When Comparer is null, Add simply appends.
        /// </summary>
        public TreeListViewItemCollection.TreeListViewItemCollectionComparer Comparer { get; set; }

        public new CheckBoxesTypes CheckBoxes
        {
            get { return _checkBoxes; }
            // The base list shows plain check boxes for both Simple and Recursive; only the
            // Recursive value changes what OnItemChecked does.
            set { _checkBoxes = value; base.CheckBoxes = value != CheckBoxesTypes.None; }
        }

        /// <summary>
        /// The flat rows now on screen: the top-level items plus the children of each expanded
        /// item.
        /// </summary>
        internal ListViewItemCollection Rows { get { return base.Items; } }

        internal bool RaiseBeforeExpand(TreeListViewItem item)
        {
            TreeListViewCancelEventArgs e = new TreeListViewCancelEventArgs(item);
            if (BeforeExpand != null) BeforeExpand(this, e);
            // Gives false when a handler set Cancel, and Expand then stops without changing
            // anything.
            return !e.Cancel;
        }

        internal void RaiseAfterExpand(TreeListViewItem item)
        {
            if (AfterExpand != null) AfterExpand(this, new TreeListViewEventArgs(item));
        }

        protected override void OnBeforeLabelEdit(LabelEditEventArgs e)
        {
            base.OnBeforeLabelEdit(e);
            // e.Item is a row index, so it is looked up in Rows; a row that is a plain
            // ListViewItem gives null and raises no event.
            TreeListViewItem item = Rows[e.Item] as TreeListViewItem;
            if (BeforeLabelEdit == null || item == null) return;
            TreeListViewBeforeLabelEditEventArgs args = new TreeListViewBeforeLabelEditEventArgs(item, 0);
            BeforeLabelEdit(this, args);
            // A handler's Cancel is passed on to cancel the base edit.
            e.CancelEdit = args.Cancel;
        }

        /// <summary>
        /// With Recursive check boxes an item's children take its checked state.
        /// </summary>
        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            base.OnItemChecked(e);
            TreeListViewItem item = e.Item as TreeListViewItem;
            if (_checkBoxes != CheckBoxesTypes.Recursive || item == null) return;
            // This loop copies the state to the direct children only.
            for (int j = 0; j < item.Items.Count; j++)
                item.Items[j].Checked = item.Checked;
        }
    }

    public class TreeListViewItem : ListViewItem
    {
        private readonly TreeListViewItemCollection _items;

        public Color mColor = Color.White;

        public TreeListViewItem(string text) : base(text)
        {
            _items = new TreeListViewItemCollection(null, this);
        }

        public TreeListViewItemCollection Items { get { return _items; } }

        /// <summary>
        /// Null for top-level items; Add sets it to the owning item.
        /// </summary>
        public TreeListViewItem Parent { get; internal set; }

        internal bool IsExpanded { get; private set; }

        /// <summary>
        /// Null while the item is in no list or in a ListView that is not a TreeListView.
        /// </summary>
        internal TreeListView TreeList { get { return ListView as TreeListView; } }

        /// <summary>
        /// Shows the children in the rows right below this item. An item not yet in a list only
        /// remembers that it is expanded.
        /// </summary>
        public void Expand()
        {
            TreeListView list = TreeList;
            // Returns when the item is already expanded or a BeforeExpand handler cancels.
            if (IsExpanded || (list != null && !list.RaiseBeforeExpand(this))) return;
            IsExpanded = true;
            // Without a list the flag is set but no rows are made.
            if (list == null) return;
            for (int j = 0; j < _items.Count; j++)
                list.Rows.Insert(Index + 1 + j, _items[j]);
            list.RaiseAfterExpand(this);
        }
    }

    /// <summary>
    /// The top-level items of a TreeListView, or the children of one item.
    /// </summary>
    public class TreeListViewItemCollection
    {
        private readonly TreeListView _list;
        private readonly TreeListViewItem _owner;
        private readonly List<TreeListViewItem> _items = new List<TreeListViewItem>();

        internal TreeListViewItemCollection(TreeListView list, TreeListViewItem owner)
        {
            _list = list;
            _owner = owner;
        }

        public int Count { get { return _items.Count; } }

        public TreeListViewItem this[int index] { get { return _items[index]; } }

        /// <summary>
        /// For an item's children, this is the list the owning item now sits in.
        /// </summary>
        private TreeListView List { get { return _owner == null ? _list : _owner.TreeList; } }

        /// <summary>
        /// Inserts the item where the list's comparer puts it and gives it a row when its
        /// parent's rows are shown.
        /// </summary>
        public TreeListViewItem Add(TreeListViewItem item)
        {
            TreeListView list = List;
            // Walks back from the end while the previous item compares greater, so items that
            // compare equal keep their add order; with texts "a", "c" and ascending order, adding
            // "b" stops at pos 1.
            int pos = _items.Count;
            if (list != null && list.Comparer != null)
                while (pos > 0 && list.Comparer.Compare(_items[pos - 1], item) > 0)
                    pos--;
            item.Parent = _owner;
            // A row is made only for a top-level item or for a child of an expanded item.
            if (list != null && (_owner == null || _owner.IsExpanded))
            {
                // If a sibling follows, the new row takes that sibling's row; otherwise it goes
                // last among top-level rows, or to owner row + 1 + pos, e.g. owner at row 2 with
                // two children puts a third child at row 5.
                int row = pos < _items.Count ? _items[pos].Index : (_owner == null ? list.Rows.Count : _owner.Index + 1 + pos);
                list.Rows.Insert(row, item);
            }
            // The item enters _items only now, since the row above was taken from _items[pos]
            // before that entry shifted.
            _items.Insert(pos, item);
            return item;
        }

        public void Clear()
        {
            TreeListView list = List;
            // For the top level, clearing every row also removes the rows of all expanded
            // children; for an item's children, only those that have a row are removed.
            if (list != null && _owner == null)
                list.Rows.Clear();
            else if (list != null)
                foreach (TreeListViewItem item in _items)
                    if (item.ListView != null) list.Rows.Remove(item);
            _items.Clear();
        }

        public class TreeListViewItemCollectionComparer
        {
            public int Column { get; set; }
            public SortOrder SortOrder { get; set; }

            /// <summary>
            /// Orders by the text of Column; with SortOrder None every item keeps its place.
            /// </summary>
            public int Compare(TreeListViewItem x, TreeListViewItem y)
            {
                // Returning 0 means Add never moves an item back, so with SortOrder None items
                // stay in add order.
                if (SortOrder == SortOrder.None) return 0;
                int c = string.Compare(Text(x), Text(y));
                return SortOrder == SortOrder.Descending ? -c : c;
            }

            private string Text(TreeListViewItem item)
            {
                // A missing column counts as empty text, so in ascending order such items come
                // first.
                return Column < item.SubItems.Count ? item.SubItems[Column].Text : string.Empty;
            }
        }
    }
}
