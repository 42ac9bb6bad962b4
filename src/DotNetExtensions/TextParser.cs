using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

namespace GalvoNex.DotNetExtensions
{
	// Read-only TextParser
	// Capabilities: parse passages, symbols, words, string, (printable) characters,
	// integers, decimal numbers (US format only), floating-point numbers (US format only),
	// identifiers, qualified identifiers (with dot notation), type-names, namespaced
	// qualified identifiers, C-style strings, CSV strings, DOS strings, HTML attribute
	// values (quoted or unquoted with optional decoding, SQL strings, line-by-line text,
	// unescaped strings, binary numbers with optional grouping,
	// hexadecimal numbers with optional grouping, whitespace and skipping
	// over end-of-line remarks and multi-line remarks and recognizing end of line and
	// end of source. Whole previous read passages returned, error locations computed
	// and reported. Last read position, or the position a error occurred, can be stored
	// to be returned after the parsing has ended to report an error knowing where it
	// occurred. Passages are recognized case insensitively or case sensitively with
	// case sensitive as default.
	//
	// To begin text parsing, create a TextParser instance, set the Text property, then
	// one by one, read passages from the text until IsAtEnd returns true. Errors can be
	// reported in an ParseException with the Exception() method.
	//
	public class TextParser
	{
		public TextParser()
		{
			lineRemark = "";
			multilineRemarkStart = "";
			multilineRemarkEnd = "";
		}

		public TextParser(string text, string lineRemark = null, string multilineRemarkStart = null, string multilineRemarkEnd = null)
		{
			Text = text;
			LineRemark = lineRemark;
			MultilineRemarkStart = multilineRemarkStart;
			MultilineRemarkEnd = multilineRemarkEnd;
		}

		public string Text
		{
			get { return text; }
			set
			{
				// Assigning the text resets every position field, so a parser can be reused for a
				// new text.
				text = value.ToNonNullString();
				length = text.Length;
				pos = 0;
				lineNumber = 1;
				linePos = 0;
				readStart = 0;
			}
		}

		public string LineRemark
		{
			get { return lineRemark; }
			set
			{
				// Blank remark markers are stored as "" so that SkipWhiteSpace can test the length
				// without null checks.
				if (value.IsInvisible()) { lineRemark = ""; return; }
				lineRemark = value;
			}
		}

		public string MultilineRemarkStart
		{
			get { return multilineRemarkStart; }
			set
			{
				if (value.IsInvisible()) { multilineRemarkStart = ""; return; }
				multilineRemarkStart = value;
			}
		}

		public string MultilineRemarkEnd
		{
			get { return multilineRemarkEnd; }
			set
			{
				if (value.IsInvisible()) { multilineRemarkEnd = ""; return; }
				multilineRemarkEnd = value;
			}
		}

		/// <summary>
		/// The source of the text for error messages. Overrides PathName
		/// when known.
		/// </summary>
		public string Source { get; set; }

		/// <summary>
		/// Full file path name of text. Not required when Source is known.
		/// </summary>
        public string PathName { get; set; }

        /// <summary>
        /// Understands the Source and PathName properties.
        /// When both are empty string is returned.
        /// </summary>
		public string KnownSource
		{
            get
            {
                if (Source.IsVisible()) return Source;

                if (PathName.IsVisible())
                    return Translator.T("File \"{0}\"", PathName);

                return "";
            }
		}

		#region Skipping white space

		public bool SkipWhiteSpace()
		{
			readStart = pos;
			while (pos < length)
			{
				// The first-character test rejects most positions before Substring allocates a
				// string, and the length check keeps Substring inside the text.
				if (lineRemark.Length > 0 &&
					text[pos] == lineRemark[0] &&
					pos + lineRemark.Length <= length &&
					text.Substring(pos, lineRemark.Length) == lineRemark)
				{
					// Skipping stops before '\r' or '\n', so the line end is handled by the
					// whitespace branch and lineNumber is counted there.
					pos += LineRemark.Length;
					while (pos < length)
					{
						char ch = text[pos];
						if (ch == '\r' || ch == '\n') break;
						pos++;
					}
				}
				else if (multilineRemarkStart.Length > 0 &&
					text[pos] == multilineRemarkStart[0] &&
					pos + multilineRemarkStart.Length <= length &&
					text.Substring(pos, multilineRemarkStart.Length) == multilineRemarkStart)
				{
					if (multilineRemarkEnd.Length > 0)
					{
						int foundPosition = text.IndexOf(multilineRemarkEnd, pos + multilineRemarkStart.Length);
						if (foundPosition == -1)
						{
							// Let it dangle

							pos = length;
							continue;
						}

						// Moving one character at a time counts the newlines inside the remark,
						// keeping lineNumber and linePos right after a multi-line remark.
						while (pos < foundPosition)
						{
							if (text[pos] == '\n')
							{
								lineNumber++;
								linePos = pos + 1;
							}
							pos++;
						}
						pos += multilineRemarkEnd.Length;
					}
					else
					{
						// Let it dangle to end of text

						pos = length;
					}
				}
				else
				{
					char ch = text[pos];
					if (!char.IsWhiteSpace(ch)) break;

					if (ch == '\n')
					{
						lineNumber++;
						linePos = pos + 1;
					}
					pos++;
				}
			}

			// True means readable text is left after whitespace and remarks.
			return pos < length;
		}
		#endregion

