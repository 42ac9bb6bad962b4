/*
 * Extension helpers on strings and chars: null and blank checks, bounded indexing and cutting, and
 * the drive-root test and quoting used when building command lines.
 */
namespace GalvoNex.DotNetExtensions
{
	public static class Strings
	{
		#region Null and blank

		// ToNonNullString
		public static string ToNonNullString(this string s)
		{
			return s ?? "";
		}

		// IsVisible: holds at least one non-blank character.
		public static bool IsVisible(this string s)
		{
			if (s == null) return false;

			foreach (char ch in s)
			{
				if (!char.IsWhiteSpace(ch)) return true;
			}
			return false;
		}

		// IsInvisible
		public static bool IsInvisible(this string s)
		{
			return !s.IsVisible();
		}

		#endregion

		#region Parts

		// Char: '\0' outside the text.
		public static char Char(this string s, int index)
		{
			// Any index below 0, or at or past Length, yields '\0'. For example, "ab".Char(2)
			// gives '\0'.
			return (index >= 0 && index < s.Length) ? s[index] : '\0';
		}

		// Clip
		public static string Clip(this string s, int maxLength)
		{
			// "abcd".Clip(2) gives "ab"; any maxLength of 4 or more returns s unchanged.
			return (s.Length > maxLength) ? s.Substring(0, maxLength) : s;
		}

		// RemoveStart
		public static string RemoveStart(this string s, string prefix)
		{
			return s.StartsWith(prefix, System.StringComparison.Ordinal) ? s.Substring(prefix.Length) : s;
		}

		// Rest
		public static string Rest(this string s, int start)
		{
			// A start at or past the end gives the empty string. For example, "abc".Rest(5) gives
			// "".
			return (start < s.Length) ? s.Substring(start) : "";
		}

		// IsIdentifierChar
		public static bool IsIdentifierChar(this char ch)
		{
			return char.IsLetterOrDigit(ch) || ch == '_';
		}

		#endregion

		#region DOS

		// IsDosRoot: "C:" or "C:\"
		public static bool IsDosRoot(this string s)
		{
			// "c:" and "D:\" qualify; "C:/", "CD:" and "C:\x" do not.
			return (s.Length == 2 || (s.Length == 3 && s[2] == '\\')) && char.IsLetter(s[0]) && s[1] == ':';
		}

		// QuoteDos: the form TextParser.DosString reads back.
		public static string QuoteDos(this string s)
		{
			// Inner quotes are doubled, so a"b becomes "a""b".
			return "\"" + s.Replace("\"", "\"\"") + "\"";
		}

		#endregion
	}
}
