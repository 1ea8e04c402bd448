/*
 * Exercises PicLib's BitmapEx, CEqImage and ImageSOM with bitmaps drawn in memory. When a method
 * wants a file URL, the bitmaps are first saved as PNG into the per-test folder from
 * TempFolderTest. Most of the comparisons rest on one ordering: the rectangle moved two pixels
 * right must come out nearer the unmoved rectangle than the colour pattern does.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PicLib;
using PicLib.EqImage;
using PicLib.ImageSOM;
using Xunit;

namespace Tests
{
	public class PicLibTests : TempFolderTest
	{
		/// <summary>
		/// A white rectangle, moved right by dx, on black; or a colour pattern when bPattern is set.
		/// </summary>
		private static Bitmap Draw(int dx, bool bPattern)
		{
			Bitmap bmp = new Bitmap(100, 80);
			// The rectangle covers x 21 to 59 + dx and y 21 to 49, so (40, 30) is white for dx 0.
			// The pattern's channels wrap with % 256; for example, (30, 10) gives R 210, G 130, B
			// 200.
			for(int y = 0; y < bmp.Height; y++)
				for(int x = 0; x < bmp.Width; x++)
					bmp.SetPixel(x, y, bPattern ? Color.FromArgb(x * 7 % 256, y * 13 % 256, (x + y) * 5 % 256)
						: (x > 20 + dx && x < 60 + dx && y > 20 && y < 50 ? Color.White : Color.Black));
			return bmp;
		}

		/// <summary>
		/// Returns the saved file as an absolute file URL, the form that loadImage and Compare take
		/// in these tests.
		/// </summary>
		private string Save(string strName, Bitmap bmp)
		{
			string strPath = Path.Combine(m_strFolder, strName);
			bmp.Save(strPath, ImageFormat.Png);
			return new Uri(strPath).AbsoluteUri;
		}

		[Fact]
		public void LoadImageReadsAFileUrlAndGivesNullForAMissingFile()
		{
			BitmapEx img = BitmapEx.loadImage(Save("a.png", Draw(0, false)));
			Assert.Equal(new Size(100, 80), img.GetBitmap().Size);
			Assert.Equal(Color.White.ToArgb(), img.GetBitmap().GetPixel(40, 30).ToArgb());
			// A missing file is expected to give null rather than an exception.
			Assert.Null(BitmapEx.loadImage(new Uri(Path.Combine(m_strFolder, "missing.png")).AbsoluteUri));
		}

		[Fact]
		public void GrayScaleEqualsTheChannels()
		{
			BitmapEx img = new BitmapEx(Draw(0, true));
			img.GrayScale();
			// Before GrayScale this pixel is 210, 130, 200, so equal channels afterwards show that
			// the conversion took place.
			Color c = img.GetBitmap().GetPixel(30, 10);
			Assert.True(c.R == c.G && c.G == c.B);
		}

		[Fact]
		public void FFTScalesTheForwardTransformAndInvertsIt()
		{
			double[] x = { 1, 1, 1, 1, 1, 1, 1, 1 };
			double[] y = new double[8];
			// Three stages cover the eight samples. A forward transform of eight ones leaves 1 in
			// x[0] and zero everywhere else, so the forward result is divided by the length.
			BitmapEx.FFT(true, 3, x, y);
			Assert.Equal(1, x[0], 9);
			for(int i = 1; i < 8; i++)
				Assert.Equal(0, Math.Abs(x[i]) + Math.Abs(y[i]), 9);
			x[2] = 0.5;
			// The inverse is not scaled: bin 0 at 1 plus bin 2 at 0.5 gives x[0] = 1.5. At n = 1
			// the bin-2 term has turned a quarter turn, giving 1 + 0.5 cos(π/2) and 0.5 sin(π/2).
			BitmapEx.FFT(false, 3, x, y);
			Assert.Equal(1.5, x[0], 9);
			Assert.Equal(1 + 0.5 * Math.Cos(Math.PI / 2), x[1], 9);
			Assert.Equal(0.5 * Math.Sin(Math.PI / 2), y[1], 9);
		}

		[Fact]
		public void FFT2KeepsTheSizeAndTellsPicturesApart()
		{
			BitmapEx flat = new BitmapEx(new Bitmap(64, 64));
			BitmapEx pattern = new BitmapEx(Draw(0, true));
			pattern.Resample(64, 64);
			Bitmap flatSpectrum = flat.FFT2();
			Bitmap patternSpectrum = pattern.FFT2();
			Assert.Equal(new Size(64, 64), flatSpectrum.Size);
			// A 100 x 80 picture keeps its size too, although neither side is a power of two.
			Assert.Equal(new Size(100, 80), new BitmapEx(Draw(0, true)).FFT2().Size);
			int nDiffering = 0;
			// Only the blue channel is compared, and a single differing pixel is enough to show
			// that the spectra differ.
			for(int y = 0; y < 64; y++)
				for(int x = 0; x < 64; x++)
					if(flatSpectrum.GetPixel(x, y).B != patternSpectrum.GetPixel(x, y).B)
						nDiffering++;
			Assert.True(nDiffering > 0);
		}

		[Fact]
		public void CompareRanksAMovedShapeCloserThanADifferentPicture()
		{
			CEqImage eq = new CEqImage(64, 64, 64, 8);
			string strImage = Save("a.png", Draw(0, false));
			string strMoved = Save("b.png", Draw(2, false));
			string strOther = Save("c.png", Draw(0, true));
			// Identical input gives 0, and a signature compared with a freshly constructed
			// 64-entry Signature gives 1.
			Assert.Equal(0, eq.Compare(strImage, strImage), 9);
			Signature signature = eq.getSignature(new BitmapEx(Draw(0, false)));
			Assert.Equal(1, eq.Compare(signature, new Signature(64)), 9);
			double dMoved = eq.Compare(strImage, strMoved);
			Assert.True(dMoved > 0 && dMoved < eq.Compare(strImage, strOther));

			// Byte arrays, a URL with a BitmapEx, and a URL with a signature must all give the
			// same distance as the two URLs.
			byte[] image = File.ReadAllBytes(new Uri(strImage).LocalPath);
			byte[] moved = File.ReadAllBytes(new Uri(strMoved).LocalPath);
			Assert.Equal(dMoved, eq.Compare(image, moved), 9);
			Assert.Equal(dMoved, eq.Compare(strImage, new BitmapEx(Draw(2, false))), 9);
			Assert.Equal(dMoved, eq.Compare(strImage, eq.getSignature(new BitmapEx(Draw(2, false)))), 9);

			// Whichever side fails to load, Compare returns -1.
			string strMissing = new Uri(Path.Combine(m_strFolder, "missing.png")).AbsoluteUri;
			Assert.Equal(-1, eq.Compare(strImage, strMissing));
			Assert.Equal(-1, eq.Compare(strMissing, new BitmapEx(Draw(0, false))));
			Assert.Equal(-1, eq.Compare(strMissing, signature));
		}

		[Fact]
		public void CompareWithConverterIsZeroOnlyForTheSameBitmapAndLeavesTheBitmapsAlone()
		{
			CEqImage eq = new CEqImage(64, 64, 64, 8);
			BitmapEx image = new BitmapEx(Draw(0, false));
			// Equal drawings held in separate objects give 0. The size and the white pixel checked
			// afterwards show that the input was neither resized nor recoloured.
			Assert.Equal(0, eq.CompareWithConverter(image, new BitmapEx(Draw(0, false))));
			Assert.Equal(new Size(100, 80), image.GetBitmap().Size);
			Assert.Equal(Color.White.ToArgb(), image.GetBitmap().GetPixel(40, 30).ToArgb());
			Assert.True(eq.CompareWithConverter(new BitmapEx(Draw(0, false)), new BitmapEx(Draw(0, true))) > 0);
		}

		[Fact]
		public void HistogramsCountFractionsWithTheMaximumInTheLastBin()
		{
			Bitmap bmp = new Bitmap(4, 1);
			bmp.SetPixel(0, 0, Color.Black);
			bmp.SetPixel(1, 0, Color.Black);
			bmp.SetPixel(2, 0, Color.White);
			bmp.SetPixel(3, 0, Color.White);
			ImageSOM som = new ImageSOM(1);
			// Sixteen bins from 0x000000 to 0xffffff split the four pixels half and half between
			// bin 0 and bin 15. White, the maximum of the range, lands in the last bin rather than
			// past it.
			double[] color = som.CreateColorHistogram(new BitmapEx(bmp), 16, 0x000000, 0xffffff);
			Assert.Equal(0.5, color[0], 9);
			Assert.Equal(0.5, color[15], 9);
			// Thirds rather than quarters are expected here: two of three texture values fall in
			// the lowest bin and one falls at the top of the range.
			double[] texture = som.CreateTextureHistogram(new BitmapEx(bmp), 9, 0, 1);
			Assert.Equal(2.0 / 3, texture[0], 9);
			Assert.Equal(1.0 / 3, texture[8], 9);
		}

		[Fact]
		public void ImageSOMRunsANearCopyCloserThanADifferentPicture()
		{
			ImageSOM som = new ImageSOM(100);
			// Train returns one distance per node, 100 for ImageSOM(100). One distance near zero
			// shows that a node has settled on the trained picture.
			ArrayList trained = som.Train(Draw(0, false), 32, 32);
			Assert.Equal(100, trained.Count);
			Assert.True(trained.Cast<double>().Min() < 1e-3);
			ArrayList near = som.Run(Draw(2, false), 32, 32);
			ArrayList other = som.Run(Draw(0, true), 32, 32);
			Assert.True(som.Compare(trained, near) < som.Compare(trained, other));
		}
	}
}