		#region Passage (anonymous word)

		public bool CheckForChar(char ch)
		{
			// Char(pos) is used so that checking at or past the end gives a result without
			// indexing out of range.
			return text.Char(pos) == ch;
		}

		public char PeekChar
		{
			get { return text.Char(pos); }
		}

		public bool CheckForPassage(string str, StringComparison comparison = StringComparison.CurrentCulture)
		{
			// The length check lets a passage that runs past the end fail as a mismatch instead of
			// throwing.
			return (pos + str.Length <= length && string.Equals(text.Substring(pos, str.Length), str, comparison));
		}

		public void Passage(string passage, StringComparison comparison = StringComparison.CurrentCulture)
		{
			readStart = pos;

			if (CheckForPassage(passage, comparison))
			{
				SkipPassage(passage);
			}
			else
			{
				Exception("Passage \"{0}\" expected", passage);
			}
		}

		private void SkipPassage(string passage)
		{
			for (int i = 0; i < passage.Length; i++)
			{
				// Newlines inside the passage still advance lineNumber, so symbols that span lines
				// keep the column right.
				if (text[pos] == '\n')
				{
					lineNumber++;
					linePos = pos + 1;
				}
				pos++;
			}
		}

		public bool OptionalPassage(string passage,
			StringComparison comparison = StringComparison.CurrentCulture)
		{
			TextParserLocation oldLocation = Location;
			SkipWhiteSpace();

			if (CheckForPassage(passage, comparison))
			{
				readStart = pos;
				SkipPassage(passage);
				return true;
			}

			Location = oldLocation;
			return false;
		}

		/// <summary>
		/// This only looks ahead. pos, readStart and line tracking are untouched, and the first
		/// stop string found, in array order, ends the result.
		/// </summary>
		public string GetPassage(params string[] stopStrings)
		{
			temp.Length = 0;

			for (int p = pos; p < length; p++)
			{
				bool foundStop = false;
				foreach (string str in stopStrings)
				{
					if (p + str.Length <= length && text.Substring(p, str.Length) == str)
					{
						foundStop = true;
						break;
					}
				}

				if (foundStop) break;

				char ch = text[p];
				temp.Append(ch);
			}

			return temp.ToString();
		}

		public string ReadPassage(Func<char, bool> isStopCharFunc, bool skipStopString = false,
			StringComparison comparison = StringComparison.CurrentCulture,
			params string[] stopStrings)
		{
			readStart = pos;
			temp.Length = 0;

			while (pos < length)
			{
				bool stopString = false;
				foreach (string str in stopStrings)
				{
					// Stop strings are checked before the stop-char function, so a stop string
					// wins when both match at the same position.
					if (CheckForPassage(str, comparison))
					{
						stopString = true;
						if (!skipStopString) break;

						SkipPassage(str);
						break;
					}
				}

				if (stopString) break;

				char ch = text[pos];

				if (isStopCharFunc != null && isStopCharFunc(ch)) break;

				if (ch == '\n')
				{
					lineNumber++;
					linePos = pos + 1;
				}

				temp.Append(ch);

				pos++;
			}

			return temp.ToString();
		}

		/// <summary>
		/// Reads all characters until one of the stop strings, which is skipped,
		/// or the end of the text is encountered.
		/// </summary>
		public string ReadPassage(params string[] stopStrings)
		{
			return ReadPassage(null, true, StringComparison.CurrentCulture, stopStrings);
		}

		/// <summary>
		/// Reads all characters until one of the stop strings, which is skipped,
		/// or the end of the text is encountered.
		/// </summary>
		public string ReadPassage(StringComparison comparison, params string[] stopStrings)
		{
			return ReadPassage(null, true, comparison, stopStrings);
		}

		public string ReadPassageUntilStopStrings(params string[] stopStrings)
		{
			return ReadPassage(null, false, StringComparison.CurrentCulture, stopStrings);
		}

		public string ReadPassageUntilStopStrings(StringComparison comparison, params string[] stopStrings)
		{
			return ReadPassage(null, false, comparison, stopStrings);
		}

		public string ReadPassageWithoutBlanksAndSkipStop(params string[] stopStrings)
		{
			SkipWhiteSpace();
			return ReadPassage(stopStrings);
		}
		#endregion

