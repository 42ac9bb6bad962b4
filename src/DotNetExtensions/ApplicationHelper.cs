using System;
using System.IO;

namespace GalvoNex.DotNetExtensions
{
	public static class ApplicationHelper
	{
		// AppDataDirectory: the GalvoNex folder in the user's application data, created on first use.
		public static string AppDataDirectory
		{
			get
			{
				string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GalvoNex");
				Directory.CreateDirectory(directory);
				return directory;
			}
		}

		// Trace: on while a file named FlagTrace exists in AppDataDirectory.
		public static bool Trace
		{
			get { return File.Exists(Path.Combine(AppDataDirectory, "FlagTrace")); }
		}
	}
}
