// Plays Windows Explorer's part for the context-menu extension, and no more: the command line's
// arguments are the selected items (none: the background of the current folder), and a
// right-click in the window shows the menu that the extension offers.
using System;
using System.IO;
using System.Windows.Forms;

namespace ExplorerHost
{
    public static class Program
    {
        // Main
        [STAThread]
        public static void Main(string[] args)
        {
            var extension = new GalvoNex.MightyDesktopExplorerExtension.MightyDesktopExplorerExtension();
            if (args.Length > 0)
            {
                extension.Initialize(null, args);
            }
            else
            {
                extension.Initialize(Directory.GetCurrentDirectory(), new string[0]);
            }

            var form = new Form();
            form.Text = "Explorer Host: right-click for the menu";
            form.MouseUp += (sender, e) =>
            {
                if (e.Button != MouseButtons.Right) { return; }

                ContextMenuStrip menu = extension.QueryContextMenu(form.Handle);
                if (menu != null) { menu.Show(form, e.Location); }
            };
            Application.Run(form);
        }
    }
}
