/*
 * Pins down TextParser's reading rules with small literal texts: whitespace and remarks, passages
 * and words, identifiers, the quoted-string dialects, numbers, error reports, saved positions and
 * the translation of messages. Each test builds its own parser and traces positions, lines and
 * columns one step at a time, so a failing assertion points at a single reading step. Lines are
 * counted from 1 and columns from 0, as the expected numbers show.
 */
using GalvoNex.DotNetExtensions;
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace GalvoNex.Tests
{
	public class TextParserTests
	{
		public TextParserTests()
		{
			// Forces TestAppData's static constructor to run before any test reaches the
			// application data folder, where the translator test writes Language.txt.
			TestAppData.Use();
		}

		#region Skipping white space

		[Fact]
		public void SkipWhiteSpaceSkipsRemarksAndKeepsLineAndColumn()
		{
			var parser = new TextParser("  // one\n /* two\nthree */ x", "//", "/*", "*/");

			Assert.True(parser.SkipWhiteSpace());
			Assert.Equal('x', parser.PeekChar);
			Assert.Equal(3, parser.LineNumber);
			Assert.Equal(9, parser.ColumnNumber);
		}

		[Fact]
		public void SkipWhiteSpaceLetsAnUnclosedRemarkDangleToTheEnd()
		{
			// Returns false whenever only remarks are left, whether a block remark never closes or
			// a line remark runs to the end.
			Assert.False(new TextParser(" /* never closed\n x", "//", "/*", "*/").SkipWhiteSpace());
			Assert.False(new TextParser("  // only a remark", "//").SkipWhiteSpace());
		}

		#endregion

		#region Passages, symbols and words

		[Fact]
		public void ReadPassageSkipsStopStringsAndCountsTheirLines()
		{
			var parser = new TextParser("a\nb\nc");

			Assert.Equal("a", parser.ReadPassage("\n"));
			Assert.Equal("b", parser.ReadPassage("\n"));
			Assert.Equal(3, parser.LineNumber);
			Assert.Equal(0, parser.ColumnNumber);
			Assert.Equal("c", parser.ReadPassage("\n"));
			Assert.True(parser.IsAtEnd);
		}

		[Fact]
		public void PassagesLookAheadReadUntilOrFailWithoutMoving()
		{
			var parser = new TextParser("key: value; rest");

			Assert.Equal("key", parser.GetPassage(":", ";"));
			// GetPassage only looks ahead and ends at ':', which comes before ';'; Pos stays 0.
			Assert.Equal(0, parser.Pos);
			// This one moves the cursor to just before the stop and leaves ':' unread, at Pos 3,
			// as the failed OptionalPassage(";") then confirms.
			Assert.Equal("key", parser.ReadPassageUntilStopStrings(":"));
			Assert.True(parser.CheckForChar(':'));
			Assert.False(parser.OptionalPassage(";"));
			Assert.Equal(3, parser.Pos);
			Assert.True(parser.OptionalPassage(":"));
			// The blank after ':' is dropped and the ';' is consumed too.
			Assert.Equal("value", parser.ReadPassageWithoutBlanksAndSkipStop(";"));
			// Passage("REST") fails at " rest", yet Symbol with OrdinalIgnoreCase reads it to the
			// end.
			Assert.Throws<ParseException>(() => parser.Passage("REST"));
			parser.Symbol("REST", StringComparison.OrdinalIgnoreCase);
			Assert.True(parser.IsAtEnd);
		}

		[Fact]
		public void ReadPassageWithoutBlanksAndSkipStopReadsAListItemByItem()
		{
			var parser = new TextParser("  a; b;c");

			// Leading blanks are skipped, and the last item needs no stop: "c" ends at the end of
			// the text.
			Assert.Equal("a", parser.ReadPassageWithoutBlanksAndSkipStop(";"));
			Assert.Equal("b", parser.ReadPassageWithoutBlanksAndSkipStop(";"));
			Assert.Equal("c", parser.ReadPassageWithoutBlanksAndSkipStop(";"));
			Assert.True(parser.IsAtEnd);
		}

		[Fact]
		public void WordsMustEndAtAStopCharacter()
		{
			var parser = new TextParser("foobar in int");

			// "foo" is followed by 'b', not a stop character, so Word refuses it; the test sets
			// Pos back to 0 before going on.
			Assert.Throws<ParseException>(() => parser.Word("foo"));
			parser.Pos = 0;
			Assert.True(parser.CheckForWords(StringComparison.CurrentCulture, char.IsWhiteSpace, "foobar", "in"));
			Assert.Equal(0, parser.Pos);
			// Words must follow one another from the cursor: the check fails because "in" comes
			// after foobar, not "int".
			Assert.False(parser.CheckForWords(StringComparison.CurrentCulture, char.IsWhiteSpace, "foobar", "int"));
			Assert.Equal("foobar", parser.GetWord());
			parser.Word("foobar");
			// OptionalWord("int") fails on "in"; OptionalIdentifier("in") takes it; the second
			// OptionalIdentifier("in") fails on "int" because 't' continues the identifier; then
			// OptionalWord("int") succeeds.
			Assert.False(parser.OptionalWord("int"));
			Assert.True(parser.OptionalIdentifier("in"));
			Assert.False(parser.OptionalIdentifier("in"));
			Assert.True(parser.OptionalWord("int"));
			// Calling the check with no words at all throws InvalidOperationException, not
			// ParseException.
			Assert.Throws<InvalidOperationException>(() => parser.CheckForWords(StringComparison.CurrentCulture, char.IsWhiteSpace));
		}

		[Fact]
		public void ReadRestOfLineStopsBeforeTheLineEnd()
		{
			var parser = new TextParser("first line\r\nsecond");

			// The line break is left unread, and with "\r\n" the cursor stops at '\r'.
			Assert.Equal("first line", parser.ReadRestOfLine());
			Assert.Equal('\r', parser.PeekChar);
		}

		#endregion

		#region Identifiers

		[Fact]
		public void IdentifiersQualifiedNamespacedAndTypeNames()
		{
			var parser = new TextParser(" _a1 Outer.Inner x:Y.Z Dictionary<string, List<int?>> int? 1");

			Assert.Equal("_a1", parser.Identifier());
			Assert.Equal("Outer.Inner", parser.QualifiedIdentifier());
			// The name may carry a prefix before ':' as well as dots.
			Assert.Equal("x:Y.Z", parser.NamespacedQualifiedIdentifier());
			// Nested generic arguments are taken, including the blank after the comma, and so is a
			// trailing '?'.
			Assert.Equal("Dictionary<string, List<int?>>", parser.TypeName());
			Assert.Equal("int?", parser.TypeName());

			// "1" starts with a digit, so Identifier fails with this message and Letter fails on
			// it as well.
			ParseException ex = Assert.Throws<ParseException>(() => parser.Identifier());
			Assert.Contains("Letter or underscore expected", ex.Message);
			Assert.Throws<ParseException>(() => parser.Letter());
		}

		#endregion

		#region Literals

		[Fact]
		public void CStringsUnescapeAndReadNull()
		{
			// A verbatim literal, so the parser sees real backslash escapes; per the expected
			// value, \x before the closing quote gives a plain x.
			string text = @" ""a\""b\\c\n\t\x"" null ""open";
			var parser = new TextParser(text);

			Assert.Equal("a\"b\\c\n\tx", parser.String());
			// The bare word null reads as a null string.
			Assert.Null(parser.String());

			ParseException ex = Assert.Throws<ParseException>(() => parser.String());
			Assert.Contains("String not closed", ex.Message);
			// The error points at the opening quote of the unclosed string, which is the last
			// quote in the text.
			Assert.Equal(text.LastIndexOf('"'), ex.Pos);
		}

		[Fact]
		public void XamlStringsDecodeAmpersandSequences()
		{
			// Named entities and hex and decimal references are decoded: &#x41; gives A and &#66;
			// gives B.
			Assert.Equal("<>&\"AB", new TextParser("\"&lt;&gt;&amp;&quot;&#x41;&#66;\"").XamlString());
			// Each malformed form has its own message: an unknown name, a non-number after &#, a
			// bad decimal digit, and a missing closing quote.
			Assert.Contains("Invalid ampersand sequence", Assert.Throws<ParseException>(() => new TextParser("\"&bad;\"").XamlString()).Message);
			Assert.Contains("Invalid character specifier", Assert.Throws<ParseException>(() => new TextParser("\"&#zz;\"").XamlString()).Message);
			Assert.Contains("Invalid decimal character specifier", Assert.Throws<ParseException>(() => new TextParser("\"&#9z;\"").XamlString()).Message);
			Assert.Contains("XAML string not closed", Assert.Throws<ParseException>(() => new TextParser("\"ab").XamlString()).Message);
		}

		[Fact]
		public void CCharsReadEscapes()
		{
			var parser = new TextParser(@"'a' '\n' '\0' '\x41' '\u00e9' '\''");

			Assert.Equal('a', parser.CChar());
			Assert.Equal('\n', parser.CChar());
			Assert.Equal('\0', parser.CChar());
			Assert.Equal('A', parser.CChar());
			Assert.Equal('é', parser.CChar());
			Assert.Equal('\'', parser.CChar());
		}

		[Fact]
		public void DoubledQuoteStringsUnescapedDosCsvAndSql()
		{
			var parser = new TextParser("\"a\"\"b\" null " + "D:\\x".QuoteDos() + "  plain next");
			// A doubled quote stands for one quote, and unquoted null reads as null.
			Assert.Equal("a\"b", parser.UnescapedString());
			Assert.Null(parser.UnescapedString());
			// QuoteDos output reads back to the same path, and an unquoted DosString stops at the
			// blank, leaving it unread.
			Assert.Equal("D:\\x", parser.DosString());
			Assert.Equal("plain", parser.DosString());
			Assert.Equal(' ', parser.PeekChar);

			parser = new TextParser(" \"x;\"\"y\";b c ;\nnext");
			// A ';' inside quotes belongs to the field, while the ';' that ends the field is left
			// for Passage.
			Assert.Equal("x;\"y", parser.CsvString());
			parser.Passage(";");
			// An unquoted field keeps its inner blank but drops the one before ';'; an empty field
			// before a line break reads as "".
			Assert.Equal("b c", parser.CsvString());
			parser.Passage(";");
			Assert.Equal("", parser.CsvString());
			Assert.Equal('\n', parser.PeekChar);

			parser = new TextParser(" 'it''s' 'open");
			// SQL strings double the single quote, so 'it''s' reads as it's.
			Assert.Equal("it's", parser.SqlString());
			Assert.Contains("SQL string not closed", Assert.Throws<ParseException>(() => parser.SqlString()).Message);
		}

		[Fact]
		public void HtmlAttributeValuesQuotedUnquotedAndDecoded()
		{
			var parser = new TextParser("a='x y' b=\"&lt;p&gt;\" c=1>");
			parser.Symbol("a");
			parser.Symbol("=");
			Assert.Equal("x y", parser.HtmlAttributeValue());
			parser.Symbol("b");
			parser.Symbol("=");
			// The true argument asks for entities to be decoded, so &lt;p&gt; comes back as <p>.
			Assert.Equal("<p>", parser.HtmlAttributeValue(true));
			parser.Symbol("c");
			parser.Symbol("=");
			Assert.Equal("1", parser.HtmlAttributeValue());
			// An unquoted value ends before '>' and leaves it unread; in the next case it ends at
			// the end of the text.
			Assert.True(parser.CheckForChar('>'));

			parser = new TextParser("width=100");
			parser.Symbol("width");
			parser.Symbol("=");
			Assert.Equal("100", parser.HtmlAttributeValue());
			Assert.True(parser.IsAtEnd);

			parser = new TextParser("v=\"open");
			parser.Symbol("v");
			parser.Symbol("=");
			Assert.Contains("HTML attribute value not closed", Assert.Throws<ParseException>(() => parser.HtmlAttributeValue()).Message);
		}

		#endregion

		#region Numbers

		[Fact]
		public void IntAndLongTakeASignAtTheStartOnly()
		{
			var parser = new TextParser("12-3 -4 +9000000000-1");

			// A sign counts only at the start of a number, so "12-3" reads 12 then -3, and
			// "+9000000000-1" reads 9000000000 then -1.
			Assert.Equal(12, parser.Int());
			Assert.Equal(-3, parser.Int());
			Assert.Equal(-4, parser.Int());
			Assert.Equal(9000000000L, parser.Long());
			Assert.Equal(-1L, parser.Long());

			parser = new TextParser(" x");
			ParseException ex = Assert.Throws<ParseException>(() => parser.Int());
			Assert.Contains("Valid 'int' expected", ex.Message);
			// The reported position is that of x, 1, just past the leading blank.
			Assert.Equal(1, ex.Pos);
			// Eleven nines overflow int, and that is a parse error too.
			Assert.Throws<ParseException>(() => new TextParser("99999999999").Int());
		}

		[Fact]
		public void DecimalAndDoubleReadGroupsAndExponents()
		{
			var parser = new TextParser("-1'000.5 2e-3+ 1'000' 1.5E2 x");

			// Apostrophes group thousands, so -1'000.5 is -1000.5; 2e-3 is 0.002 and stops before
			// the '+'.
			Assert.Equal(-1000.5m, parser.Decimal());
			Assert.Equal(0.002m, parser.Decimal());
			parser.Passage("+");
			// The group separator after 1'000 is not taken as part of the number and stays unread.
			Assert.Equal(1000m, parser.Decimal());
			Assert.True(parser.CheckForChar('\''));
			parser.Passage("'");
			Assert.Equal(150.0, parser.Double());
			// x fits neither type, and both messages name the US format.
			Assert.Contains("Valid US 'Double' expected", Assert.Throws<ParseException>(() => parser.Double()).Message);
			Assert.Contains("Valid US 'Decimal' expected", Assert.Throws<ParseException>(() => parser.Decimal()).Message);

			// US format whatever the current culture, and Double hands a trailing group separator back too.
			InCulture("de-DE", () =>
			{
				parser = new TextParser("1.5 2'000.25'");
				Assert.Equal(1.5m, parser.Decimal());
				Assert.Equal(2000.25, parser.Double());
				Assert.True(parser.CheckForChar('\''));
			});
		}

		[Fact]
		public void BinaryAndHexLeaveTheEndingCharacterUnread()
		{
			var parser = new TextParser("101; 1f;\nx");

			// 101 in base 2 is 5 and 1f in base 16 is 31; each stops at ';' without consuming it.
			Assert.Equal(5m, parser.Binary());
			parser.Symbol(";");
			Assert.Equal(31m, parser.Hex());
			parser.Symbol(";");
			// The line count shows nothing was read past the second ';', and what follows is not
			// read as a hex or a binary number.
			Assert.Equal(1, parser.LineNumber);
			Assert.Throws<ParseException>(() => parser.Hex());
			Assert.Throws<ParseException>(() => parser.Binary());

			// A delimiter that is also the group separator ends the number and stays unread.
			InCulture("en-US", () =>
			{
				parser = new TextParser("1,01, f,f,");
				// Within the digits ',' groups, so 1,01 is binary 101, that is 5, and f,f is ff,
				// that is 255; only the ',' with no digit after it is left for Symbol.
				Assert.Equal(5m, parser.Binary());
				parser.Symbol(",");
				Assert.Equal(255m, parser.Hex());
				parser.Symbol(",");
			});
		}

		// InCulture
		private static void InCulture(string name, Action action)
		{
			// The previous culture is restored in finally, so a failing assertion inside does not
			// change the culture for later tests.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(name);
			try { action(); }
			finally { CultureInfo.CurrentCulture = culture; }
		}

		#endregion

		#region Errors

		[Fact]
		public void ExceptionsTellWhereAndTheSource()
		{
			var parser = new TextParser("first\nab cd");
			parser.Source = "Settings";
			parser.PathName = "/tmp/settings.txt";
			parser.ReadPassage("\n");
			parser.Passage("ab ");

			// Cursor shows the current line with --> marking the reading point.
			Assert.Equal("ab -->cd", parser.Cursor);
			// ToString puts Source first, then the line and column.
			Assert.Equal("Settings Ln 2 Col 3: ab -->cd", parser.ToString());

			ParseException ex = Assert.Throws<ParseException>(() => parser.Exception("Bad {0}", "cd"));
			Assert.Equal("Ln 2 Col 3: Bad cd (Source: Settings)", ex.Message);
			Assert.Equal(2, ex.LineNumber);
			Assert.Equal(3, ex.ColumnNumber);
			// Pos counts over the whole text: the 6 characters of "first\n" plus 3 gives 9.
			Assert.Equal(9, ex.Pos);
			Assert.Equal("Settings", ex.Data["Source"]);
			// Both Source and PathName go into Data, while the message names only Source as long
			// as one is set.
			Assert.Equal("/tmp/settings.txt", ex.Data["PathName"]);

			ex = Assert.Throws<ParseException>(() => parser.ExceptionU("As is", new Argument("Key", "Value")));
			// The extra argument and Source both land in Data.
			Assert.Equal("Value", ex.Data["Key"]);
			Assert.Equal("Settings", ex.Data["Source"]);

			parser.Source = null;
			ex = Assert.Throws<ParseException>(() => parser.AssertAtEnd());
			// With no Source set, the message names the file through PathName instead.
			Assert.Equal("Ln 2 Col 3: Expected end of input (Source: File \"/tmp/settings.txt\")", ex.Message);
		}

		[Fact]
		public void ExceptionWrappingAnotherKeepsTheSourceInTheNewOne()
		{
			var parser = new TextParser("x");
			parser.Source = "Settings";
			var inner = new IOException("Disk");
			inner.Data.Add("Source", "Disk");

			// Wrapping leaves the inner exception unchanged, its own Source entry included, while
			// the new exception gets the parser's Source and the extra argument.
			ParseException ex = Assert.Throws<ParseException>(() => parser.Exception(inner, new Argument("Step", "Load")));

			Assert.Same(inner, ex.InnerException);
			Assert.Equal("Settings", ex.Data["Source"]);
			Assert.Equal("Load", ex.Data["Step"]);
			Assert.Equal("Disk", inner.Data["Source"]);
		}

		[Fact]
		public void AssertAtEndAndNotAtEnd()
		{
			var parser = new TextParser("x");

			parser.AssertNotAtEnd();
			Assert.Contains("Expected end of input", Assert.Throws<ParseException>(() => parser.AssertAtEnd()).Message);
			// Once the only character is read the parser is at its end, so the two assertions swap
			// roles; AssertNotAtEnd accepts its own message.
			parser.ReadChar();
			parser.AssertAtEnd();
			Assert.Contains("Need more", Assert.Throws<ParseException>(() => parser.AssertNotAtEnd("Need more")).Message);
		}

		#endregion

		#region Reading position

		[Fact]
		public void LocationRestoresAndPosRecomputesLineAndColumn()
		{
			var parser = new TextParser("one\ntwo\nthree");
			TextParserLocation start = parser.Location;
			parser.ReadPassage("\n");
			parser.ReadPassage("\n");
			parser.ReadChar();
			Assert.Equal(3, parser.LineNumber);
			// CurrentLine gives the whole line, not only the part after the cursor.
			Assert.Equal("three", parser.CurrentLine);

			parser.Location = start;
			Assert.Equal(0, parser.Pos);
			Assert.Equal(1, parser.LineNumber);

			parser.Pos = 6;
			Assert.Equal(2, parser.LineNumber);
			Assert.Equal(2, parser.ColumnNumber);
			Assert.Equal(6, parser.ReadStart);
			// This property only looks ahead, and Pos stays 6.
			Assert.False(parser.IsAtEndIgnoringWhitespace);
			Assert.Equal(6, parser.Pos);
		}

		#endregion

		#region Translator

		[Fact]
		public void TranslatorUsesTheTableItsTagFallbackAndReloads()
		{
			string table = Path.Combine(ApplicationHelper.AppDataDirectory, "Language.txt");
			try
			{
				// Clears any cached table first, so the test starts in English whatever ran
				// before.
				Translator.ProgramLanguageWasChanged();
				Assert.Equal("Trash", "Trash|V".T());
				Assert.Equal("Passage \"x\" expected", Translator.T("Passage \"{0}\" expected", "x"));

				File.WriteAllText(table, "Trash|V\tPapierkorb\nPassage \"{0}\" expected\tPassage \"{0}\" erwartet\n");
				// A file written after the table was loaded is ignored until
				// ProgramLanguageWasChanged is called.
				Assert.Equal("Trash", "Trash|V".T());

				Translator.ProgramLanguageWasChanged();
				Assert.Equal("Papierkorb", "Trash|V".T());
				// ParseException messages go through the same table, so the translated format is
				// filled with y.
				Assert.Contains("Passage \"y\" erwartet", Assert.Throws<ParseException>(() => new TextParser("x").Passage("y")).Message);
			}
			finally
			{
				File.Delete(table);
				Translator.ProgramLanguageWasChanged();
			}
		}

		#endregion
	}
}