		#region Symbols

		/// <summary>
		/// Skips any leading white spaces and then calls Passage() to read
		/// a symbol.
		/// </summary>
		public void Symbol(string symbol, StringComparison comparison = StringComparison.CurrentCulture)
		{
			SkipWhiteSpace();
			Passage(symbol, comparison);
		}

		#endregion

		#region Identifiers

		public char Letter()
		{
			readStart = pos;
			AssertNotAtEnd(Translator.T("Letter expected"));

			if (char.IsLetter(text[pos]))
			{
				char ch = text[pos];
				pos++;
				return ch;
			}

			Exception("Letter expected");
			return '\0';
		}

		public char LetterOrUnderscore()
		{
			readStart = pos;
			AssertNotAtEnd(Translator.T("Letter or underscore expected"));

			if (char.IsLetter(text[pos]) || text[pos] == '_')
			{
				char ch = text[pos];
				pos++;
				return ch;
			}

			Exception("Letter or underscore expected");
			return '\0';
		}

		public string Identifier()
		{
			SkipWhiteSpace();
			LetterOrUnderscore();

			// LetterOrUnderscore has already consumed the first character, so it is read back from
			// pos - 1 to start the result.
			temp.Length = 1;
			temp[0] = text[pos - 1];

			while (pos < length)
			{
				char ch = text[pos];
				if (!ch.IsIdentifierChar()) break;

				temp.Append(ch);
				pos++;
			}

			return temp.ToString();
		}

		/// <summary>
		/// An identifier that may contain the dot (".") character to indicate
		/// class nesting (Outer.Inner.Inner2...).
		/// </summary>
		public string QualifiedIdentifier()
		{
			SkipWhiteSpace();
			LetterOrUnderscore();

			temp.Length = 1;
			temp[0] = text[pos - 1];

			while (pos < length)
			{
				char ch = text[pos];
				if (!ch.IsIdentifierChar() && ch != '.') break;

				temp.Append(ch);
				pos++;
			}

			return temp.ToString();
		}

		/// <summary>
		/// Namespace:QualifiedIdentifier
		/// </summary>
		public string NamespacedQualifiedIdentifier()
		{
			SkipWhiteSpace();
			string id = QualifiedIdentifier();

			// Only one ':' section is taken. After "a:b:c" the parser stands at the second ':'.
			if (text.Char(pos) == ':')
			{
				pos++;
				string id2 = QualifiedIdentifier();
				return id + ":" + id2;
			}

			return id;
		}

		/// <summary>
		/// Can contain type parameterization characters ('&lt;', '&gt;', '?') in addition
		/// to conventional identifier and dot ("." class hierarchy) characters.
		/// </summary>
		public string TypeName()
		{
			SkipWhiteSpace();
			// The whole type text is cut straight from the source, so the nested calls are only
			// used to move pos past the parts.
			int start = pos;
			QualifiedIdentifier();

			if (OptionalPassage("?"))
			{
				// Nullable type specifier
			}
			else if (OptionalPassage("<"))
			{
				// Type parameterization specifier

				do
				{
					SkipWhiteSpace();
					TypeName();
				}

				while (OptionalPassage(","));

				Symbol(">");
			}

			// TrimEnd drops whitespace that the nested calls skipped before the closing part.
			return text.Substring(start, pos - start).TrimEnd();
		}
		#endregion

		#region Literals

		public string String()
		{
			SkipWhiteSpace();

			// A bare word "null" returns null instead of a string, which keeps null apart from "".
			if (CheckForWord("null"))
			{
				readStart = pos;
				pos += 4;
				return null;
			}

			Passage("\"");
			temp.Length = 0;

			for (; ; )
			{
				if (pos >= length)
				{
					// The error is reported at readStart, the opening quote that Passage recorded,
					// not at the end of the text.
					Pos = readStart;
					Exception("String not closed");
				}

				char ch = text[pos];

				if (ch == '"')
				{
					pos++;
					break;
				}

				if (ch == '\\')
				{
					pos++;
					AssertNotAtEnd(Translator.T("Escape without following char"));
					ch = text[pos];
					// Escapes other than n, r and t yield the character itself, so \" gives '"'
					// and \\ gives '\'.
					switch (ch)
					{
						case 'n':
							ch = '\n';
							break;

						case 'r':
							ch = '\r';
							break;

						case 't':
							ch = '\t';
							break;
					}
				}
				else if (ch == '\n')
				{
					lineNumber++;
					linePos = pos + 1;
				}

				temp.Append(ch);
				pos++;
			}

			return temp.ToString();
		}

