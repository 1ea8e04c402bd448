/*
 * Turns an image, resized to w by h and made gray, into a 25-value feature vector. The vector is a
 * 16-bin histogram of packed RGB values plus a 9-bin histogram of squared brightness steps between
 * horizontal neighbours. Train builds a SelfOrganizingNetwork, trains it on that single pattern
 * and keeps it in m_son. Run feeds another image's features to the kept network, so Train must
 * come first. Compare gives the Euclidean distance between two output lists.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Collections;

using Neural_Net_Library;
using SharpUtils;

namespace PicLib.ImageSOM
{
	public partial class ImageSOM
	{
		// Initial learning rate.
		double dInitialSonOneLearningRate = 0.5;
		// Final learning rate.
		double dFinalSonOneLearningRate = 0.01;
		// Initial neighborhood size.
		int nInitialSonOneNeighborhoodSize = 5;
		// Final neighborhood size.
		int nFinalSonOneNeighborhoodSize = 5;
		// Iterations til decrimenting neighborhood size.
		int nNeighborhoodDecrementInterval = 100;
		// Number of times to loop through all learning vectors.
		int nNumberOfSonOneIterations = 500;

		/// <summary>
		/// Null until Train runs; Run dereferences it without a check, so calling Run first throws
		/// NullReferenceException.
		/// </summary>
		private SelfOrganizingNetwork m_son = null;
            
		/// <summary>
		/// Only the number of training passes is set here; the other schedule values keep their
		/// field defaults.
		/// </summary>
		public ImageSOM(int nbIter)
		{
			nNumberOfSonOneIterations = nbIter;
		}
		/// <summary>
		/// GetBrightness lies in 0..1, so this squared difference also lies in 0..1, the range the
		/// texture histogram uses.
		/// </summary>
		private double Distance(Color c1, Color c2)
		{
			double d = c1.GetBrightness() - c2.GetBrightness();
			return d * d;
		}

		/// <summary>
		/// Index of the bin, of bins equal ranges from min to max, that holds the value; max falls
		/// in the last bin.
		/// </summary>
		private static int Bin(double value, int bins, double min, double max)
		{
			// Maps min..max linearly onto 0..bins and truncates; e.g. 0.5 with 9 bins over 0..1
			// gives 4.5, so bin 4. max itself gives 9, which clamps to 8, and values below min
			// clamp to 0.
			return Math.Max(0, Math.Min(bins - 1, (int)((value - min) * bins / (max - min))));
		}

		/// <summary>
		/// Histogram of each pixel's RGB value, as fractions of the pixel count.
		/// </summary>
		public double[] CreateColorHistogram(BitmapEx bit, int bins, int min, int max)
		{
			Bitmap bmp = bit.GetBitmap();
			double[] hist = new double[bins];
			// Each pixel adds 1/(width*height), so the bins sum to about 1.
			for(int y = 0; y < bmp.Height; y++)
				for(int x = 0; x < bmp.Width; x++)
					hist[Bin(BitmapEx.ToRgb(bmp.GetPixel(x, y)), bins, min, max)] += 1.0 / (bmp.Width * bmp.Height);
			return hist;
		}

		/// <summary>
		/// Histogram of the Distance between each pixel and its right-hand neighbour, as fractions
		/// of the pairs counted.
		/// </summary>
		public double[] CreateTextureHistogram(BitmapEx bit, int bins, double min, double max)
		{
			Bitmap bmp = bit.GetBitmap();
			double[] hist = new double[bins];
			// Each row yields width - 1 neighbour pairs, so each pair adds 1/((width-1)*height); a
			// one-pixel-wide image adds nothing.
			for(int y = 0; y < bmp.Height; y++)
				for(int x = 0; x + 1 < bmp.Width; x++)
					hist[Bin(Distance(bmp.GetPixel(x, y), bmp.GetPixel(x + 1, y)), bins, min, max)] += 1.0 / ((bmp.Width - 1) * bmp.Height);
			return hist;
		}

		public ArrayList Train(Bitmap bmp, int w, int h)
		{
			Logger theLogger = new Logger();
			BitmapEx bit = new BitmapEx(bmp);
			bit.Resample (w, h);
			bit.GrayScale ();
			int nbImages = 1;
			// After GrayScale a gray level v packs to v * 65793; e.g. gray 128 gives 8421504 * 16
			// / 16777215, about 8.03, so bin 8.
			double[] color = CreateColorHistogram (bit, 16, 0x000000, 0xffffff);
			double[] texture = CreateTextureHistogram (bit, 9, 0, 1);
			int nbInputs = color.Length + texture.Length;

			ArrayList patterns = new ArrayList();
			
			int i;
			AdalinePattern adaPat;
			for(i = 0; i < nbImages; i++)
			{
				adaPat = new AdalinePattern(theLogger, nbInputs, 1);
				int j;
				for(j = 0; j < color.Length; j++)
					adaPat.SetInValue(j, color[j]);
				for(j = 0; j < texture.Length; j++)
					adaPat.SetInValue(color.Length + j, texture[j]);
				patterns.Add(adaPat);
			}
			
			// Every call builds a new network, so Run uses the network from the latest Train.
			m_son = new SelfOrganizingNetwork(theLogger, nbInputs, 10, 10,
				dInitialSonOneLearningRate, dFinalSonOneLearningRate, 
				nInitialSonOneNeighborhoodSize, nFinalSonOneNeighborhoodSize,
				nNeighborhoodDecrementInterval, nNumberOfSonOneIterations);

			int nIterNumber = 0;
			// Each pass feeds and runs every pattern, then calls Learn and Epoch once.
			for(nIterNumber = 0; nIterNumber < nNumberOfSonOneIterations; nIterNumber++)
			{
				int nInputNumber;
				for(nInputNumber = 0; nInputNumber < nbImages; nInputNumber++)
				{
					m_son.SetValue((Pattern) patterns[nInputNumber]);
					m_son.Run();
				}
				m_son.Learn();
				m_son.Epoch();
			}		
			ArrayList result = null;
			// After training the pattern is run once more, and that output is returned.
			for (int nInputNumber = 0; nInputNumber < nbImages; nInputNumber++)
			{
				m_son.SetValue((Pattern) patterns[nInputNumber]);
				result = m_son.Run ();
			}
			return result;
		}
		/// <summary>
		/// Uses the same feature extraction as Train; the bin counts are fixed, so the vector has
		/// 25 values whatever w and h are.
		/// </summary>
		public ArrayList Run(Bitmap bmp, int w, int h)
		{
			Logger theLogger = new Logger();
			BitmapEx bit = new BitmapEx(bmp);
			bit.Resample (w, h);
			bit.GrayScale ();
			int nbImages = 1;
			double[] color = CreateColorHistogram (bit, 16, 0x000000, 0xffffff);
			double[] texture = CreateTextureHistogram (bit, 9, 0, 1);
			int nbInputs = color.Length + texture.Length;

			ArrayList patterns = new ArrayList();
			
			int i;
			AdalinePattern adaPat;
			for(i = 0; i < nbImages; i++)
			{
				adaPat = new AdalinePattern(theLogger, nbInputs, 1);
				int j;
				for(j = 0; j < color.Length; j++)
					adaPat.SetInValue(j, color[j]);
				for(j = 0; j < texture.Length; j++)
					adaPat.SetInValue(color.Length + j, texture[j]);
				patterns.Add(adaPat);
			}
			ArrayList result = null;
			for (int nInputNumber = 0; nInputNumber < nbImages; nInputNumber++)
			{
				m_son.SetValue((Pattern) patterns[nInputNumber]);
				result = m_son.Run ();
			}
			return result;
		}

		public double Compare(ArrayList out1, ArrayList out2)
		{
			// Lists of different lengths return 0, the same value identical lists give.
			if(out1.Count != out2.Count)
				return 0;
			double rtn = 0;
			double dist;
			for(int i = 0; i < out1.Count; i++) 
			{
				// The unboxing cast requires each element to be a boxed double; any other type
				// throws InvalidCastException.
				dist = (double)out1[i] - (double)out2[i];
				rtn += dist * dist;
			}
			return Math.Sqrt(rtn);
		}


	}
}
