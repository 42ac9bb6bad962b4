namespace GalvoNex.DotNetExtensions
{
	// A saved TextParser cursor, taken and restored through TextParser.Location.
	public class TextParserLocation
	{
		public int Pos { get; set; }
		public int LinePos { get; set; }
		public int LineNumber { get; set; }
		public int ReadStart { get; set; }
	}
}
