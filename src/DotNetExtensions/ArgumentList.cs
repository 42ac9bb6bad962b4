/*
 * A list of named arguments; Add(name) appends one that has no value.
 */
using System.Collections.Generic;

namespace GalvoNex.DotNetExtensions
{
	public class ArgumentList : List<Argument>
	{
		// Add
		public void Add(string name)
		{
			Add(new Argument(name));
		}
	}
}
