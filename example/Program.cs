using System;
using System.IO;
using Rockabilly.Common;

namespace Rockabilly.Example
{
	/// <summary>
	/// Shows one promotion. The picture is the image file named on the command line, if any.
	/// </summary>
	class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Stream image = null;
			if (args.Length > 0) image = File.OpenRead(args[0]);
			PromotionBox.Show("Rock On!",
				"Version 2 is out: more songs, more skins and a brand new mixer. " +
				"Buy it today, or download the free demo first.",
				image, true,
				"Download the demo", "http://www.example.com/demo.exe",
				"", "",
				"friend@example.com?subject=Have a look at this",
				"feedback@example.com?subject=What I think");
		}
	}
}