		public string XamlString()
		{
			SkipWhiteSpace();

			Passage("\"");
			temp.Length = 0;

			for (; ; )
			{
				if (pos >= length)
				{
					Pos = readStart;
					Exception("XAML string not closed");
				}

				char ch = text[pos];

				if (ch == '"')
				{
					pos++;
					break;
				}

				if (ch == '&')
				{
					pos++;

					int start = pos;
					// pos is moved to the ';', and the shared pos++ below moves past it after the
					// decoded character is added.
					pos = text.IndexOf(';', start);

					if (pos == -1)
					{
						Exception("Unclosed ampersand sequence");
					}

					string id = text.Substring(start, pos - start);
					switch (id)
					{
						case "lt":
							ch = '<';
							break;

						case "gt":
							ch = '>';
							break;

						case "amp":
							ch = '&';
							break;

						case "quot":
							ch = '"';
							break;

						default:
							if (id.StartsWith("#"))
							{
								id = id.RemoveStart("#");
								if (id.StartsWith("x", StringComparison.CurrentCultureIgnoreCase))
								{
									// "&#x41;" takes the part after "x" as base 16, giving 0x41.
									ch = (char) Convert.ToInt32(id.Rest(1), 16);
									break;
								}

								if (id.Length >= 1 && char.IsDigit(id[0]))
								{
									int n;
									if (int.TryParse(id, out n))
									{
										ch = (char) n;
										break;
									}

									Exception("Invalid decimal character specifier");
									break;
								}

								Exception("Invalid character specifier");
								break;
							}

							Exception("Invalid ampersand sequence");
							break;
					}
				}

				else if (ch == '\n')
				{
					lineNumber++;
					linePos = pos + 1;
				}

				temp.Append(ch);
				pos++;
			}

			return temp.ToString();
		}

		public char CChar()
		{
			SkipWhiteSpace();

			Passage("'");
			char ch;

			if (CheckForChar('\\'))
			{
				pos++;

				if (CheckForChar('x'))
				{
					pos++;
					ch = Convert.ToChar(Convert.ToInt32(ReadPassageUntilStopStrings("'"), 16));
				}
				else if (CheckForChar('u'))
				{
					pos++;
					ch = Convert.ToChar(Convert.ToInt32(ReadPassageUntilStopStrings("'"), 16));
				}
				else
				{
					ch = ReadChar();
					switch (ch)
					{
						case '0':
							ch = '\0';
							break;

						case 'r':
							ch = '\r';
							break;

						case 'n':
							ch = '\n';
							break;
					}
				}
			}
			else
			{
				ch = ReadChar();
			}

			Passage("'");

			return ch;
		}

		/// <summary>
		/// A string starting with the double quote (") character, containing any
		/// characters except double quote and ending in a double quote character.
		/// However, the double quote can be represented by having two double quote
		/// characters in series ("""aaa bb cc d"f e""" ).
		/// Unlike the C-style String() method, no escaping is recognized.
		/// </summary>
		public string UnescapedString()
		{
			SkipWhiteSpace();

			if (CheckForWord("null"))
			{
				readStart = pos;
				pos += 4;
				return null;
			}

			Passage("\"");
			temp.Length = 0;

			for (; ; )
			{
				if (pos >= length)
				{
					Pos = readStart;
					Exception("Unescaped string not closed");
				}

				char ch = text[pos];

				if (ch == '"')
				{
					pos++;
					// A quote at the very end of the text closes the string.
					if (pos >= length) break;

					ch = text[pos];
					// A doubled quote falls through and adds one '"' to the result, so "a""b"
					// reads as a"b.
					if (ch == '"')
					{
					}
					else break;
				}

				if (ch == '\n')
				{
					lineNumber++;
					linePos = pos + 1;
				}

				temp.Append(ch);
				pos++;
			}

			return temp.ToString();
		}

		public string DosString()
		{
			SkipWhiteSpace();
			readStart = pos;

			if (OptionalPassage("\""))
			{
				temp.Length = 0;

				for (; ; )
				{
					if (pos >= length)
					{
						Pos = readStart;
						Exception("DOS string not closed");
					}

					char ch = text[pos];

					if (ch == '"')
					{
						pos++;
						if (pos >= length) break;

						ch = text[pos];
						if (ch == '"')
						{
						}
						else
						{
							// Whitespace after the closing quote is skipped here, but an unquoted
							// DOS string leaves its ending whitespace unread.
							SkipWhiteSpace();
							break;
						}
					}

					if (ch == '\n')
					{
						lineNumber++;
						linePos = pos + 1;
					}

					temp.Append(ch);
					pos++;
				}

				return temp.ToString();
			}
			else
			{
				temp.Length = 0;

				while (pos < length)
				{
					char ch = text[pos];
					if (char.IsWhiteSpace(ch)) break;

					temp.Append(ch);
					pos++;
				}
			}

			return temp.ToString();
		}

