/*
 * Defines a cloneable group record (name, material, cut mode, type, selection, modify flag and
 * index), a Win32 helper that empties the clipboard, a typed selected-items collection for a tree
 * list view, and a combo box that watches cut, copy and paste on its inner edit control. Once the
 * combo box has a handle, it asks Windows for the edit control's handle and subclasses that
 * control with a NativeWindow. It then raises the caught messages as events that carry text. On
 * paste it also passes the clipboard text to an attached form's UpdateMaterial.
 */
using System;
using System.Windows.Forms;

using System.Runtime.InteropServices;

using IFCConverter.Core;
using IFCConverter.Core.IO;

namespace IController
{
    public class MgdPluginGroup : CustomVisualizer<MgdPluginGroup>, ICloneable
    {
        private string _name;
        public string name { get { return _name; } set { _name = value; } }
        private string _materialName;
        public string materialName { get { return _materialName; } set { _materialName = value; } }
        private CUT_MODE _cutMode;
        public CUT_MODE cutMode { get { return _cutMode; } set { _cutMode = value; } }
        private GROUP_TYPE _type;
        public GROUP_TYPE type { get { return _type; } set { _type = value; } }
        private bool _selected;
        public bool selected { get { return _selected; } set { _selected = value; } }
        private int _groupIndex;
        public int groupIndex { get { return _groupIndex; } set { _groupIndex = value; } }
        private bool _allowModify;
        public bool allowModify { get { return _allowModify; } set { _allowModify = value; } }
        #region ICloneable Members
        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the original's string
        /// instances; strings cannot change in place, so this sharing is harmless.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion

        public MgdPluginGroup(string Name, string MaterialName, CUT_MODE CutMode, GROUP_TYPE Type, bool Selected, bool AllowModify, int GroupIndex)
        {
            _name = Name;
            _materialName = MaterialName;
            _cutMode = CutMode;
            _type = Type;
            _selected = Selected;
            _allowModify = AllowModify;
            _groupIndex = GroupIndex;
        }
    }
}

namespace System.Runtime.InteropServices.APIs
{
    public class APIsClipboard
    {
        [DllImport("user32.dll")]
        protected static extern Boolean EmptyClipboard();
        [DllImport("user32.dll")]
        protected static extern Boolean OpenClipboard(IntPtr hWnd);
        [DllImport("user32.dll")]
        protected static extern Boolean CloseClipboard();

        /// <summary>
        /// 清空剪贴板
        /// </summary>
        /// <param name="hWnd">窗口句柄, System.Windows.Forms.TextBox.Handle</param>
        public static Boolean ClearClipboard(IntPtr hWnd)
        {
            // The clipboard must be opened before EmptyClipboard works; if another window holds
            // it, the method returns false and nothing is emptied.
            if (!OpenClipboard(hWnd)) return false;
            Boolean Rslt = EmptyClipboard();
            // CloseClipboard runs whatever EmptyClipboard returned, so the clipboard is not left
            // open to other applications; its own result is ignored.
            CloseClipboard();
            return Rslt;
        }
    }
}

namespace System.Windows.Forms
{
    public class SelectedTreeListViewItemCollection : ListView.SelectedListViewItemCollection
    {
        /// <summary>
        /// Hides the base indexer and casts the item; a selected item that is not a
        /// TreeListViewItem throws InvalidCastException here.
        /// </summary>
        public new TreeListViewItem this[int index] { get { return (TreeListViewItem)base[index]; } }
        public SelectedTreeListViewItemCollection(TreeListView TreeListView) : base(TreeListView) { }
        public Boolean Contains(TreeListViewItem item)
        {
            return base.Contains(item);
        }
        public int IndexOf(TreeListViewItem item)
        {
            return base.IndexOf(item);
        }
    }
}

namespace IController
{
    class MyComboBox : ComboBox
    {
        /// <summary>
        /// Standard Win32 message IDs, compared against each message the subclassed edit control
        /// receives.
        /// </summary>
        private const int WM_CUT = 0x0300;
        private const int WM_COPY = 0x0301;
        private const int WM_PASTE = 0x0302;

        // Fields
        private const uint CB_GETCOMBOBOXINFO = 0x0164;

        // Methods
        [DllImport("USER32", EntryPoint = "SendMessage")]
        private static extern void SendCbInfoMsg(IntPtr wnd, uint msg, IntPtr wParam, [In, Out] ref ComboBoxInfo lParam);
        #region ClipboardEvent
        private struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Field order and types must match the native COMBOBOXINFO layout, because the struct is
        /// passed by reference through SendMessage.
        /// </summary>
        private struct ComboBoxInfo
        {
            public int cbSize;
            public Rect rcItem;
            public Rect rcButton;
            public int buttonState;
            public IntPtr hwndCombo;
            public IntPtr hwndEdit;
            public IntPtr hwndList;
        }

