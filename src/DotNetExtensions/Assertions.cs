/*
 * Turns a false condition into an InvalidOperationException that carries the given message.
 */
using System;

namespace GalvoNex.DotNetExtensions
{
	public static class Assertions
	{
		// Assert
		public static void Assert(bool condition, string message)
		{
			if (!condition) throw new InvalidOperationException(message);
		}
	}
}