		public string CsvString(char delimiter = ';')
		{
			// Unlike the other string readers, whitespace is not skipped first, but
			// OptionalPassage skips it before testing for a quote.
			readStart = pos;

			if (OptionalPassage("\""))
			{
				temp.Length = 0;

				for (; ; )
				{
					if (pos >= length)
					{
						Pos = readStart;
						Exception("CSV string not closed");
					}

					char ch = text[pos];

					if (ch == '"')
					{
						pos++;
						if (pos >= length) break;

						ch = text[pos];
						if (ch == '"')
						{
						}
						else
						{
							break;
						}
					}

					if (ch == '\n')
					{
						lineNumber++;
						linePos = pos + 1;
					}

					temp.Append(ch);
					pos++;
				}

				return temp.ToString();
			}
			else
			{
				temp.Length = 0;

				while (pos < length)
				{
					char ch = text[pos];
					// An unquoted field ends at the delimiter or at the line end, and neither is
					// consumed, so the caller must read the delimiter.
					if (ch == delimiter || ch == '\r' || ch == '\n') break;

					temp.Append(ch);
					pos++;
				}
			}

			// Trailing spaces before the delimiter are cut only from unquoted fields. Quoted
			// fields return above with their spaces kept.
			return temp.ToString().TrimEnd();
		}

		public string SqlString()
		{
			SkipWhiteSpace();
			int savedStart = pos;
			Passage("'");
			temp.Length = 0;

			for (; ; )
			{
				if (pos >= length)
				{
					Pos = savedStart;
					Exception("SQL string not closed");
				}

				char ch = text[pos];

				if (ch == '\'')
				{
					pos++;
					if (pos >= length) break;

					ch = text[pos];
					if (ch == '\'')
					{
					}
					else break;
				}

				if (ch == '\n')
				{
					lineNumber++;
					linePos = pos + 1;
				}

				temp.Append(ch);
				pos++;
			}

			return temp.ToString();
		}

		public string HtmlAttributeValue(bool decode = false)
		{
			SkipWhiteSpace();
			int savedPos = pos;

			if (OptionalPassage("'"))
			{
				temp.Length = 0;

				for (; ; )
				{
					if (pos >= length)
					{
						Pos = savedPos;
						Exception("HTML attribute value not closed");
					}

					char ch = text[pos];

					if (ch == '\'')
					{
						pos++;
						break;
					}

					if (ch == '\n')
					{
						lineNumber++;
						linePos = pos + 1;
					}

					temp.Append(ch);
					pos++;
				}
			}
			else if (OptionalPassage("\""))
			{
				temp.Length = 0;

				for (; ; )
				{
					if (pos >= length)
					{
						Pos = savedPos;
						Exception("HTML attribute value not closed");
					}

					char ch = text[pos];

					if (ch == '"')
					{
						pos++;
						break;
					}

					if (ch == '\n')
					{
						lineNumber++;
						linePos = pos + 1;
					}

					temp.Append(ch);
					pos++;
				}
			}
			else
			{
				// An unquoted value ends at a stop character or at the end of the text.
				temp.Length = 0;

				while (pos < length)
				{
					char ch = text[pos];

					if (char.IsWhiteSpace(ch) ||
						"\"'=><`".Contains(ch))
					{
						break;
					}

					if (ch == '\n')
					{
						lineNumber++;
						linePos = pos + 1;
					}

					temp.Append(ch);
					pos++;
				}
			}

			// Decoding runs after the value is cut out, so an encoded quote such as &quot; inside
			// it never ends the value early.
			if (decode) return WebUtility.HtmlDecode(temp.ToString());

			return temp.ToString();
		}

		public char ReadChar()
		{
			readStart = pos;

			char ch;
			// At the end, '\0' is returned and pos stays put, so callers cannot tell a real NUL
			// character from the end of the text.
			if (pos < length)
			{
				ch = text[pos];

				if (ch == '\n')
				{
					lineNumber++;
					linePos = pos + 1;
				}
				pos++;
			}
			else ch = '\0';

			return ch;
		}

		#endregion

        #region Numbers

		public int Int()
		{
			SkipWhiteSpace();
			readStart = pos;
			int n;
			temp.Length = 0;

			while (pos < length)
			{
				char ch = text[pos];

				// A sign is taken at the start only, so "1-2" reads 1 and leaves "-2".
				if ((ch < '0' || ch > '9') && ((ch != '+' && ch != '-') || temp.Length > 0)) break;

				temp.Append(ch);
				pos++;
			}

			if (!int.TryParse(temp.ToString(), out n))
			{
				Pos = readStart;
				Exception("Valid 'int' expected");
			}

			return n;
		}

