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

		private SelfOrganizingNetwork m_son = null;
            
		public ImageSOM(int nbIter)
		{
			nNumberOfSonOneIterations = nbIter;
		}
		private double Distance(Color c1, Color c2)
		{
			double d = c1.GetBrightness() - c2.GetBrightness();
			return d * d;
		}

		public ArrayList Train(Bitmap bmp, int w, int h)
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
			
			m_son = new SelfOrganizingNetwork(theLogger, nbInputs, 10, 10,
				dInitialSonOneLearningRate, dFinalSonOneLearningRate, 
				nInitialSonOneNeighborhoodSize, nFinalSonOneNeighborhoodSize,
				nNeighborhoodDecrementInterval, nNumberOfSonOneIterations);

			int nIterNumber = 0;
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
			ArrayList resut = null;
			for (int nInputNumber = 0; nInputNumber < nbImages; nInputNumber++)
			{
				m_son.SetValue((Pattern) patterns[nInputNumber]);
				resut = m_son.Run ();
			}
			return resut;
		}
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
			ArrayList resut = null;
			for (int nInputNumber = 0; nInputNumber < nbImages; nInputNumber++)
			{
				m_son.SetValue((Pattern) patterns[nInputNumber]);
				resut = m_son.Run ();
			}
			return resut;
		}

		public double Compare(ArrayList out1, ArrayList out2)
		{
			if(out1.Count != out2.Count)
				return 0;
			double rtn = 0;
			double aaa;
			for(int i = 0; i < out1.Count; i++) 
			{
				aaa = (double)out1[i] - (double)out2[i];
				rtn += aaa * aaa;
			}
			return Math.Sqrt(rtn);
		}


	}
}
