using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GalvoNex.DotNetExtensions
{
	// Translates the program's English texts through Language.txt in the application data
	// folder: one line a text, the English text, a tab, the translation. No file means English.
	public static class Translator
	{
		// T
		public static string T(this string text, params object[] arguments)
		{
			string translation;
			if (!Table.TryGetValue(text, out translation))
			{
				// "Trash|V" shows "Trash": the tag only tells texts of the same English apart.
				int tagStart = text.LastIndexOf('|');
				translation = (tagStart < 0) ? text : text.Substring(0, tagStart);
			}

			return (arguments.Length > 0) ? string.Format(translation, arguments) : translation;
		}

		// ProgramLanguageWasChanged: the next T reads the table again.
		public static void ProgramLanguageWasChanged()
		{
			table = null;
		}

		private static Dictionary<string, string> Table
		{
			get
			{
				if (table != null) return table;

				table = new Dictionary<string, string>();
				string pathName = Path.Combine(ApplicationHelper.AppDataDirectory, "Language.txt");
				if (File.Exists(pathName))
				{
					foreach (string line in File.ReadAllLines(pathName, Encoding.UTF8))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) table[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				}
				return table;
			}
		}

		private static Dictionary<string, string> table;
	}
}
