// Stand-in for the device's gamepad: each frame's buttons are read as one line of standard input,
// button names separated by spaces (an empty line holds none). At the end of the input the device
// closes the program.
using System;
using System.Collections.Generic;

namespace Sce.PlayStation.Core.Input
{
	public static class GamePad
	{
		/// <summary>
		/// Lines read so far, which is the number of the frame being played.
		/// </summary>
		public static int Frame;

		public static HashSet<string> Held = new HashSet<string> ();
		public static HashSet<string> Before = new HashSet<string> ();

		public static void ReadFrame ()
		{
			string line = Console.In.ReadLine ();
			if (line == null) {
				System.Environment.Exit (0);
			}
			Frame++;
			Before = Held;
			Held = new HashSet<string> (line.Split (new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		}
	}
}