		public long Long()
		{
			SkipWhiteSpace();
			readStart = pos;
			long n;
			temp.Length = 0;

			while (pos < length)
			{
				char ch = text[pos];

				if ((ch < '0' || ch > '9') && ((ch != '+' && ch != '-') || temp.Length > 0)) break;

				temp.Append(ch);
				pos++;
			}

			if (!long.TryParse(temp.ToString(), out n))
			{
				Pos = readStart;
				Exception("Valid 'long' expected");
			}

			return n;
		}

		public decimal Decimal()
		{
			SkipWhiteSpace();
			readStart = pos;
			temp.Length = 0;

			bool isStart = true;
			while (pos < length)
			{
				char ch = text[pos];
				bool accepted = true;

				switch (ch)
				{
					case '+':
					case '-':
						if (!isStart)
							accepted = false;
						break;

					case 'E':
					case 'e':
						if (temp.Length == 0)
							accepted = false;
						// An exponent letter lets a sign follow it again. For "1e-3" the '-' is
						// accepted because isStart is reset by the 'e'.
						isStart = true;
						break;

					case '\'':
					case '.':
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						isStart = false;
						break;

					default:
						accepted = false;
						break;
				}

				if (!accepted) break;

				if (ch != '\'') temp.Append(ch);
				pos++;
			}

			// A trailing group separator is handed back to the text, so in "1'000'" the last quote
			// stays unread and parsing continues after "1'000".
			if (pos > readStart && text[pos - 1] == '\'') pos--;

			decimal n;
			if (!decimal.TryParse(temp.ToString(),
				NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent,
				CultureInfo.InvariantCulture, out n))
			{
				Pos = readStart;
				Exception("Valid US 'Decimal' expected");
			}

			return n;
		}

		public double Double()
		{
			SkipWhiteSpace();
			readStart = pos;
			temp.Length = 0;

			bool isStart = true;
			while (pos < length)
			{
				char ch = text[pos];
				bool accepted = true;

				switch (ch)
				{
					case '+':
					case '-':
						if (!isStart)
							accepted = false;
						break;

					case 'E':
					case 'e':
						if (temp.Length == 0)
							accepted = false;
						isStart = true;
						break;

					case '\'':
					case '.':
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						isStart = false;
						break;

					default:
						accepted = false;
						break;
				}

				if (!accepted) break;

				if (ch != '\'') temp.Append(ch);
				pos++;
			}

			if (pos > readStart && text[pos - 1] == '\'') pos--;

			double n;
			if (!double.TryParse(temp.ToString(),
				NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent,
				CultureInfo.InvariantCulture, out n))
			{
				Pos = readStart;
				Exception("Valid US 'Double' expected");
			}

			return n;
		}

		public decimal Binary()
		{
			SkipWhiteSpace();
			readStart = pos;
			decimal result = 0;
			bool found = false;

			// The character that ends the number is only peeked at, so it stays unread.
			while (!IsAtEnd)
			{
				char ch = PeekChar;
				// The group separator is taken from the current culture and skipped, so with a ','
				// separator "1,0,1" reads as 5.
				if (ch == CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator[0]) { pos++; continue; }

				if (!(ch == '0' || ch == '1')) break;

				pos++;
				found = true;
				result = 2 * result;
				if (ch == '1') result++;
			}

			// A trailing group separator is handed back to the text, so in "101," the ',' stays unread.
			if (pos > readStart && text[pos - 1] == CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator[0]) pos--;

			if (!found)
			{
				Pos = readStart;
				Exception("Valid binary number expected");
			}
			return result;
		}

		public decimal Hex()
		{
			SkipWhiteSpace();
			readStart = pos;
			decimal result = 0;
			bool found = false;

			while (!IsAtEnd)
			{
				char ch = PeekChar;

				// Upper-casing first lets 'a' to 'f' share the 'A' to 'F' branch.
				ch = char.ToUpper(ch);
				if (ch == CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator[0]) { pos++; continue; }

				if (ch >= '0' && ch <= '9')
				{
					found = true;
					result = 16 * result + (ch - '0');
				}
				else if (ch >= 'A' && ch <= 'F')
				{
					found = true;
					// 'A' maps to 10 and 'F' to 15, so "1F" gives 16 * 1 + 15 = 31.
					result = 16 * result + 10 + (ch - 'A');
				}
				else break;

				pos++;
			}

			if (pos > readStart && text[pos - 1] == CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator[0]) pos--;

			if (!found)
			{
				Pos = readStart;
				Exception("Valid hex number expected");
			}
			return result;
		}

		#endregion

		#region Words

		public bool CheckForWord(string word, StringComparison comparison = StringComparison.CurrentCulture,
			Func<char, bool> isStopCharFunc = null)
		{
			// Whitespace is the default word end, and the end of the text also ends a word.
			if (isStopCharFunc == null) isStopCharFunc = char.IsWhiteSpace;

			if (CheckForPassage(word, comparison))
			{
				int next = pos + word.Length;
				return next >= length || isStopCharFunc(text[next]);
			}

			return false;
		}

