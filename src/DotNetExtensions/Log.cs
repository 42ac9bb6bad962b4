/*
 * Both entry points append one line to Log.txt: local time in sortable form, a space, then the
 * message or the exception's full ToString text. The file is opened and closed on every call.
 */
using System;
using System.IO;

namespace GalvoNex.DotNetExtensions
{
	// Appends timestamped lines to Log.txt in ApplicationHelper.AppDataDirectory.
	public static class Log
	{
		// Info
		public static void Info(string message)
		{
			Write(message);
		}

		// Exception
		public static void Exception(Exception ex)
		{
			Write(ex.ToString());
		}

		// Write
		private static void Write(string text)
		{
			File.AppendAllText(Path.Combine(ApplicationHelper.AppDataDirectory, "Log.txt"),
				DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + Environment.NewLine);
		}
	}
}
