// Stand-in for SharpShell's context-menu base class: what the extension uses, plus the two calls
// the shell makes (Initialize with the selection, QueryContextMenu on a right-click). It does not
// register with or talk to Windows Explorer; a host program makes those two calls itself.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SharpShell.SharpContextMenu
{
    public abstract class SharpContextMenu
    {
        public IEnumerable<string> SelectedItemPaths { get; private set; }

        public string FolderPath { get; private set; }

        public InvokeCommandInfo CurrentInvokeCommandInfo { get; private set; } = new InvokeCommandInfo();

        // Initialize: the selected items, or none and the folder whose background was clicked.
        public void Initialize(string folderPath, IEnumerable<string> selectedItemPaths)
        {
            FolderPath = folderPath;
            SelectedItemPaths = selectedItemPaths;
        }

        // QueryContextMenu: the menu for a right-click in the window, or null when none is offered.
        public ContextMenuStrip QueryContextMenu(IntPtr windowHandle)
        {
            CurrentInvokeCommandInfo.WindowHandle = windowHandle;
            return CanShowMenu() ? CreateMenu() : null;
        }

        protected abstract bool CanShowMenu();

        protected abstract ContextMenuStrip CreateMenu();
    }

    public class InvokeCommandInfo
    {
        public IntPtr WindowHandle { get; internal set; }
    }
}