		public bool CheckForWords(StringComparison comparison, Func<char, bool> isStopCharFunc, params string[] words)
		{
			Assertions.Assert(words.Length > 0, "At least 1 word specified");

			TextParserLocation loc = Location;
			for (int i = 0; i < words.Length; i++)
			{
				if (IsAtEnd)
				{
					Location = loc;
					return false;
				}

				if (!string.Equals(ReadWord(isStopCharFunc), words[i], comparison))
				{
					Location = loc;
					return false;
				}

				while (pos < length && isStopCharFunc(text[pos])) pos++;
			}

			// Even on success the position is restored, so this only tests and never consumes the
			// words.
			Location = loc;
			return true;
		}

		/// <summary>
		/// Returns an unquoted word. White space is not skipped first.
		/// Support method for parametric languages.
		/// </summary>
		public string ReadWord(Func<char, bool> isStopCharFunc = null)
		{
			if (isStopCharFunc == null) isStopCharFunc = char.IsWhiteSpace;

			readStart = pos;
			temp.Length = 0;

			while (pos < length)
			{
				char ch = text[pos];
				if (isStopCharFunc(ch)) break;

				temp.Append(ch);
				if (ch == '\n')
				{
					lineNumber++;
					linePos = pos + 1;
				}
				pos++;
			}

			return temp.ToString();
		}

		/// <summary>
		/// Leading whitespace is not skipped first.
		/// isStopCharFunc can be null for word separation by whitespace as word boundary.
		/// </summary>
		public void Word(string word,
			StringComparison comparison = StringComparison.CurrentCulture,
			Func<char, bool> isStopCharFunc = null)
		{
			if (isStopCharFunc == null) isStopCharFunc = char.IsWhiteSpace;

			Passage(word, comparison);

			// The word must be followed by a stop character or the end of text, so "foo" does not
			// match the start of "foobar".
			if (pos != length && !isStopCharFunc(text[pos]))
			{
				Exception("Word \"{0}\" expected", word);
			}
		}

		public string GetWord(Func<char, bool> isStopCharFunc = null)
		{
			if (isStopCharFunc == null) isStopCharFunc = char.IsWhiteSpace;

			temp.Length = 0;

			for (int p = pos; p < length; p++)
			{
				char ch = text[p];
				if (isStopCharFunc(ch)) break;

				temp.Append(ch);
			}

			return temp.ToString();
		}

