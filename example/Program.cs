using System;
using System.IO;
using PicLib.EqImage;
using SharpUtils;

namespace Example
{
	/// <summary>
	/// Compares two image files with CEqImage, prints the distance and logs it to compare.xml.
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if(args.Length != 2)
			{
				Console.WriteLine("usage: mono Example.exe image1 image2");
				return 1;
			}
			// FFT2's spectrum fills only power-of-two sizes; 64 blocks of 8 x 8 make the signature
			CEqImage eqImage = new CEqImage(64, 64, 64, 8);
			double dDistance = eqImage.Compare(new Uri(Path.GetFullPath(args[0])).AbsoluteUri, new Uri(Path.GetFullPath(args[1])).AbsoluteUri);
			Console.WriteLine("Distance: " + dDistance);

			Logger logger = new Logger("compare.xml", "Compare");
			logger.Log(DebugLevelSet.All, args[0] + " ~ " + args[1] + ": " + dDistance);
			logger.Close();
			return dDistance < 0 ? 1 : 0;
		}
	}
}
