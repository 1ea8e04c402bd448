/*
 * Wraps a System.Drawing Bitmap and adds loading from a URL, resizing, gray conversion and a 2D
 * FFT magnitude image. A caller typically copies the image, calls Resample and then GrayScale, so
 * the blue channel holds the average intensity. It then calls FFT2, which reads only the blue
 * channel and returns a new bitmap whose blue channel holds log-scaled spectrum magnitudes. FFT2
 * uses the static FFT routine for each row and column, and uses the log2 field to size its display
 * scale.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;

namespace PicLib
{
	/// <summary>
	/// Extends Bitmap with GrayScale and FFT methods.
	/// </summary>
	public partial class BitmapEx 
	{
		/// <summary>
		/// The wrapped image. Each constructor stores a new Bitmap built from its argument,
		/// Resample swaps in a new instance and GrayScale redraws this one in place. GetBitmap
		/// returns this same instance, not a copy.
		/// </summary>
		private Bitmap m_Bitmap;
		/// <summary>
		/// Downloads the resource with the default credentials and buffers the whole response in
		/// memory before decoding. Any exception while requesting, reading or decoding returns null
		/// instead of propagating.
		/// </summary>
		static public BitmapEx loadImage(string url)
		{
			Stream s = null;
			try
			{
				WebRequest req = WebRequest.Create(url);
				req.Credentials = CredentialCache.DefaultCredentials;
				s = req.GetResponse().GetResponseStream(); 

				MemoryStream ms = new MemoryStream();
				byte[] buf = new byte[1024];
				int ret = s.Read(buf, 0, buf.Length);
				while(ret > 0)
				{
					ms.Write(buf, 0, ret);
					ret = s.Read(buf, 0, buf.Length);
				}
				s.Close();
				// Rewinds the buffer so the Bitmap decoder starts at the first byte rather than at
				// the end of the copied data.
				ms.Position = 0;
				return new BitmapEx(ms);
			}
			catch (Exception ){
				if (s != null)
					s.Close();
				return null;
			}

		}
		/// <summary>
		/// Constructor from Image object.
		/// </summary>
		/// <param name="img">Image object</param>
		public BitmapEx (Image img) 
		{
			this.m_Bitmap =  new Bitmap (img);
		}

		public BitmapEx (Stream s) 
		{
			this.m_Bitmap =  new Bitmap (s);
		}

		/// <summary>
		/// Clone constructor.
		/// </summary>
		/// <param name="b"></param>
		public BitmapEx (Bitmap b) 
		{
			m_Bitmap = new Bitmap (b);
		}
		public BitmapEx (BitmapEx b) 
		{
			m_Bitmap = new Bitmap (b.GetBitmap ());
		}

		public Bitmap GetBitmap () 
		{
			return m_Bitmap;
		}

		/// <summary>
		/// Resample (resize) the image with new width and height.
		/// </summary>
		public void Resample(int width, int height) 
		{
			// The old bitmap is disposed only after the thumbnail exists, and the thumbnail is
			// copied into a new Bitmap so the temporary image can be disposed too.
			Image img = m_Bitmap.GetThumbnailImage (width, height, null, IntPtr.Zero );
			m_Bitmap.Dispose ();
			m_Bitmap = new Bitmap (img);
			img.Dispose ();
		}

		/// <summary>
		/// Convert current image to grayscale image.
		/// </summary>
		public void GrayScale() 
		{
			Rectangle rect = new Rectangle (0, 0, m_Bitmap.Width, m_Bitmap.Height);

			const float oneThird = 1f / 3f;

			// Each output R, G and B is the mean of the input R, G and B, and alpha passes through
			// unchanged; e.g. (30, 60, 90) becomes (60, 60, 60).
			float[][]  colorMatrixElements = { 
												 new float[] {oneThird,  oneThird,  oneThird,  0,  0},
												 new float[] {oneThird,  oneThird,  oneThird,  0,  0},
												 new float[] {oneThird,  oneThird,  oneThird,  0,  0},
												 new float[] {0,        0,        0,  1,  0},
												 new float[] {    0,        0,        0,  0,  1}
											 };

			ColorMatrix matrix = new ColorMatrix (colorMatrixElements);
			ImageAttributes attr = new ImageAttributes();
			attr.SetColorMatrix(matrix);
			Graphics gr = Graphics.FromImage (m_Bitmap);
			gr.DrawImage (m_Bitmap, rect, 0, 0, m_Bitmap.Width, m_Bitmap.Height, GraphicsUnit.Pixel, attr);
			gr.Dispose ();
		}
		/// <summary>
		/// Packs the colour into a 24-bit integer with red highest and alpha ignored; e.g. (1, 2,
		/// 3) gives 65536 + 512 + 3 = 66051.
		/// </summary>
		public static int ToRgb(Color c) 
		{
			return c.R * 65536 + c.G * 256 + c.B;
		}
		/// <summary>
		/// Sets only blue, with red, green and alpha all 0. Color.FromArgb throws if val is outside
		/// 0..255, so callers clamp first.
		/// </summary>
		public static Color ConvertToColorB(int val) 
		{
			return Color.FromArgb(0, 0, val);
		}
		public Bitmap FFT2()
		{
			Bitmap dest = new Bitmap(m_Bitmap);

			int m, n, mx, my, i, j;
			// the largest powers of two that fit the bitmap
			for (m = 0; (2 << m) <= m_Bitmap.Width; ++m);
			// m is the exponent of the largest power of two not above the width; e.g. width 100
			// gives m = 6 and mx = 64. Only the mx by my top-left region is transformed, and the
			// rest of dest keeps the copied pixels.
			mx = 1 << m;
			for (n = 0; (2 << n) <= m_Bitmap.Height; ++n) ;
			my = 1 << n;

			_complex[,] f2 = new _complex[mx, my];
			for(j = 0; j < my; j++)
			{
				for(i = 0; i < mx; i++)
				{
					// Centres the blue value around zero, and the imaginary part is set equal to
					// the real part.
					f2[i, j].x = (dest.GetPixel(i, j).B) - 128;
					f2[i, j].y = f2[i, j].x;
				}
			}

			double[] px = new double[Math.Max(mx, my)];
			double[] py = new double[Math.Max(mx, my)];
			for (m = 0; (1 << m) < mx; ++m) ;
			for(j = 0; j < my; j++)
			{
				for (i = 0; i < mx; i++) 
				{
					px[i] = f2[i, j].x;
					py[i] = f2[i, j].y;
				}
				// Rows are transformed and written back first, then the column pass transforms
				// those results, which gives the 2D transform.
				FFT(true, m, px, py);
				for (i = 0; i < mx; i++) 
				{
					f2[i, j].x = px[i];
					f2[i, j].y = py[i];
				}
			}

			for (n = 0; (1 << n) < my; ++n) ;
			for(i = 0; i < mx; i++)
			{
				for (j = 0; j < my; j++) 
				{
					px[j] = f2[i, j].x;
					py[j] = f2[i, j].y;
				}
				FFT (true, n, px, py);
				for (j = 0; j < my; j++) 
				{
					f2[i, j].x = px[j];
					f2[i, j].y = py[j]; 
				}
			}

			// zoom equals max(mx, my) / 4, because the log ratio is the base-2 exponent of the
			// larger side; e.g. 64 gives 2^(6 - 4) * 4 = 16.
			double zoom = Math.Pow(2, Math.Log(Math.Max(mx, my)) / log2 - 4);
			zoom *= 4;
			for(j = 0; j < my; j++)
			{
				for(i = 0; i < mx; i++)
				{
					// Blue becomes zoom * (3 + ln|F|) clamped to 0..255; e.g. with zoom 16,
					// magnitude 1 gives 48. A zero magnitude gives negative infinity, which the
					// clamp turns into 0.
					dest.SetPixel (i, j, ConvertToColorB ((int)Math.Max(0, Math.Min(255, zoom * (3 + Math.Log(f2[i, j].abs()))))));
				}
			}
			return dest;
		}
		/// <summary>
		/// In-place radix-2 complex FFT of the first 2^m points.
		/// </summary>
		/// <param name="forward">True for the forward transform, which is divided by the point count;
		/// false for the inverse.</param>
		/// <param name="m">Log2 of the point count.</param>
		/// <param name="x">Real parts.</param>
		/// <param name="y">Imaginary parts.</param>
		public static void FFT(bool forward, int m, double[] x, double[] y)
		{
			// x and y must hold at least 2^m entries; m = 0 leaves the data unchanged.
			int n = 1 << m;
			int i, j, k, len;
			double t;
			// bit-reversal permutation
			for(i = 1, j = 0; i < n; i++)
			{
				// j counts with its bits in reverse order, so for n = 8 index 1 pairs with 4 and 3
				// with 6. Swapping only when i < j exchanges each pair once.
				for(k = n >> 1; (j & k) != 0; k >>= 1)
					j ^= k;
				j |= k;
				if(i < j)
				{
					t = x[i]; x[i] = x[j]; x[j] = t;
					t = y[i]; y[i] = y[j]; y[j] = t;
				}
			}
			// butterflies of growing length
			for(len = 2; len <= n; len <<= 1)
			{
				// The negative angle gives the forward transform and the positive angle gives the
				// inverse.
				double angle = (forward ? -2 : 2) * Math.PI / len;
				for(i = 0; i < n; i += len)
				{
					for(k = 0; k < len / 2; k++)
					{
						int a = i + k, b = a + len / 2;
						double c = Math.Cos(angle * k), s = Math.Sin(angle * k);
						double tx = x[b] * c - y[b] * s;
						double ty = x[b] * s + y[b] * c;
						x[b] = x[a] - tx;
						y[b] = y[a] - ty;
						x[a] += tx;
						y[a] += ty;
					}
				}
			}
			if(forward)
			{
				for(i = 0; i < n; i++)
				{
					x[i] /= n;
					y[i] /= n;
				}
			}
		}
		struct _complex
		{
			public double x, y;
			public double abs() 
			{
				return Math.Sqrt(x * x + y * y);
			}
		}
		/// <summary>
		/// Natural log of 2, which FFT2 uses to turn a natural log into a base-2 exponent.
		/// </summary>
		static double log2 = Math.Log(2);
	}
}