		/// <summary>
		/// Leading whitespace is skipped first.
		/// isStopCharFunc can be null for word separation by whitespace as word boundary.
		/// </summary>
		public bool OptionalWord(string word,
			StringComparison comparison = StringComparison.CurrentCulture,
			Func<char, bool> isStopCharFunc = null)
		{
			SkipWhiteSpace();

			if (CheckForWord(word, comparison, isStopCharFunc))
			{
				readStart = pos;
				// Moving by the word length without line counting assumes the word has no '\n' in
				// it.
				pos += word.Length;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Optional word bounded by a non-identifier character.
		/// </summary>
		public bool OptionalIdentifier(string identifier, StringComparison comparison = StringComparison.CurrentCulture)
		{
			// The identifier must not be followed by an identifier character, so "in" does not
			// match the start of "int".
			return OptionalWord(identifier, comparison, (ch) => !ch.IsIdentifierChar());
		}

		#endregion

		#region Other passage-readers

		/// <summary>
		/// Reads and returns a passage from the current position to
		/// (but not including) the current line's end (or end of input).
		/// Note that empty rest of lines return an empty string as
		/// appropriate. Useful for subforms or other "external parser"
		/// cases.
		/// </summary>
		public string ReadRestOfLine()
		{
			readStart = pos;
			temp.Length = 0;

			while (pos < length)
			{
				char ch = text[pos];
				if (ch == '\r' || ch == '\n') break;

				temp.Append(ch);
				pos++;
			}

			return temp.ToString();
		}

		#endregion

		#region End of input

		public void AssertNotAtEnd(string message = null)
		{
			if (pos >= length)
			{
				if (message == null)
				{
					message = Translator.T("Unexpected end of input");
				}
				Exception(message);
			}
		}

		public void AssertAtEnd(string message = null)
		{
			if (pos < length)
			{
				if (message == null)
				{
					message = Translator.T("Expected end of input");
				}
				Exception(message);
			}
		}

		#endregion

		#region Exception

		public void Exception(string text, params object[] arguments)
		{
			string translatedText = Translator.T(text, arguments);

			if (KnownSource.IsVisible())
			    translatedText += Translator.T(" (Source: {0})", KnownSource);

			// Only the first 200 characters of the text go into the exception, which keeps large
			// sources out of the error object.
			ParseException exception = new ParseException(Text.Clip(200), pos, lineNumber, ColumnNumber, translatedText);

			if (Source.IsVisible())
			    exception.Data.Add("Source", Source);

			if (PathName.IsVisible())
			    exception.Data.Add("PathName", PathName);

			throw exception;
		}

		public void ExceptionU(string translatedText, params Argument[] arguments)
		{
			if (KnownSource.IsVisible())
				translatedText += Translator.T(" (Source: {0})", KnownSource);

			ParseException exception = new ParseException(text.Clip(200), pos, lineNumber, ColumnNumber, translatedText,
				arguments);

			if (Source.IsVisible())
				exception.Data.Add("Source", Source);

			if (PathName.IsVisible())
				exception.Data.Add("PathName", PathName);

			throw exception;
		}

		public void Exception(Exception ex, params Argument[] arguments)
		{
			string translatedText = "";

			if (KnownSource.IsVisible())
			    translatedText = Translator.T("Source: {0}", KnownSource);

			ParseException exception = new ParseException(text, pos, lineNumber, ColumnNumber, translatedText, ex, arguments);

			if (Source.IsVisible())
			    exception.Data.Add("Source", Source);

			if (PathName.IsVisible())
			    exception.Data.Add("PathName", PathName);

			throw exception;
		}
		#endregion

		#region Reading position

		/// <summary>
		/// Setting Pos recomputes linePos and lineNumber by rescanning the text from the start, so
		/// it costs O(n) per jump and is the only setter that keeps line and column consistent.
		/// Location restores saved values directly and skips this rescan.
		/// </summary>
		public int Pos
		{
			get { return pos; }
			set
			{
				// Returning early on an unchanged value keeps readStart untouched, so a failed
				// read that resets Pos to the position it is already at still reports the same
				// span.
				if (value == pos) return;

				pos = value;
				linePos = pos;

				while (linePos > 0)
				{
					if (text[linePos - 1] == '\n') break;
					linePos--;
				}

				lineNumber = 1;

				if (linePos > 0)
				{
					for (int i = 0; i < linePos; i++)
					{
						if (text[i] == '\n') lineNumber++;
					}
				}

				// A jump also restarts the read span at the new position.
				readStart = pos;
			}
		}

        /// <summary>
        /// Returns the length in characters of the text to be parsed.
        /// </summary>
		public int Length
		{
			get { return length; }
		}

		public bool IsAtEnd
		{
			// The end is detected through the character read at pos being '\0', so a NUL character
			// in the text is also treated as the end.
			get { return text.Char(pos) == '\0'; }
		}

		public bool IsAtEndIgnoringWhitespace
		{
			// This skips ahead to test and then restores Location, so the position is left
			// unchanged.
			get
			{
				TextParserLocation loc = Location;
				SkipWhiteSpace();
				bool result = IsAtEnd;
				Location = loc;

				return result;
			}
		}

		/// <summary>
		/// A snapshot of all four cursor fields. Optional readers take one before looking ahead and
		/// assign it back on a miss, so a failed lookahead leaves line, column and read start
		/// unchanged.
		/// </summary>
		public TextParserLocation Location
		{
			get
			{
				return new TextParserLocation()
				{
					Pos = pos,
					LinePos = linePos,
					LineNumber = lineNumber,
					ReadStart = readStart
				};
			}
			set
			{
				pos = value.Pos;
				linePos = value.LinePos;
				lineNumber = value.LineNumber;
				readStart = value.ReadStart;
			}
		}

		public int LineNumber
		{
			get { return lineNumber; }
			set { lineNumber = value; }
		}

		public int ColumnNumber
		{
			get { return pos - linePos; }
		}

		public int ReadStart
		{
			get { return readStart; }
		}

		public string CurrentLine
		{
			get
			{
				int p = linePos;
				temp.Length = 0;

				while (p < length)
				{
					char ch = text[p];
					if (ch == '\r' || ch == '\n') break;

					temp.Append(ch);
					p++;
				}

				return temp.ToString();
			}
		}

		public string Cursor
		{
			get
			{
				// ColumnNumber counts from linePos, so the marker lands before the character at
				// pos.
				return CurrentLine.Insert(ColumnNumber, "-->");
			}
		}

		public override string ToString()
		{
			return ((KnownSource.IsVisible()) ? KnownSource :
			    Translator.T("TextParser")) + Translator.T(" Ln {0} Col {1}: {2}", LineNumber, ColumnNumber, Cursor);
		}
		#endregion
        
        private string text;
		private string lineRemark;
		private string multilineRemarkStart;
        private string multilineRemarkEnd;

		private int pos;
		private int length;
		private int lineNumber;
		private int linePos;
		private int readStart;
		private readonly StringBuilder temp = new StringBuilder();
    }
}
