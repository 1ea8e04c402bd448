using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace PicLib.EqImage
{
	/// <summary>
	/// This class contain image comparator algorithm
	/// </summary>
	public class CEqImage 
	{
		/// <summary>
		/// Normalized image width.
		/// </summary>
		private int m_iWidth;
		/// <summary>
		/// Normalized image height.
		/// </summary>
		private int m_iHeight;
		/// <summary>
		/// Size of block used for calculation.
		/// </summary>
		private int m_iBlockSize;
		/// <summary>
		/// Image comparator feature signature size.
		/// </summary>
		private int m_iSizeSignature;

		/// <summary>
		/// Public constructor.
		/// </summary>
		/// <param name="width">Normalized image width.</param>
		/// <param name="height">Normalized image height.</param>
		/// <param name="signsize">Signature vector size.</param>
		/// <param name="blocksize">Block size.</param>
		public CEqImage(int width, int height, int signsize, int blocksize)
		{
			m_iWidth = width;
			m_iHeight = height;
			m_iSizeSignature = signsize;
			m_iBlockSize = blocksize;
		}
		public double Compare(String url1, String url2)
		{
			double rtn = -1;
			BitmapEx img1 = BitmapEx.loadImage(url1);
			if(img1 != null)
			{
				BitmapEx img2 = BitmapEx.loadImage(url2);
				if (img2 != null)
					return Compare(img1, img2);
			}
			return rtn;
		}
		/// <summary>
		/// Compare two images
		/// </summary>
		/// <param name="img1">Image object 1.</param>
		/// <param name="img2">Image object 2.</param>
		/// <returns>Distance between images.</returns>
		protected double Compare(BitmapEx img1, BitmapEx img2) 
		{
			
			Signature s1 = getSignature (img1);
			Signature s2 = getSignature (img2);
			if (s1 != null && s2 != null)
				return Compare(s1, s2);
            return -1;
		}

		/// <summary>
		/// Compare two signatures and find distance and anti-similarity between images.
		/// </summary>
		/// <param name="signature1">Signature 1.</param>
		/// <param name="signature2">Signature 2.</param>
		/// <returns>Euclidian distance.</returns>
		public double Compare(Signature signature1, Signature signature2) 
		{
			double rtn = 0;
			//calc euclidian distance
			for(int x=0; x < signature1.getSize (); x++)
			{
				double dist = (signature1.m_KeySignature[ x ] - signature2.m_KeySignature[ x ]);
				rtn += dist * dist;
			}
			return Math.Sqrt(rtn);
		}

		/// <summary>
		/// Calculate signature vector for BitmapEx object.
		/// </summary>
		/// <param name="img">BitmapEx object.</param>
		/// <returns>Signature vector.</returns>
		public Signature getSignature(BitmapEx img) 
		{
			BitmapEx dest = new BitmapEx (img);
			//resample and convert to graycale image
			dest.Resample (m_iWidth ,m_iHeight);
			dest.GrayScale ();

			Bitmap bmp = dest.FFT2 ();
			Signature s = new Signature(m_iSizeSignature);
			int nIndex = 0;
			for(int i = 0; i < m_iHeight; i += m_iBlockSize) 
			{
				for(int j = 0; j < m_iWidth; j += m_iBlockSize) 
				{
					s.m_KeySignature[ nIndex ] = 0;
					//find average density over the block
					int c = 0;				
					for(int m=0; m < m_iBlockSize; m++) 
					{
						for(int n=0; n < m_iBlockSize; n++) 
						{							
							c += bmp.GetPixel (j + n, i + m).B;
						}
					}
					s.m_KeySignature[ nIndex ] = Math.Sqrt(c);
					nIndex++;
				}
			}
			s.Normalize ();

			return s;
		}
		/// <summary>
		/// Compare Jpeg in byte array.
		/// </summary>
		/// <param name="img1">byte array.</param>
		/// <param name="img2">byte array.</param>
		/// <returns>Distance rate.</returns>
		public double Compare(byte[] img1, byte[] img2) 
		{
			double rtn = -1;
			BitmapEx bmp1 = new BitmapEx (new System.IO.MemoryStream (img1));
			if (bmp1 != null) 
			{
				BitmapEx bmp2 = new BitmapEx (new System.IO.MemoryStream (img2));
				if (bmp2 != null)
                    return Compare(bmp1, bmp2);
			}
			return rtn;
		}
		public double Compare(String url1, BitmapEx img2)
		{
			double rtn = -1;
			BitmapEx img1 = BitmapEx.loadImage(url1);
			if(img1 != null && img2 != null)
				return Compare(img1, img2);
			return rtn;
		}
		public double Compare(String url1, Signature signature2)
		{
			double rtn = -1;
			BitmapEx img1 = BitmapEx.loadImage(url1);
			if(img1 != null)
			{
				Signature s1 = getSignature (img1);
				if (s1 != null && signature2 != null)
					return Compare(s1, signature2);
			}			
			return rtn;
		}


		/// <summary>
		/// Compare bitmaps using Converter. 
		/// Convert bitmaps to 32-bit png and convert to byte array.
		/// </summary>
		/// <param name="bmp1">BitmapEx object.</param>
		/// <param name="bmp2">BitmapEx object.</param>
		/// <returns></returns>
		public double CompareWithConverter(BitmapEx bmp1, BitmapEx bmp2)
		{

			double rtn = 0;
			//resample and convert to graycale image
			bmp1 = new BitmapEx (bmp1);
			bmp2 = new BitmapEx (bmp2);
			bmp1.Resample (m_iWidth ,m_iHeight);
			bmp2.Resample (m_iWidth ,m_iHeight);
			bmp1.GrayScale ();
			bmp2.GrayScale ();
			double dist;
			ImageConverter converter = new ImageConverter ();
			byte[] buffer1 = (byte[]) converter.ConvertTo (bmp1.GetBitmap (), typeof (byte[]));
			byte[] buffer2 = (byte[]) converter.ConvertTo (bmp2.GetBitmap (), typeof (byte[]));

			SHA256 sha256 = new SHA256Managed();
			byte[] hash1 = sha256.ComputeHash(buffer1);
			byte[] hash2 = sha256.ComputeHash(buffer2);

			for(int x = 0; x < hash1.Length && x < hash2.Length; x++) 
			{
				dist = hash1[x] - hash2[x];
				rtn += dist * dist;
			}
			return Math.Sqrt(rtn);
		}
	}
}
