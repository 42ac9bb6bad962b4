/*
 * Drives the context-menu extension end to end under xUnit. Each test instance builds a fresh
 * folder with two files and two subfolders, right-clicks a selection through the helpers, and
 * checks either the menu's entries or the command line that reached the server executable, read
 * back from the log that executable appends to beside itself. The constructor redirects
 * application data before anything else, so Log.txt and Language.txt land in a per-run folder, and
 * it clears the server log so Click reads only the call it caused. The helpers build on one
 * another: RightClick initializes and queries, Entries reaches the drop-down, and Click performs
 * an entry and reads the log back.
 */
using GalvoNex.DotNetExtensions;
using GalvoNex.MightyDesktopExplorerExtension;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GalvoNex.Tests
{
    // Each test joins the extension as Explorer does: Initialize with the selection,
    // QueryContextMenu on a right-click, then a click on an entry, which the real AtlasClient hands
    // to the stand-in AtlasServer.exe; its log shows the call.
    public class MightyDesktopExplorerExtensionTests : IDisposable
    {
        /// <summary>
        /// A GUID-named temp folder per test instance, so instances do not share files; Dispose
        /// deletes it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "MightyDesktopTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The server appends each call it receives to this file, in the same folder as the
        /// executable that CallServer starts.
        /// </summary>
        private readonly string serverLog = Path.Combine(Path.GetDirectoryName(AtlasClient.ServerPathName), "AtlasServer.log");
        /// <summary>
        /// Its handle is what QueryContextMenu records and what reaches the server as /Owner.
        /// </summary>
        private readonly Form explorerWindow = new Form();
        private readonly MightyDesktopExplorerExtension.MightyDesktopExplorerExtension extension = new MightyDesktopExplorerExtension.MightyDesktopExplorerExtension();

        public MightyDesktopExplorerExtensionTests()
        {
            // This must come first, because touching TestAppData runs its static constructor,
            // which moves application data before any AppDataDirectory lookup.
            TestAppData.Use();
            Directory.CreateDirectory(Path.Combine(folder, "d1"));
            Directory.CreateDirectory(Path.Combine(folder, "d2"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "b.txt"), "b");
            // Clearing the log means Click's last line is this test's call, and it lets the
            // start-failure test check that no call was logged at all.
            File.Delete(serverLog);
        }

        public void Dispose()
        {
            explorerWindow.Dispose();
            // The delete is recursive, since tests add files and folders beneath the test folder.
            Directory.Delete(folder, true);
        }

        #region Helpers

        // RightClick: items are names in the test folder, or drive roots.
        private ContextMenuStrip RightClick(string items)
        {
            // Items that contain a colon, such as "C:\" or "D:", are passed as they stand; the
            // others are joined to the test folder, so "a.txt b.txt" selects two files there.
            // Passing null as the folder makes this the selection case.
            extension.Initialize(null, items.Split(' ').Select(i => i.Contains(':') ? i : Path.Combine(folder, i)));
            return extension.QueryContextMenu(explorerWindow.Handle);
        }

        private static ToolStripItemCollection Entries(ContextMenuStrip menu)
        {
            // The entries sit in the drop-down of the menu's first top item, which is the item
            // whose text and image the first test checks.
            return ((ToolStripMenuItem)menu.Items[0]).DropDownItems;
        }

        // Click: the call that reached AtlasServer, with the test folder shown as "~".
        private string Click(string entry, string items)
        {
            // The indexer finds an entry by its Name. The next line reads the log at once, so the
            // entry's call must have finished by the time PerformClick returns.
            Entries(RightClick(items))[entry].PerformClick();
            string line = File.ReadAllLines(serverLog).Last();
            // Padding both sides with a space makes the match end at the handle's last digit, so
            // handle 12 cannot match "/Owner:123".
            Assert.Contains(" /Owner:" + explorerWindow.Handle + " ", line + " ");
            // Removing the owner option and writing ~ for the folder makes the expected calls
            // independent of handle and temp path. For example, "Trash /Owner:5
            // /tmp/MightyDesktopTestsX/a.txt" becomes "Trash ~/a.txt".
            return line.Replace(" /Owner:" + explorerWindow.Handle, "").Replace(folder, "~");
        }

        #endregion

        #region The menu

        [Fact]
        public void MenuIsOfferedForASelectionOrABackgroundOnlyWhileTheServerExists()
        {
            ContextMenuStrip menu = RightClick("a.txt");
            // The menu for a selection has a top item with both text and an image, and its
            // drop-down holds the entries.
            Assert.Equal("Mighty Desktop", menu.Items[0].Text);
            Assert.NotNull(menu.Items[0].Image);

            // A background click passes a folder and no items, and the folder-only cleaning entry
            // appears.
            extension.Initialize(folder, new string[0]);
            Assert.Contains("CleanDuplicatesInFolder", Entries(extension.QueryContextMenu(explorerWindow.Handle)).Cast<ToolStripItem>().Select(i => i.Name));

            // With neither a folder nor items there is nothing to act on, so QueryContextMenu
            // returns null.
            extension.Initialize(null, new string[0]);
            Assert.Null(extension.QueryContextMenu(explorerWindow.Handle));

            // Hiding the server executable must also withdraw the menu. The finally block moves it
            // back so later tests still find it.
            File.Move(AtlasClient.ServerPathName, AtlasClient.ServerPathName + ".away");
            try
            {
                Assert.Null(RightClick("a.txt"));
            }
            finally
            {
                File.Move(AtlasClient.ServerPathName + ".away", AtlasClient.ServerPathName);
            }
        }

        [Fact]
        public void MenuIsRebuiltOnEachRightClick()
        {
            ContextMenuStrip first = RightClick("a.txt");
            ContextMenuStrip second = RightClick("d1");

            // Querying again disposes the previous menu, so a caller must not keep using an
            // earlier ContextMenuStrip after the next right-click.
            Assert.True(first.IsDisposed);
            Assert.False(second.IsDisposed);
            Assert.Contains("AnalyzeFolder", Entries(second).Cast<ToolStripItem>().Select(i => i.Name));
        }

        /// <summary>
        /// Each row lists the entries' Names in order, with '-' for a separator. One file, two
        /// files, one folder, two folders and a drive root each give a different set; for example,
        /// ViewBinary appears only for the single file, ScanForOpenFiles only for single items, and
        /// Eject only for the root.
        /// </summary>
        [Theory]
        [InlineData("a.txt", "ChangeCaseToTitleCase CompareToAnotherFile ReplaceDots ReplaceDashes CopyMove Rename ViewBinary Scan Concat PlaceInOwnFolder MoveUp Truncate TruncateDuplicatesOfSeries TrashEmpty Stamp VerifyIntegrity AddToQuickItems AddToFileProtector Trash Delete ScanForOpenFiles - UndoLastFileOps RedoLastFileOps")]
        [InlineData("a.txt b.txt", "ChangeCaseToTitleCase Compare ReplaceDots ReplaceDashes CopyMove Rename Scan Concat PlaceInOwnFolder MoveUp Truncate TrashEmpty Stamp VerifyIntegrity AddToQuickItems AddToFileProtector Trash Delete - UndoLastFileOps RedoLastFileOps")]
        [InlineData("d1", "ChangeCaseToTitleCase ReplaceDots ReplaceDashes StringHunterInsideFolder CopyMove Rename Scan Concat Unwrap MoveUp AnalyzeFolder AnalyzeBiggestFiles ListFolder CleanDuplicatesInFolder CleanDuplicatesOfAnotherFolder Truncate TruncateDuplicatesOfSeries TrashEmpty Stamp AddToQuickItems Trash Delete ScanForOpenFiles - UndoLastFileOps RedoLastFileOps")]
        [InlineData("d1 d2", "ChangeCaseToTitleCase ReplaceDots ReplaceDashes StringHunterInsideFolder CopyMove Rename Scan Concat Unwrap MoveUp CleanDuplicatesLookingUp Truncate TrashEmpty Stamp AddToQuickItems Trash Delete - UndoLastFileOps RedoLastFileOps")]
        [InlineData("C:\\", "CopyMove Rename Scan Concat PlaceInOwnFolder Truncate TruncateDuplicatesOfSeries TrashEmpty OpenCommandShell Explore EmptyTrashBin Stamp AddToQuickItems AddToFileProtector ScanForOpenFiles - Eject UndoLastFileOps RedoLastFileOps")]
        public void EntriesFitTheSelection(string items, string entries)
        {
            // Joining the names with spaces checks their order and count as well as which ones are
            // present.
            Assert.Equal(entries, string.Join(" ", Entries(RightClick(items)).Cast<ToolStripItem>().Select(i => (i is ToolStripSeparator) ? "-" : i.Name)));
        }

        [Fact]
        public void LanguageSwitchShowsTranslatedTextsOnTheNextRightClick()
        {
            string table = Path.Combine(ApplicationHelper.AppDataDirectory, "Language.txt");
            string flag = Path.Combine(ApplicationHelper.AppDataDirectory, "FlagLanguageSwitched");
            try
            {
                // With no table, the entry shows its English text.
                Assert.Equal("Trash", Entries(RightClick("a.txt"))["Trash"].Text);

                File.WriteAllText(table, "Rename\tUmbenennen\nTrash|V\tPapierkorb\n");
                // The flag file makes the next right-click reload the table; the test expects the
                // file to be deleted once that has happened.
                File.WriteAllText(flag, "");
                ContextMenuStrip menu = RightClick("a.txt");

                // The translated word comes back with an ellipsis added, so the table key for
                // Rename holds only the bare word.
                Assert.Equal("Umbenennen…", Entries(menu)["Rename"].Text);
                // The key "Trash|V" in the table is what the Trash entry's text is looked up by.
                Assert.Equal("Papierkorb", Entries(menu)["Trash"].Text);
                Assert.False(File.Exists(flag));
            }
            finally
            {
                // Deleting the file alone is not enough, because the loaded table stays cached
                // until ProgramLanguageWasChanged clears it for later tests.
                File.Delete(table);
                Translator.ProgramLanguageWasChanged();
            }
        }

        #endregion

        #region Entries that call AtlasServer

        // With no modifier key held; verbs and options as the companion tool takes them.
        [Theory]
        [InlineData("ChangeCaseToTitleCase", "a.txt", "TitleCase ~/a.txt")]
        [InlineData("Compare", "a.txt b.txt", "Compare ~/a.txt ~/b.txt")]
        [InlineData("ReplaceDots", "a.txt", "ReplaceDots ~/a.txt")]
        [InlineData("ReplaceDashes", "d1", "ReplaceDashes ~/d1")]
        [InlineData("CopyMove", "a.txt b.txt", "CopyMove ~/a.txt ~/b.txt")]
        [InlineData("Concat", "a.txt", "Concat ~/a.txt")]
        [InlineData("PlaceInOwnFolder", "a.txt", "PlaceInOwnFolder ~/a.txt")]
        [InlineData("Unwrap", "d1", "Unwrap ~/d1")]
        [InlineData("MoveUp", "a.txt", "MoveUp ~/a.txt")]
        [InlineData("EmptyTrashBin", "D:", "EmptyTrashBin D:")]
        [InlineData("VerifyIntegrity", "a.txt b.txt", "VerifyIntegrity ~/a.txt ~/b.txt")]
        [InlineData("Trash", "a.txt", "Trash ~/a.txt")]
        [InlineData("ScanForOpenFiles", "a.txt", "ScanForOpenFiles ~/a.txt")]
        [InlineData("UndoLastFileOps", "a.txt", "UndoLastFileOps ~/a.txt")]
        [InlineData("RedoLastFileOps", "a.txt", "RedoLastFileOps ~/a.txt")]
        [InlineData("Rename", "a.txt", "Rename /D ~/a.txt")]
        [InlineData("ViewBinary", "a.txt", "ViewBinary ~/a.txt")]
        [InlineData("Scan", "a.txt", "Scan /StayBefore ~/a.txt")]
        [InlineData("TruncateDuplicatesOfSeries", "d1", "TruncateDuplicates ~/d1")]
        [InlineData("TrashEmpty", "d1", "TrashEmpty ~/d1")]
        [InlineData("Eject", "D:", "Eject D:")]
        [InlineData("Stamp", "a.txt", "Stamp /D ~/a.txt")]
        [InlineData("AddToQuickItems", "d1", "AddToQuickItems ~/d1")]
        [InlineData("AddToFileProtector", "a.txt b.txt", "Protect /Stay ~/a.txt ~/b.txt")]
        [InlineData("Delete", "a.txt", "Delete ~/a.txt")]
        [InlineData("StringHunterInsideFolder", "d1 d2", "StringHunter ~/d1+~/d2")]
        [InlineData("AnalyzeFolder", "d1", "Analyze ~/d1")]
        [InlineData("AnalyzeBiggestFiles", "d1", "Analyze BiggestFiles ~/d1")]
        [InlineData("ListFolder", "d1", "Analyze Listing ~/d1")]
        [InlineData("CleanDuplicatesOfAnotherFolder", "d1", "CleanDuplicates /S /StayBefore ~/d1 \" \" \" \" CompareContent:True CompareName:False")]
        public void EntryHandsTheSelectionToAtlasServer(string entry, string items, string call)
        {
            // Each row maps an entry Name to the verb, options and argument layout the server
            // receives, and several differ from the Name. ChangeCaseToTitleCase sends TitleCase,
            // and StringHunterInsideFolder joins both folders with '+' into one argument. A
            // one-blank argument is logged quoted, as " ".
            Assert.Equal(call, Click(entry, items));
        }

        // The answer of these is shown in a message box, which a timer closes here.
        [Theory]
        [InlineData("Truncate", "a.txt", "Truncate ~/a.txt")]
        [InlineData("CleanDuplicatesInFolder", "d1", "Command CleanDuplicates FolderToClean:~/d1 LookupFolder: FilterExpression: IntoDepth:True Verbose:False")]
        [InlineData("CleanDuplicatesLookingUp", "d1 d2", "Command CleanDuplicates FolderToClean:~/d1 LookupFolder:~/d2 FilterExpression: IntoDepth:True Verbose:False")]
        public void EntryShowsTheAnswerOfAtlasServer(string entry, string items, string call)
        {
            string shown = null;
            // The Windows Forms timer ticks through this thread's message loop, which the modal
            // answer box keeps running, so a tick can find the box and close it while Click is
            // still waiting.
            using (var timer = new Timer())
            {
                timer.Interval = 200;
                timer.Tick += (sender, e) =>
                {
                    // The box is found by its caption among the open forms; until it appears, each
                    // tick returns and waits 200 ms for the next.
                    Form answer = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Mighty Desktop");
                    if (answer == null) { return; }
                    shown = answer.Text;
                    answer.Close();
                };
                timer.Start();

                Assert.Equal(call, Click(entry, items));
            }
            // This proves the answer box really appeared; without this check, the comparison of
            // calls alone would pass even if no answer were shown.
            Assert.Equal("Mighty Desktop", shown);
        }

        [Fact]
        public void ServerThatCannotStartIsLoggedNotThrown()
        {
            ContextMenuStrip menu = RightClick("a.txt");
            // The menu is built first, while the server still exists, so it is the click that
            // meets the missing executable.
            File.Move(AtlasClient.ServerPathName, AtlasClient.ServerPathName + ".away");
            try
            {
                // Anything escaping PerformClick fails the test; CallServer's catch has to take
                // the start failure.
                Entries(menu)["Trash"].PerformClick();
            }
            finally
            {
                File.Move(AtlasClient.ServerPathName + ".away", AtlasClient.ServerPathName);
            }

            // A missing server log shows nothing ran, and the exception went to Log.txt in the
            // redirected application data instead.
            Assert.False(File.Exists(serverLog));
            Assert.Contains("Exception", File.ReadAllText(Path.Combine(ApplicationHelper.AppDataDirectory, "Log.txt")));
        }

        #endregion

        #region Entries that start Windows programs

        // cmd.exe and explorer.exe are the stand-ins in stubs/, found on PATH.
        [Theory]
        [InlineData("OpenCommandShell", "C:/work", "cmd.exe.log", "/K cd /d C:/work")]
        [InlineData("OpenCommandShell", "C:/work/f.txt", "cmd.exe.log", "/K cd /d C:/work")]
        [InlineData("Explore", "C:/work", "explorer.exe.log", "C:/work")]
        [InlineData("Explore", "C:/work/f.txt", "explorer.exe.log", "/e,/select,C:/work/f.txt")]
        public void EntryStartsAWindowsProgramWithThePath(string entry, string item, string log, string call)
        {
            // Walks up from the test binaries to the first ancestor that holds a stubs folder,
            // where the programs found on PATH write their logs.
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(stubs, "stubs"))) { stubs = Path.GetDirectoryName(stubs); }
            stubs = Path.Combine(stubs, "stubs");
            // Clearing the log lets the wait below tell this call's output from that of an earlier
            // run.
            File.Delete(Path.Combine(stubs, log));

            string path = Environment.GetEnvironmentVariable("PATH");
            string directory = Environment.CurrentDirectory;
            // Putting stubs first on PATH makes cmd.exe and explorer.exe resolve there. Both PATH
            // and the working directory are restored in finally.
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
            Environment.CurrentDirectory = folder;
            try
            {
                Directory.CreateDirectory("C:/work");
                File.WriteAllText("C:/work/f.txt", "f");
                Entries(RightClick(item))[entry].PerformClick();

                // The log may appear only after PerformClick returns, so this polls up to 50 times
                // at 100 ms, about five seconds in all.
                for (int i = 0; (i < 50) && !File.Exists(Path.Combine(stubs, log)); i++) { System.Threading.Thread.Sleep(100); }
                // Per the rows, a folder is passed on as is, while for a file cmd gets its folder
                // and explorer gets /e,/select with the file.
                Assert.Equal(call, File.ReadAllLines(Path.Combine(stubs, log)).Last());
            }
            finally
            {
                Environment.CurrentDirectory = directory;
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        #endregion
    }
}
