using GalvoNex.DotNetExtensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GalvoNex.MightyDesktopExplorerExtension
{
    /// <summary>
    /// Client of the companion tool, AtlasServer.exe, which does the work of the menu's entries.
    /// </summary>
    public static class AtlasClient
    {
        #region -- Interface --

        /// <summary>
        /// The companion tool's executable, beside the extension's own assembly.
        /// </summary>
        public static string ServerPathName
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(AtlasClient).Assembly.Location), "AtlasServer.exe"); }
        }

        // CallServer
        public static void CallServer(
            IntPtr ownerWindow,
            string verb,
            IEnumerable<string> arguments,
            bool displayAnswer,
            ArgumentList options,
            int timeoutSeconds)
        {
            // Command line: the verb, /Owner:<window>, each option as /Name or /Name:Value, then
            // each argument quoted.
            var commandLine = new StringBuilder(verb + " /Owner:" + ownerWindow);
            foreach (Argument option in options ?? new ArgumentList())
            {
                commandLine.Append(" /" + option.Name + ((option.Value == null) ? "" : ":" + option.Value));
            }
            foreach (string argument in arguments)
            {
                commandLine.Append(" " + argument.QuoteDos());
            }

            try
            {
                var startInfo = new ProcessStartInfo(ServerPathName, commandLine.ToString());
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.CreateNoWindow = true;

                using (Process process = Process.Start(startInfo))
                {
                    Task<string> answer = process.StandardOutput.ReadToEndAsync();
                    if (!process.WaitForExit(timeoutSeconds * 1000))
                    {
                        Log.Info("AtlasServer did not end within " + timeoutSeconds + " seconds: " + commandLine);
                        return;
                    }

                    if (displayAnswer && answer.Result.IsVisible())
                    {
                        MessageBox.Show(new OwnerWindow(ownerWindow), answer.Result.Trim(), "Mighty Desktop");
                    }
                }
            }
            // ReSharper disable CatchAllClause
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            // ReSharper restore CatchAllClause
        }

        #endregion -- Interface --

        #region -- Implementation --

        /// <summary>
        /// The window, often of another process, that owns the answer's message box.
        /// </summary>
        private class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                this.Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }

        #endregion -- Implementation --
    }
}
