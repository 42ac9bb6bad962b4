using System.IO;

namespace GalvoNex.DotNetExtensions
{
	public static class Paths
	{
		// Lower case with the dot, as Path.GetExtension(...).ToLower() gives.
		public static readonly string[] AudioFileExtensions =
		{
			".aac", ".aif", ".aiff", ".ape", ".flac", ".m4a", ".mid", ".mp3", ".ogg", ".opus", ".wav", ".wma"
		};

		public static readonly string[] VideoFileExtensions =
		{
			".3gp", ".avi", ".flv", ".m4v", ".mkv", ".mov", ".mp4", ".mpeg", ".mpg", ".ts", ".vob", ".webm", ".wmv"
		};

		// GetDirectory: the folder that holds pathName.
		public static string GetDirectory(string pathName)
		{
			return Path.GetDirectoryName(pathName);
		}
	}
}
