// Reads "name = value" lines, value a C string, a number or an identifier, with // remarks,
// and prints each name with its value; bad input prints where it is and exits with 1.
using GalvoNex.DotNetExtensions;
using System;
using System.Globalization;
using System.IO;

namespace TextParserExample
{
	public static class Program
	{
		// Main
		public static int Main(string[] args)
		{
			var parser = new TextParser(File.ReadAllText(args[0]), "//");
			parser.PathName = args[0];

			try
			{
				while (parser.SkipWhiteSpace())
				{
					string name = parser.Identifier();
					parser.Symbol("=");
					parser.SkipWhiteSpace();

					string value;
					char ch = parser.PeekChar;
					if (ch == '"') value = parser.String();
					else if (char.IsDigit(ch) || ch == '-' || ch == '+' || ch == '.')
						value = parser.Decimal().ToString(CultureInfo.InvariantCulture);
					else value = parser.Identifier();

					// One setting a line: nothing but a remark may follow the value.
					int lineNumber = parser.LineNumber;
					if (parser.SkipWhiteSpace() && parser.LineNumber == lineNumber)
						parser.Exception("End of line expected");

					Console.WriteLine(name + " = " + value);
				}
			}
			catch (ParseException ex)
			{
				Console.Error.WriteLine(ex.Message);
				return 1;
			}

			return 0;
		}
	}
}
