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
	}
}
