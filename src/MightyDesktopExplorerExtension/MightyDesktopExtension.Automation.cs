/*
 * Adds a "Mighty Desktop" entry to the Explorer context menu, with a submenu of file tools for the
 * selected items or for the folder background, and passes each chosen command to a separate server
 * program through AtlasClient. The shell calls CanShowMenu first. It handles a language-change
 * flag file and then, when there is a selection or a visible folder path and the server executable
 * exists, rebuilds the menu through UpdateMenu and CreateMenu. CreateMenu stores the trimmed paths
 * in m_Items and adds only the items whose conditions hold: how many paths there are, whether each
 * is a file or a directory, and whether any or all are drive roots. On a click, the handler reads
 * m_Items and the current modifier keys, builds an option or argument list and sends a verb
 * through one of the two CallServer overloads. Before each rebuild, DetachEventHandlers unhooks
 * the old items' Click handlers by item name, and the old menu is disposed.
 */
using GalvoNex.DotNetExtensions;
using SharpShell.Attributes;
using SharpShell.SharpContextMenu;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GalvoNex.MightyDesktopExplorerExtension
{
    /// <summary>
    /// Registered as a COM-visible SharpShell context-menu handler for every file type, for
    /// directories and for the background of an open folder; in the background case SharpShell
    /// supplies FolderPath instead of SelectedItemPaths.
    /// </summary>
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.AllFiles)]
    [COMServerAssociation(AssociationType.Directory)]
    [COMServerAssociation(AssociationType.DirectoryBackground)]

    public class MightyDesktopExplorerExtension : SharpContextMenu
    {
        #region -- Data --

        /// <summary>
        /// Menu currently offered to the shell; each rebuild disposes it and replaces it, and
        /// CreateMenu returns the same instance it stores here.
        /// </summary>
        private ContextMenuStrip m_Menu;
        /// <summary>
        /// Icon for the top-level entry, static so it is read from the embedded resources once per
        /// process and shared by every instance of the handler.
        /// </summary>
        private static Image s_MightyDesktopImage;
        /// <summary>
        /// Trimmed paths the current menu was built for; every click handler reads it, and handlers
        /// that index [0] or [1] rely on the menu conditions that decided their item was shown for
        /// that many paths.
        /// </summary>
        private StringList m_Items;

        #endregion -- Data --

        #region -- Interface --

        #region - Control -

        // CanShowMenu
        protected override bool CanShowMenu()
        {
            // Returns true only when there is something to act on and the server executable
            // exists; as a side effect it rebuilds the menu so the items match the current
            // selection.
            if (ApplicationHelper.Trace) { Log.Info("CanShowMenu called"); }

            // A flag file in the application data folder signals a language change; deleting it
            // right after Translator.ProgramLanguageWasChanged runs means the call happens once
            // per flag file, and before CreateMenu translates the item texts again with .T().
            string flagFile = Path.Combine(ApplicationHelper.AppDataDirectory, "FlagLanguageSwitched");
            if (File.Exists(flagFile))
            {
                Translator.ProgramLanguageWasChanged();
                File.Delete(flagFile);
            }

            // The menu applies either to a non-empty selection or, for a right-click on a folder
            // background, to FolderPath when Strings.IsVisible accepts it.
            if (((this.SelectedItemPaths != null)
                && (this.SelectedItemPaths.Count() > 0))
                || (Strings.IsVisible(this.FolderPath)))
            {
                // Without the server executable at AtlasClient.ServerPathName no command could be
                // carried out, so no menu is offered and the previous menu object is left
                // untouched.
                if (File.Exists(AtlasClient.ServerPathName))
                {
                    if (ApplicationHelper.Trace) { Log.Info("CanShowMenu UpdateMenu"); }
                    this.UpdateMenu();
                    return true;
                }
            }
            // Reached with no selection and no usable folder path, or when the server executable
            // is missing.
            return false;
        }

        // UpdateMenu
        private void UpdateMenu()
        {
            // Tears down the previous menu before building a new one: its Click handlers are
            // removed first, then it is disposed; on the first call m_Menu is null and only the
            // build runs.
            if (m_Menu != null)
            {
                if (m_Menu.Items.Count > 0)
                {
                    // Only the first top-level item is passed, because CreateMenu puts all
                    // commands under the single main entry.
                    this.DetachEventHandlers((ToolStripMenuItem)(m_Menu.Items[0]));
                }
                m_Menu.Dispose();
            }
            // CreateMenu assigns m_Menu itself as well; if it fails it returns null, which leaves
            // m_Menu null until the next successful build.
            m_Menu = this.CreateMenu();
        }

        // CreateMenu
        protected override ContextMenuStrip CreateMenu()
        {
            // Builds one top-level item whose drop-down holds the commands valid for the current
            // paths, and records those paths in m_Items for the click handlers.
            if (ApplicationHelper.Trace) { Log.Info("CreateMenu called"); }

            try
            {
                // The embedded PNG is loaded only on first use; later builds reuse the static
                // image.
                if (s_MightyDesktopImage == null)
                {
                    Stream stream = Assembly.GetExecutingAssembly().
                      GetManifestResourceStream("GalvoNex.MightyDesktopExplorerExtension.MightyDesktop16.png");

                    if (ApplicationHelper.Trace && (stream != null)) { Log.Info("Image stream loaded"); }

                    // Rewinds the resource stream before Image.FromStream reads it.
                    stream.Position = 0;
                    s_MightyDesktopImage = Image.FromStream(stream);

                    if (ApplicationHelper.Trace && (s_MightyDesktopImage != null))
                    {
                        Log.Info("Image loaded successfully");
                    }
                }

                ToolStripMenuItem mainMenu = new ToolStripMenuItem("Mighty Desktop",
                  s_MightyDesktopImage);

                StringList selectedPaths;
                // Selected paths take precedence; otherwise the single folder path of a background
                // right-click is used.
                if ((this.SelectedItemPaths != null) && (SelectedItemPaths.Count() > 0))
                {
                    selectedPaths = new StringList(this.SelectedItemPaths);
                }
                else
                {
                    selectedPaths = new StringList(new string[] { this.FolderPath });
                }
                m_Items = new StringList();
                // Two flags drive the later conditions: allDriveRoots stays true only if IsDosRoot
                // holds for every path, while dosRootSelected turns true if it holds for any. For
                // two paths where IsDosRoot holds only on the first, dosRootSelected is true and
                // allDriveRoots false, so the renaming items are hidden and Eject and Empty Trash
                // Bin are not offered either.
                bool allDriveRoots = true;
                bool dosRootSelected = false;
                foreach (string pathName in selectedPaths)
                {
                    // Each path is normalised with ToNonNullString and Trim before the checks, and
                    // this cleaned form is what m_Items keeps and the server later receives.
                    string cleanPathName = pathName.ToNonNullString().Trim();
                    if (cleanPathName.IsDosRoot())
                    {
                        dosRootSelected = true;
                    }
                    else
                    {
                        allDriveRoots = false;
                    }
                    m_Items.Add(cleanPathName);
                }

                // The ellipsis is concatenated after .T() has translated the base text, so the
                // text being translated never includes it.
                string ellipsis = "…"; // "…" or "..."

                // Change Case to Title Case
                if ((m_Items.Count >= 1) && (!dosRootSelected))
                {
                    // Offered for any non-empty item list that contains no drive root; the two
                    // Replace items and Move Up use the same guard.
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "ChangeCaseToTitleCase";
                    menuItem.Text = "Change Case to Title Case".T();
                    menuItem.Click += new EventHandler(this.ChangeCaseToTitleCase_Click);
                    mainMenu.DropDownItems.Add(menuItem);
                }

                // Compare
                if (m_Items.Count == 0)
                {
                    // The three Compare variants share Compare_Click and differ only in name and
                    // label: one for an empty list, one for a single existing file, one for
                    // exactly two existing files; a folder, or three files, gets no Compare item.
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "CompareSomeFiles";
                    menuItem.Text = "Compare some Files".T() + ellipsis;
                    menuItem.Click += new EventHandler(this.Compare_Click);
                    mainMenu.DropDownItems.Add(menuItem);
                }
                else
                if ((m_Items.Count == 1) && (this.IsFile(m_Items[0])))
                {
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "CompareToAnotherFile";
                    menuItem.Text = "Compare to another File".T() + ellipsis;
                    menuItem.Click += new EventHandler(this.Compare_Click);
                    mainMenu.DropDownItems.Add(menuItem);
                }
                else
                if ((m_Items.Count == 2) && (this.IsFile(m_Items[0])) && (this.IsFile(m_Items[1])))
                {
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "Compare";
                    menuItem.Text = "Compare".T();
                    menuItem.Click += new EventHandler(this.Compare_Click);
                    mainMenu.DropDownItems.Add(menuItem);
                }

                // Replace . and _ by Blanks
                if ((m_Items.Count >= 1) && (!dosRootSelected))
                {
                    // Same no-drive-root guard as Title Case.
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "ReplaceDots";
                    menuItem.Text = "Replace '.' and '_' by Blanks".T();
                    menuItem.Click += new EventHandler(this.ReplaceDots_Click);
                    mainMenu.DropDownItems.Add(menuItem);
                }

                // Replace - by Blanks
                if ((m_Items.Count >= 1) && (!dosRootSelected))
                {
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "ReplaceDashes";
                    menuItem.Text = "Replace '-' by Blanks".T();
                    menuItem.Click += new EventHandler(this.ReplaceDashes_Click);
                    mainMenu.DropDownItems.Add(menuItem);
                }

                // String Hunter
                if (m_Items.Count == 0)
                {
                    // String Hunter applies to an empty list or to one or more paths that all
                    // exist as directories; StringHunter_Click then joins those paths into one
                    // pattern.
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "StringHunter";
                    menuItem.Text = "String Hunter".T() + ellipsis;
                    menuItem.Click += new EventHandler(this.StringHunter_Click);
                    mainMenu.DropDownItems.Add(menuItem);
                }
                else
                if ((m_Items.Count >= 1) && (this.AreAllDirectories(m_Items)))
                {
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "StringHunterInsideFolder";
                    menuItem.Text = "String Hunter inside these Folders".T() + ellipsis;
                    menuItem.Click += new EventHandler(this.StringHunter_Click);
                    mainMenu.DropDownItems.Add(menuItem);
                }

                // Copy / Move
                {
                    // Copy/Move and Rename are added for every selection, drive roots included.
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = "CopyMove";
                    menuItem.Text = "Copy/Move".T() + ellipsis;
                    menuItem.Click += new EventHandler(this.CopyMove_Click);
                    mainMenu.DropDownItems.Add(menuItem);
                }

                    // Rename
                    {
                        ToolStripMenuItem menuItem = new ToolStripMenuItem();
                        menuItem.Name = "Rename";
                        menuItem.Text = "Rename".T() + ellipsis;
                        menuItem.Click += new EventHandler(this.Rename_Click);
                        mainMenu.DropDownItems.Add(menuItem);
                    }

                        // View Binary
                        if ((m_Items.Count == 1) && (this.IsFile(m_Items[0])))
                        {
                            // View Binary needs exactly one path that exists as a file.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "ViewBinary";
                            menuItem.Text = "View Binary".T();
                            menuItem.Click += new EventHandler(this.ViewBinary_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Scan
                        {
                            // Scan and Concat have no condition and appear for every selection.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "Scan";
                            menuItem.Text = "Scan / Checksum".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.Scan_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Concat
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "Concat";
                            menuItem.Text = "Concat".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.Concat_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Place in own folder
                        if ((m_Items.Count >= 1) && (this.AreAllFiles(m_Items)))
                        {
                            // Place in own folder needs at least one path and AreAllFiles, which
                            // rejects only existing directories.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "PlaceInOwnFolder";
                            menuItem.Text = "Place in own folder".T();
                            menuItem.ToolTipText = "Creates a new subfolder with the same name as the file and moves it inside".T();
                            menuItem.Click += new EventHandler(this.PlaceInOwnFolder_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Unwrap
                        if ((m_Items.Count >= 1) && (this.AreAllDirectories(m_Items)) && (!dosRootSelected))
                        {
                            // Unwrap needs one or more existing directories and no drive root
                            // among them.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "Unwrap";
                            menuItem.Text = "Unwrap".T(); // "Umpacken"
                            menuItem.ToolTipText = "Moves the content of each folder up to the parent and trashes the empty folder".T();
                            menuItem.Click += new EventHandler(this.Unwrap_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Move Up
                        if ((m_Items.Count >= 1) && (!dosRootSelected))
                        {
                            // Same no-drive-root guard as the renaming items, with no requirement
                            // on files or directories.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "MoveUp";
                            menuItem.Text = "Move Up and Trash Folder".T();
                            menuItem.ToolTipText = "Moves the items up to the parent folder and trashes the source folder".T();
                            menuItem.Click += new EventHandler(this.MoveUp_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Analyze Folder
                        if ((m_Items.Count == 1) && (this.IsDirectory(m_Items[0])))
                        {
                            // The three folder analyses need exactly one existing directory; their
                            // handlers send m_Items[0] under the shared Analyze verb.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "AnalyzeFolder";
                            menuItem.Text = "Analyze this Folder".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.AnalyzeFolder_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Analyze Biggest Files
                        if ((m_Items.Count == 1) && (this.IsDirectory(m_Items[0])))
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "AnalyzeBiggestFiles";
                            menuItem.Text = "Analyze the biggest files in this Folder".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.AnalyzeBiggestFiles_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // List Folder
                        if ((m_Items.Count == 1) && (this.IsDirectory(m_Items[0])))
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "ListFolder";
                            menuItem.Text = "Generate Listing of this Folder".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.ListFolder_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Clean Duplicates
                        if (m_Items.Count == 0)
                        {
                            // Clean Duplicates has three forms chosen by the selection: one for an
                            // empty list, two commands for a single directory, and one for exactly
                            // two directories, where the first is sent as FolderToClean and the
                            // second as LookupFolder; other selections get none.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "CleanDuplicates";
                            menuItem.Text = "Clean Duplicates".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.CleanDuplicates_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }
                        else
                          if ((m_Items.Count == 1) && (this.IsDirectory(m_Items[0])))
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "CleanDuplicatesInFolder";
                            menuItem.Text = "Clean Duplicates in this Folder".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.CleanDuplicatesInFolder_Click);
                            mainMenu.DropDownItems.Add(menuItem);

                            menuItem = new ToolStripMenuItem();
                            menuItem.Name = "CleanDuplicatesOfAnotherFolder";
                            menuItem.Text = "Clean Duplicates of another folder in this Folder".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.CleanDuplicatesOfAnotherFolder_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }
                        else
                          if ((m_Items.Count == 2) && (this.IsDirectory(m_Items[0])) && (this.IsDirectory(m_Items[1])))
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "CleanDuplicatesLookingUp";
                            menuItem.Text = "Clean Duplicates in Folder by looking up".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.CleanDuplicatesLookingUp_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Truncate
                        if (m_Items.Count > 0)
                        {
                            // Truncate and Trash Empty Items appear whenever at least one path is
                            // present.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "Truncate";
                            menuItem.Text = "Truncate these Items".T();
                            menuItem.Click += new EventHandler(this.Truncate_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Truncate Duplicates
                        if (m_Items.Count == 0)
                        {
                            // Truncate Duplicates has one form for an empty list and one for a
                            // single path of any type; both use TruncateDuplicates_Click.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "TruncateDuplicates";
                            menuItem.Text = "Truncate Duplicates".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.TruncateDuplicates_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }
                        else
                          if (m_Items.Count == 1)
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "TruncateDuplicatesOfSeries";
                            menuItem.Text = "Truncate Duplicates of this series".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.TruncateDuplicates_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Empty
                        if (m_Items.Count > 0)
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "TrashEmpty";
                            menuItem.Text = "Trash Empty Items".T();
                            menuItem.Click += new EventHandler(this.TrashEmpty_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Command Shell
                        if ((m_Items.Count == 1) && (m_Items[0].Length >= 3) && (m_Items[0][1] == ':'))
                        {
                            // Command Shell and Explore need a single path of at least three
                            // characters with a colon at index 1: "C:\Data" qualifies, "C:" is too
                            // short, and a network path such as "\\server\share" fails at index 1.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "OpenCommandShell";
                            menuItem.Text = "Open Command Shell here".T();
                            menuItem.Click += new EventHandler(this.OpenCommandShell_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Explore
                        if ((m_Items.Count == 1) && (m_Items[0].Length >= 3) && (m_Items[0][1] == ':'))
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "Explore";
                            menuItem.Text = "Explore".T();
                            menuItem.Click += new EventHandler(this.Explore_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Empty Trashbin 
                        if ((m_Items.Count > 0) && allDriveRoots)
                        {
                            // Empty Trash Bin and Eject are offered only when IsDosRoot holds for
                            // every path.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "EmptyTrashBin";
                            menuItem.Text = "Empty Trash Bin".T();
                            menuItem.Click += new EventHandler(this.EmptyTrashBin_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Stamp
                        if (m_Items.Count >= 1)
                        {
                            // Stamp is offered for any non-empty item list.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "Stamp";
                            menuItem.Text = "Stamp".T() + ellipsis;
                            menuItem.Click += new EventHandler(this.Stamp_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }


                        // Verify
                        if (((m_Items.Count == 1) && (this.IsFile(m_Items[0])))
                            || 
                            ((m_Items.Count == 2) && (this.IsFile(m_Items[0])) && (this.IsFile(m_Items[1]))))
                        {
                            // Verify Integrity accepts one existing file or a pair of existing
                            // files, the same shapes as the file forms of Compare.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "VerifyIntegrity";
                            menuItem.Text = "Verify Integrity".T();
                            menuItem.Click += new EventHandler(this.VerifyIntegrity_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Add to Quick Items
                        {
                            // Add to Quick Items has no condition.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "AddToQuickItems";
                            menuItem.Text = "Add to Quick Items".T();
                            menuItem.Click += new EventHandler(this.AddToQuickItems_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Add to File Protector
                        if ((m_Items.Count >= 1) && (this.AreAllFiles(m_Items)))
                        {
                            // Uses the same AreAllFiles rule as Place in own folder.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "AddToFileProtector";
                            menuItem.Text = "Add to File Protector".T();
                            menuItem.Click += new EventHandler(this.AddToFileProtector_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Trash
                        if (!dosRootSelected)
                        {
                            // Trash and Delete are both hidden whenever a drive root is among the
                            // paths; their tooltips describe how they differ on long paths.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "Trash";
                            menuItem.Text = "Trash|V".T();
                            menuItem.ToolTipText = "Trashes files and folders (doesn't support long paths)".T();
                            menuItem.Click += new EventHandler(this.Trash_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Delete
                        if (!dosRootSelected)
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "Delete";
                            menuItem.Text = "Delete".T();
                            menuItem.ToolTipText = "Deletes files and folders even if the path is long".T();
                            menuItem.Click += new EventHandler(this.Delete_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Scan for open Files
                        if (m_Items.Count == 1)
                        {
                            // Who has this open? is offered for exactly one path of any type.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "ScanForOpenFiles";
                            menuItem.Text = "Who has this open?".T();
                            menuItem.Click += new EventHandler(this.ScanForOpenFiles_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // The separator is added every time, so it stays in place even when Eject
                        // is absent and only Undo and Redo follow it.
                        mainMenu.DropDownItems.Add(new ToolStripSeparator());

                        // Eject
                        if ((m_Items.Count > 0) && allDriveRoots)
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "Eject";
                            menuItem.Text = "Eject".T();
                            menuItem.Click += new EventHandler(this.Eject_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Undo last file ops
                        {
                            // Undo and Redo have no condition and appear for every selection.
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "UndoLastFileOps";
                            menuItem.Text = "Undo Last File Operations".T();
                            menuItem.Click += new EventHandler(this.UndoLastFileOps_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // Redo last file ops
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem();
                            menuItem.Name = "RedoLastFileOps";
                            menuItem.Text = "Redo Last File Operations".T();
                            menuItem.Click += new EventHandler(this.RedoLastFileOps_Click);
                            mainMenu.DropDownItems.Add(menuItem);
                        }

                        // The strip holds at most one item, the main entry; UpdateMenu relies on
                        // this when it passes Items[0] to DetachEventHandlers.
                        m_Menu = new ContextMenuStrip();
                        if (mainMenu.DropDownItems.Count > 0)
                        {
                            if (ApplicationHelper.Trace) { Log.Info("Adding mainMenu"); }
                            m_Menu.Items.Add(mainMenu);
                        }
                        else
                        {
                            if (ApplicationHelper.Trace) { Log.Info("m_Menu is empty"); }
                            // With nothing added, the main item is owned by no strip, so it is
                            // disposed here.
                            mainMenu.Dispose();
                        }

                        // Needed for the ToolTipText set on several items to be displayed.
                        m_Menu.ShowItemToolTips = true;
                        if (ApplicationHelper.Trace) { Log.Info("CreateMenu finished"); }
                        return m_Menu;
            }
            catch (Exception ex)
            {
                // Any failure while building is logged, and the method returns null instead of
                // throwing into the shell.
                Log.Exception(ex); return null;
            }
        }

        // DetachEventHandlers
        private void DetachEventHandlers(ToolStripMenuItem toolStripMenuItem)
        {
            // Unhooks each drop-down item's Click handler by matching the Name given in
            // CreateMenu; names and handlers here must stay paired with those in CreateMenu, since
            // an item whose name has no case keeps its handler attached.
            if (ApplicationHelper.Trace) { Log.Info("Detaching EventHandlers"); }

            foreach (var obj in toolStripMenuItem.DropDownItems)
            {
                // Separators are not ToolStripMenuItems, so the as-cast yields null and they are
                // skipped.
                var menu = obj as ToolStripMenuItem;
                if (menu == null) continue;

                switch (menu.Name)
                {
                    case "ChangeCaseToTitleCase":
                        menu.Click -= this.ChangeCaseToTitleCase_Click;
                        break;

                    // These names share one handler in CreateMenu, so they share one case.
                    case "CompareSomeFiles":
                    case "CompareToAnotherFile":
                    case "Compare":
                        menu.Click -= this.Compare_Click;
                        break;

                    case "ReplaceDots":
                        menu.Click -= this.ReplaceDots_Click;
                        break;

                    case "ReplaceDashes":
                        menu.Click -= this.ReplaceDashes_Click;
                        break;

                    case "StringHunter":
                    case "StringHunterInsideFolder":
                        menu.Click -= this.StringHunter_Click;
                        break;

                    case "CopyMove":
                        menu.Click -= this.CopyMove_Click;
                        break;

                    case "Rename":
                        menu.Click -= this.Rename_Click;
                        break;

                    case "ViewBinary":
                        menu.Click -= this.ViewBinary_Click;
                        break;

                    case "Scan":
                        menu.Click -= this.Scan_Click;
                        break;

                    case "Concat":
                        menu.Click -= this.Concat_Click;
                        break;

                    case "PlaceInOwnFolder":
                        menu.Click -= this.PlaceInOwnFolder_Click;
                        break;

                    case "Unwrap":
                        menu.Click -= this.Unwrap_Click;
                        break;

                    case "MoveUp":
                        menu.Click -= this.MoveUp_Click;
                        break;

                    case "AnalyzeFolder":
                        menu.Click -= this.AnalyzeFolder_Click;
                        break;

                    case "AnalyzeBiggestFiles":
                        menu.Click -= this.AnalyzeBiggestFiles_Click;
                        break;

                    case "ListFolder":
                        menu.Click -= this.ListFolder_Click;
                        break;

                    case "CleanDuplicates":
                        menu.Click -= this.CleanDuplicates_Click;
                        break;

                    case "CleanDuplicatesInFolder":
                        menu.Click -= this.CleanDuplicatesInFolder_Click;
                        break;

                    case "CleanDuplicatesOfAnotherFolder":
                        menu.Click -= this.CleanDuplicatesOfAnotherFolder_Click;
                        break;

                    case "CleanDuplicatesLookingUp":
                        menu.Click -= this.CleanDuplicatesLookingUp_Click;
                        break;

                    case "Truncate":
                        menu.Click -= this.Truncate_Click;
                        break;

                    case "TruncateDuplicates":
                    // Both truncate-duplicates forms were hooked to the same handler.
                    case "TruncateDuplicatesOfSeries":
                        menu.Click -= this.TruncateDuplicates_Click;
                        break;

                    case "TrashEmpty":
                        menu.Click -= this.TrashEmpty_Click;
                        break;

                    case "OpenCommandShell":
                        menu.Click -= this.OpenCommandShell_Click;
                        break;

                    case "Explore":
                        menu.Click -= this.Explore_Click;
                        break;

                    case "EmptyTrashBin":
                        menu.Click -= this.EmptyTrashBin_Click;
                        break;

                    case "Stamp":
                        menu.Click -= this.Stamp_Click;
                        break;

                    case "VerifyIntegrity":
                        menu.Click -= this.VerifyIntegrity_Click;
                        break;

                    case "AddToQuickItems":
                        menu.Click -= this.AddToQuickItems_Click;
                        break;

                    case "AddToFileProtector":
                        menu.Click -= this.AddToFileProtector_Click;
                        break;

                    case "Trash":
                        menu.Click -= this.Trash_Click;
                        break;

                    case "Delete":
                        menu.Click -= this.Delete_Click;
                        break;

                    case "ScanForOpenFiles":
                        menu.Click -= this.ScanForOpenFiles_Click;
                        break;

                    case "Eject":
                        menu.Click -= this.Eject_Click;
                        break;

                    case "UndoLastFileOps":
                        menu.Click -= this.UndoLastFileOps_Click;
                        break;

                    case "RedoLastFileOps":
                        menu.Click -= this.RedoLastFileOps_Click;
                        break;

                    // Names not listed are left as they are.
                    default:
                        break;
                }
            }

            if (ApplicationHelper.Trace) { Log.Info("EventHandlers detached"); }
        }

        #endregion - Control -

        #region - Event Handlers -

        // ChangeCaseToTitleCase_Click
        private void ChangeCaseToTitleCase_Click(object sender, EventArgs e)
        {
            // Handlers that pass only a verb send all of m_Items as arguments through the first
            // CallServer overload, with no options, no displayed answer and the 60-second default
            // timeout.
            this.CallServer("TitleCase");
        }

        // Compare_Click
        private void Compare_Click(object sender, EventArgs e)
        {
            this.CallServer("Compare");
        }

        // ReplaceDots_Click
        private void ReplaceDots_Click(object sender, EventArgs e)
        {
            this.CallServer("ReplaceDots");
        }

        // ReplaceDashes_Click
        private void ReplaceDashes_Click(object sender, EventArgs e)
        {
            this.CallServer("ReplaceDashes");
        }

        // StringHunter_Click
        private void StringHunter_Click(object sender, EventArgs e)
        {
            // Packs all paths into one argument: each path goes through QuoteDos and the results
            // are joined with '+', with no separator before the first. For folders A and B the
            // argument is QuoteDos(A) + "+" + QuoteDos(B). The second overload sends this single
            // string in place of m_Items.
            var pattern = "";
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (i > 0) { pattern += "+"; }
                pattern += m_Items[i].QuoteDos();
            }

            this.CallServer("StringHunter", new StringList(new string[] { pattern }));
        }

        // CopyMove_Click
        private void CopyMove_Click(object sender, EventArgs e)
        {
            this.CallServer("CopyMove");
        }

        // Rename_Click
        private void Rename_Click(object sender, EventArgs e)
        {
            // Ctrl alone selects option "S" and every other key state selects "D", so exactly one
            // of the two is always sent.
            var options = new ArgumentList();
            if (Keyboards.IsOnlyCtrlDown)
            {
                options.Add("S");
            }
            else
            {
                options.Add("D");
            }
            this.CallServer("Rename", options: options);
        }

        // ViewBinary_Click
        private void ViewBinary_Click(object sender, EventArgs e)
        {
            // A verb always needs at least one argument, so pass empty option
            var options = new ArgumentList();
            this.CallServer("ViewBinary", options: options);
        }

        // Scan_Click
        private void Scan_Click(object sender, EventArgs e)
        {
            // "StayBefore" is always sent; "S" is added only when Shift is the only modifier held.
            var options = new ArgumentList();
            options.Add("StayBefore");
            if (Keyboards.IsOnlyShiftDown)
            {
                options.Add("S");
            }
            this.CallServer("Scan", options: options);
        }

        // Concat_Click
        private void Concat_Click(object sender, EventArgs e)
        {
            this.CallServer("Concat");
        }

        // PlaceInOwnFolder_Click
        private void PlaceInOwnFolder_Click(object sender, EventArgs e)
        {
            this.CallServer("PlaceInOwnFolder");
        }

        // Unwrap_Click
        private void Unwrap_Click(object sender, EventArgs e)
        {
            this.CallServer("Unwrap");
        }

        // MoveUp_Click
        private void MoveUp_Click(object sender, EventArgs e)
        {
            this.CallServer("MoveUp");
        }

        // AnalyzeFolder_Click
        private void AnalyzeFolder_Click(object sender, EventArgs e)
        {
            // Sends the folder alone; the BiggestFiles and Listing handlers below put a mode word
            // before the folder under the same Analyze verb, so the first argument tells the three
            // requests apart.
            var pathNames = new StringList();
            pathNames.Add(m_Items[0]);

            this.CallServer("Analyze", pathNames);
        }

        // AnalyzeBiggestFiles_Click
        private void AnalyzeBiggestFiles_Click(object sender, EventArgs e)
        {
            var pathNames = new StringList();
            pathNames.Add("BiggestFiles");
            pathNames.Add(m_Items[0]);

            this.CallServer("Analyze", pathNames);
        }

        // ListFolder_Click
        private void ListFolder_Click(object sender, EventArgs e)
        {
            var pathNames = new StringList();
            pathNames.Add("Listing");
            pathNames.Add(m_Items[0]);

            this.CallServer("Analyze", pathNames);
        }

        // CleanDuplicates_Click
        private void CleanDuplicates_Click(object sender, EventArgs e)
        {
            this.CallServer("CleanDuplicates");
        }

        // CleanDuplicatesInFolder_Click
        private void CleanDuplicatesInFolder_Click(object sender, EventArgs e)
        {
            // Builds a key:value list sent under the generic "Command" verb, with the answer
            // displayed and a 600-second timeout, ten times the default. LookupFolder and
            // FilterExpression go out with empty values.
            StringList splitArguments = new StringList();
            splitArguments.Add("CleanDuplicates");
            splitArguments.Add("FolderToClean:" + m_Items[0]);
            splitArguments.Add("LookupFolder:");
            splitArguments.Add("FilterExpression:");
            // The compare keys are sent only while Ctrl is held; without Ctrl they are left out
            // entirely rather than sent with opposite values.
            if (Keyboards.IsCtrlDown)
            {
                splitArguments.Add("CompareContent:False");
                splitArguments.Add("CompareName:True");
            }
            // Shift sets IntoDepth to False, otherwise True. With Shift and no Ctrl the list is
            // CleanDuplicates, FolderToClean:<folder>, LookupFolder:, FilterExpression:,
            // IntoDepth:False, Verbose:False.
            splitArguments.Add("IntoDepth:" + ((Keyboards.IsShiftDown) ? "False" : "True"));
            splitArguments.Add("Verbose:False");
            this.CallServer("Command", splitArguments, true, timeoutSeconds: 600);
        }

        // CleanDuplicatesOfAnotherFolder_Click
        private void CleanDuplicatesOfAnotherFolder_Click(object sender, EventArgs e)
        {
            // Sends positional arguments under the CleanDuplicates verb: the folder, two
            // single-space entries, then both compare flags. Here the flags are always present and
            // flip together with Ctrl, unlike the Command-based variants.
            var pathNames = new StringList();
            pathNames.Add(m_Items[0]);
            pathNames.Add(" ");
            pathNames.Add(" ");
            if (Keyboards.IsCtrlDown)
            {
                pathNames.Add("CompareContent:False");
                pathNames.Add("CompareName:True");
            }
            else
            {
                pathNames.Add("CompareContent:True");
                pathNames.Add("CompareName:False");
            }

            // "S" is sent unless Shift is held, the reverse of Scan and Trash Empty, where Shift
            // adds it; "StayBefore" is always sent.
            var options = new ArgumentList();
            if (!Keyboards.IsShiftDown)
            {
                options.Add("S");
            }
            options.Add("StayBefore");

            this.CallServer("CleanDuplicates", pathNames, options: options);
        }

        // CleanDuplicatesLookingUp_Click
        private void CleanDuplicatesLookingUp_Click(object sender, EventArgs e)
        {
            // Same Command list as the in-folder variant, but with the second directory as
            // LookupFolder; for paths A and B, A is FolderToClean, so the order of m_Items decides
            // the roles. This variant tests IsOnlyCtrlDown for the compare keys where the
            // in-folder variant tests IsCtrlDown.
            StringList splitArguments = new StringList();
            splitArguments.Add("CleanDuplicates");
            splitArguments.Add("FolderToClean:" + m_Items[0]);
            splitArguments.Add("LookupFolder:" + m_Items[1]);
            splitArguments.Add("FilterExpression:");
            if (Keyboards.IsOnlyCtrlDown)
            {
                splitArguments.Add("CompareContent:False");
                splitArguments.Add("CompareName:True");
            }
            splitArguments.Add("IntoDepth:" + ((Keyboards.IsShiftDown) ? "False" : "True"));
            splitArguments.Add("Verbose:False");
            this.CallServer("Command", splitArguments, true, timeoutSeconds: 600);
        }

        // Truncate_Click
        private void Truncate_Click(object sender, EventArgs e)
        {
            // Only the Shift-only state adds "ToTrash"; the named arguments select the first
            // overload, so m_Items is still sent, and unlike most verbs the answer is displayed.
            var options = new ArgumentList();
            if (Keyboards.IsOnlyShiftDown)
            {
                options.Add("ToTrash");
            }
            this.CallServer("Truncate", displayAnswer: true, options: options);
        }

        // TruncateDuplicates_Click
        private void TruncateDuplicates_Click(object sender, EventArgs e)
        {
            // Same ToTrash rule without displaying the answer; serves both Truncate Duplicates
            // items.
            var options = new ArgumentList();
            if (Keyboards.IsOnlyShiftDown)
            {
                options.Add("ToTrash");
            }
            this.CallServer("TruncateDuplicates", options: options);
        }

        // TrashEmpty_Click
        private void TrashEmpty_Click(object sender, EventArgs e)
        {
            // "S" is added only when Shift is the only modifier held.
            var options = new ArgumentList();
            if (Keyboards.IsOnlyShiftDown)
            {
                options.Add("S");
            }
            this.CallServer("TrashEmpty", options: options);
        }

        // OpenCommandShell_Click
        private void OpenCommandShell_Click(object sender, EventArgs e)
        {
            // m_Items[0] exists here because the item is only shown for a single path with a colon
            // at index 1.
            this.OpenCommandShell(m_Items[0]);
        }

        // Explore_Click
        private void Explore_Click(object sender, EventArgs e)
        {
            // Shown under the same single-path condition as the command shell.
            this.Explore(m_Items[0]);
        }

         // EmptyTrashBin_Click
        private void EmptyTrashBin_Click(object sender, EventArgs e)
        {
            this.CallServer("EmptyTrashBin");
        }

        // Eject_Click
        private void Eject_Click(object sender, EventArgs e)
        {
            // Ctrl alone adds "Force"; every path in m_Items is sent with the verb.
            var options = new ArgumentList();
            if (Keyboards.IsOnlyCtrlDown)
            {
                options.Add("Force");
            }
            this.CallServer("Eject", options: options);
        }

        // Stamp_Click
        private void Stamp_Click(object sender, EventArgs e)
        {
           // "D" is always sent, with no key-dependent variant.
           var options = new ArgumentList();
            options.Add("D");

            this.CallServer("Stamp", options: options);
        }

        // VerifyIntegrity_Click
        private void VerifyIntegrity_Click(object sender, EventArgs e)
        {
            this.CallServer("VerifyIntegrity");
        }

        // AddToQuickItems_Click
        private void AddToQuickItems_Click(object sender, EventArgs e)
        {
            // "Stay" is added when IsCtrlDown reports Ctrl, whereas most other handlers test the
            // IsOnly… states.
            var options = new ArgumentList();
            if (Keyboards.IsCtrlDown)
            {
                options.Add("Stay");
            }

            this.CallServer("AddToQuickItems", options: options);
        }

        // AddToFileProtector_Click
        private void AddToFileProtector_Click(object sender, EventArgs e)
        {
            // Always sends "Stay", under the verb "Protect", which differs from the item name.
            var options = new ArgumentList();
            options.Add("Stay");

            this.CallServer("Protect", options: options);
        }

        // Trash_Click
        private void Trash_Click(object sender, EventArgs e)
        {
            this.CallServer("Trash");
        }

        // Delete_Click
        private void Delete_Click(object sender, EventArgs e)
        {
            // Ctrl alone adds IgnoreR and Q together and, with tracing on, logs that it did.
            var options = new ArgumentList();
            if (Keyboards.IsOnlyCtrlDown)
            {
                options.Add("IgnoreR");
                options.Add("Q");
                if (ApplicationHelper.Trace) { Log.Info("Delete: Options IgnoreR and Q added"); }
            }
            this.CallServer("Delete", options: options);
        }

        // ScanForOpenFiles_Click
        private void ScanForOpenFiles_Click(object sender, EventArgs e)
        {
            this.CallServer("ScanForOpenFiles");
        }

        // UndoLastFileOps_Click
        private void UndoLastFileOps_Click(object sender, EventArgs e)
        {
            // Sends m_Items like the other plain verbs, even though the item is shown for every
            // selection.
            this.CallServer("UndoLastFileOps");
        }

        // RedoLastFileOps_Click
        private void RedoLastFileOps_Click(object sender, EventArgs e)
        {
            this.CallServer("RedoLastFileOps");
        }

        #endregion - Event Handlers -

        #region - Misc -

        // AreAllDirectories
        private bool AreAllDirectories(StringList pathNames)
        {
            // Returns false at the first path that is not an existing directory; an empty list
            // yields true, so callers also check the count.
            foreach (string pathName in pathNames)
            {
                if (!this.IsDirectory(pathName)) { return false; }
            }
            return true;
        }

        // AreAllFiles
        private bool AreAllFiles(StringList pathNames)
        {
            // A path counts as a file unless it exists as a directory, so a path that exists as
            // neither still passes; an empty list yields true.
            foreach (string pathName in pathNames)
            {
                if (this.IsDirectory(pathName)) { return false; }
            }
            return true;
        }

        // OpenCommandShell
        private void OpenCommandShell(string pathName)
        {
            try
            {
                // The shell starts in the path itself when it is a directory, otherwise in the
                // folder Paths.GetDirectory returns for it.
                string directory;
                if (this.IsDirectory(pathName))
                {
                    directory = pathName;
                }
                else
                {
                    directory = Paths.GetDirectory(pathName);
                }

                // cmd.exe is taken from the system folder; /K keeps the window open after the
                // command runs, and cd /d also changes the drive, so a target such as "D:\Work" is
                // reached whatever drive the shell starts on.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "cmd.exe");
                string arguments = "/K cd /d " + directory.QuoteDos();
                var startInfo = new ProcessStartInfo();
                startInfo.FileName = path;
                startInfo.Arguments = arguments;
                // Holding Shift sets the runas verb, which asks Windows to start the shell
                // elevated.
                if (Keyboards.IsShiftDown)
                {
                    startInfo.Verb = "runas";
                }

                // The Process object is closed at once to release its resources; the console
                // window keeps running independently.
                var process = Process.Start(startInfo);
                if (process != null) { process.Close(); }
            }

            // ReSharper disable CatchAllClause
            catch (Exception ex)
            {
                // Failures, such as a declined elevation prompt, are logged rather than thrown.
                Log.Exception(ex);
            }
            // ReSharper restore CatchAllClause
        }

        // Explore
        private void Explore(string pathName)
        {
            try
            {
                // A directory opens in its own Explorer window; for anything else, "/e,/select,"
                // opens Explorer at the containing folder with the item selected.
                Process process = null;
                if (this.IsDirectory(pathName))
                {
                    process = Process.Start("explorer.exe", pathName.QuoteDos());
                }
                else
                {
                    process = Process.Start("explorer.exe", "/e,/select," + pathName.QuoteDos());
                }
                if (process != null) { process.Close(); }
            }
            // ReSharper disable CatchAllClause
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            // ReSharper restore CatchAllClause
        }

        // IsAudioFile
        private bool IsAudioFile(string fileName)
        {
            // Path.GetExtension keeps the leading dot and ToLower folds case, so "Song.MP3" is
            // looked up as ".mp3" and matches only entries written that way in
            // Paths.AudioFileExtensions.
            string extension = Path.GetExtension(fileName).ToLower();

            return Paths.AudioFileExtensions.Contains(extension);
        }

        // IsVideoFile
        private bool IsVideoFile(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLower();

            // Same lowercase, dot-prefixed lookup against Paths.VideoFileExtensions.
            return Paths.VideoFileExtensions.Contains(extension);
        }

        // IsFile
        private bool IsFile(string path)
        {
            // Check for error "Illegal characters in path";
            // "%ac" and "#" are allowed (even "<>" are allowed)
            try
            {
                // Any exception from File.Exists counts as "not a file", so a malformed path fails
                // the file conditions in CreateMenu instead of aborting the build.
                return File.Exists(path);
            }
            // ReSharper disable EmptyGeneralCatchClause
            catch
            {
                return false;
            }
            // ReSharper restore EmptyGeneralCatchClause
        }

        // IsDirectory
        private bool IsDirectory(string path)
        {
            // Check for error "Illegal characters in path";
            // "%ac" and "#" are allowed (even "<>" are allowed)
            try
            {
                // Same rule for directories: any exception counts as "not a directory".
                return Directory.Exists(path);
            }
            // ReSharper disable EmptyGeneralCatchClause
            catch
            {
                return false;
            }
            // ReSharper restore EmptyGeneralCatchClause
        }

        // Intersects
        private bool Intersects(StringList extensions, string[] audioFileExtensions)
        {
            // Returns true at the first entry of extensions found in the array and false for an
            // empty list; Contains compares exactly, so both sides must already use the same case.
            foreach (string extension in extensions)
            {
                if (audioFileExtensions.Contains(extension))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion - Misc -

        #region - CallServer -

        // CallServer
        private void CallServer(
            string verb,
            bool displayAnswer = false,
            ArgumentList options = null,
            int timeoutSeconds = 60) 
        {
            // Sends the verb with all of m_Items as arguments, together with the handle of the
            // shell window that invoked the command, taken from CurrentInvokeCommandInfo; by
            // default no answer is displayed, no options are sent and the timeout is 60 seconds.
            AtlasClient.CallServer(CurrentInvokeCommandInfo.WindowHandle, verb, m_Items, displayAnswer, options, timeoutSeconds);
        }

         // CallServer
        private void CallServer(
            string verb,
            IEnumerable<string> arguments,
            bool displayAnswer = false,
            ArgumentList options = null,
            int timeoutSeconds = 60)
        {
            // Same call with caller-supplied arguments in place of m_Items; String Hunter, the
            // Analyze handlers and the duplicate-cleaning handlers use it to send their own lists.
            AtlasClient.CallServer(CurrentInvokeCommandInfo.WindowHandle, verb, arguments, displayAnswer, options, timeoutSeconds);
        }

        #endregion - CallServer -

        #endregion -- Interface --
    }
}
