using System;
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace PicLib.EqImage
{
	/// <summary>
	/// Summary description for Signature.
	/// </summary>
	public partial class Signature
	{
		public double[] m_KeySignature;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="size">Feature vector size.</param>
		public Signature(int size) 
		{
			m_KeySignature = new double [size];
		}

		/// <summary>
		/// Signature vector size.
		/// </summary>
		/// <returns></returns>
		public int getSize() 
		{
			return m_KeySignature.Length;
		}

		/// <summary>
		/// Scale the signature vector to unit Euclidean length.
		/// </summary>
		public void Normalize() 
		{
			double len = 0;
			foreach(double d in m_KeySignature)
				len += d * d;
			len = Math.Sqrt(len);
			if(len > 0)
			{
				for(int x = 0; x < m_KeySignature.Length; x++)
					m_KeySignature[ x ] /= len;
			}
		}
	}
}
