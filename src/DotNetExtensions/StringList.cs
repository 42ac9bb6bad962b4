/*
 * A plain list of strings, either empty or filled from a sequence.
 */
using System.Collections.Generic;

namespace GalvoNex.DotNetExtensions
{
	public class StringList : List<string>
	{
		public StringList()
		{
		}

		public StringList(IEnumerable<string> strings) : base(strings)
		{
		}
	}
}
