using System;
using System.Runtime.InteropServices;
using PluginReader;

namespace IController
{
    /// <summary>
    /// 0: no cut, 1: cut, 2: weld, as convertCutMode maps them; the rest are what Model.getCutMode
    /// turns them into for the host.
    /// </summary>
    public enum CUT_MODE
    {
        NO_CUT,
        CUT,
        WELD,
        INSERT_FOR_CUTTING,
        CUT_DONT_INSERT,
        WELD_DONT_INSERT
    }

    /// <summary>
    /// The values 0 to 5 are the ones convertGroupType and the dialog's group type table use.
    /// </summary>
    public enum GROUP_TYPE
    {
        OTHER_GROUP = 0,
        SURFACE = 1,
        BREAKLINE = 2,
        NETWORK = 3,
        ALIGNMENT = 4,
        CORRIDORS = 5
    }

    public delegate void ClipboardEventHandler(object sender, ClipboardEventArgs e);

    /// <summary>
    /// A material the plug-in hands to the host; index is its position in the controller's mats.
    /// </summary>
    public class MgdPluginMaterial
    {
        public string name = string.Empty;
        public VMColor color = new VMColor();
        public int index = 0;
    }
}

namespace IFCConverter.Core.IO
{
    /// <summary>
    /// Base class of the plug-in's groups; none of its members are called.
    /// </summary>
    public class CustomVisualizer<T>
    {
    }
}

namespace System.Windows.Forms
{
    /// <summary>
    /// The Win32 list view item and the user32 call that sets it (LVM_SETITEM, the ANSI form).
    /// </summary>
    public class OAKListView
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct LV_ITEM
        {
            public uint mask;
            public int iItem;
            public int iSubItem;
            public uint state;
            public uint stateMask;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pszText;
            public int cchTextMax;
            public int iImage;
            public IntPtr lParam;
            public int iIndent;
        }

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref LV_ITEM lParam);
    }
}