        /// <summary>
        /// Subclasses the combo box's child edit control, where keyboard and context-menu clipboard
        /// messages arrive, rather than the combo box window itself.
        /// </summary>
        private class NativeWindowEx : NativeWindow
        {
            // Events
            public event EventHandler OnCutText;
            public event EventHandler OnCopyText;
            public event ClipboardEventHandler OnPasteText;

            // Methods
            private void DoOnCutText()
            {
                if (this.OnCutText != null)
                {
                    this.OnCutText(this, new EventArgs());
                }
            }
            private void DoOnCopyText()
            {
                if (this.OnCopyText != null)
                {
                    this.OnCopyText(this, new EventArgs());
                }
            }

            private void DoOnPasteText()
            {
                if (this.OnPasteText != null)
                {
                    // The clipboard is read before base.WndProc handles the paste, so handlers get
                    // the text that is about to be inserted.
                    this.OnPasteText(this, new ClipboardEventArgs(Clipboard.GetText()));
                }
            }

            /// <summary>
            /// Events are raised before base.WndProc, so handlers run before the edit control
            /// performs the cut, copy or paste.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_CUT)
                {
                    this.DoOnCutText();
                }
                if (m.Msg == WM_COPY)
                {
                    this.DoOnCopyText();
                }
                if (m.Msg == WM_PASTE)
                {
                    this.DoOnPasteText();
                }
                base.WndProc(ref m);
            }

            public NewUI xform = null;
        }
        #endregion
        // Fields
        #region ClipboardEvent
        private NativeWindowEx _nativeWindowEx;
        #endregion

        #region ClipboardEvent

        public event ClipboardEventHandler OnCutText;
        public event ClipboardEventHandler OnCopyText;
        public event ClipboardEventHandler OnPasteText;
        private void DoOnCutText(object sender, EventArgs e)
        {
            if (this.OnCutText != null)
            {
                // SelectedText is read while the cut has not yet run, so the selection still holds
                // the text about to be removed.
                this.OnCutText(sender, new ClipboardEventArgs(this.SelectedText));
            }
        }
        private void DoOnCopyText(object sender, EventArgs e)
        {
            if (this.OnCopyText != null)
            {
                this.OnCopyText(sender, new ClipboardEventArgs(this.SelectedText));
            }
        }
        /// <summary>
        /// The event args already carry the clipboard text; xform is given a fresh
        /// Clipboard.GetText() read separately.
        /// </summary>
        private void DoOnPasteText(object sender, ClipboardEventArgs e)
        {
            if (this.OnPasteText != null)
            {
                this.OnPasteText(this, e);

            }
            // xform stays null until a caller sets it, and in that case a paste only raises the
            // event.
            if (this.xform != null)
            {
                this.xform.UpdateMaterial(Clipboard.GetText());
            }
        }
        #endregion

        // Methods
        public MyComboBox()
            : base()
        {
        }

        /// <summary>
        /// cbSize must be filled before the message is sent so the native side knows the struct
        /// size; the returned hwndEdit is then subclassed.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            ComboBoxInfo pcbi = new ComboBoxInfo();
            pcbi.cbSize = Marshal.SizeOf(pcbi);
            SendCbInfoMsg(Handle, CB_GETCOMBOBOXINFO, IntPtr.Zero, ref pcbi);

            this._nativeWindowEx = new NativeWindowEx();
            // The form reference is copied only when the handle is created, so a later assignment
            // to xform does not reach the subclass.
            this._nativeWindowEx.xform = this.xform;
            this._nativeWindowEx.AssignHandle(pcbi.hwndEdit);
            this._nativeWindowEx.OnCutText += new EventHandler(this.DoOnCutText);
            this._nativeWindowEx.OnCopyText += new EventHandler(this.DoOnCopyText);
            this._nativeWindowEx.OnPasteText += new ClipboardEventHandler(this.DoOnPasteText);

            // The base call comes after subclassing, so HandleCreated subscribers see the edit
            // control already hooked.
            base.OnHandleCreated(e);
        }

        #region fields
        public NewUI xform = null;
        #endregion
    }

    /// <summary>
    /// Class to store the clipboard text.
    /// </summary>
    public class ClipboardEventArgs : EventArgs
    {
        private string clipboardText;

        public string ClipboardText
        {
            get
            {
                return this.clipboardText;
            }
            set
            {
                this.clipboardText = value;
            }
        }

        /// <summary>
        /// For cut and copy the text is the combo box's selected text; for paste it is the
        /// clipboard text read at the time of the paste.
        /// </summary>
        public ClipboardEventArgs(string clipboardText)
        {
            this.ClipboardText = clipboardText;
        }
    }
}
