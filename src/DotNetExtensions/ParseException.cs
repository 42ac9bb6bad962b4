/*
 * Describes a parse failure. The message is built through a translatable "Ln {0} Col {1}: {2}"
 * format, and the text and positions stay readable as properties. Each extra argument is stored in
 * Data under its name.
 */
using System;

namespace GalvoNex.DotNetExtensions
{
	// Thrown by TextParser; tells where (line and column) and what went wrong.
	public class ParseException : Exception
	{
		public ParseException(string text, int pos, int lineNumber, int columnNumber, string message,
			params Argument[] arguments)
			: this(text, pos, lineNumber, columnNumber, message, null, arguments)
		{
		}

		public ParseException(string text, int pos, int lineNumber, int columnNumber, string message,
			Exception innerException, params Argument[] arguments)
			: base(Translator.T("Ln {0} Col {1}: {2}", lineNumber, columnNumber, message), innerException)
		{
			Text = text;
			Pos = pos;
			LineNumber = lineNumber;
			ColumnNumber = columnNumber;

			// An argument whose name repeats an earlier one overwrites that earlier entry in Data.
			foreach (Argument argument in arguments)
			{
				Data[argument.Name] = argument.Value;
			}
		}

		public string Text { get; private set; }
		public int Pos { get; private set; }
		public int LineNumber { get; private set; }
		public int ColumnNumber { get; private set; }
	}
}
