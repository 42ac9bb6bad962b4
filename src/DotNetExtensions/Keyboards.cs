/*
 * Each property reads the modifier keys held at the moment of the call. The Is…Down checks let
 * other keys be held as well, while the IsOnly… checks require exactly that one key.
 */
using System.Windows.Forms;

namespace GalvoNex.DotNetExtensions
{
	// The modifier keys held now.
	public static class Keyboards
	{
		public static bool IsCtrlDown
		{
			get { return (Control.ModifierKeys & Keys.Control) != 0; }
		}

		public static bool IsShiftDown
		{
			get { return (Control.ModifierKeys & Keys.Shift) != 0; }
		}

		public static bool IsOnlyCtrlDown
		{
			get { return Control.ModifierKeys == Keys.Control; }
		}

		public static bool IsOnlyShiftDown
		{
			get { return Control.ModifierKeys == Keys.Shift; }
		}
	}
}
