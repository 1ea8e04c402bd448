/*
 * Wraps creating a DirectoryInfo for a path. The exceptions its constructor can throw become an
 * Error flag and a message instead of escaping, and Open reports success as a bool.
 */
using System;
using System.IO;

namespace SharpUtils
{

	[Serializable]
	public class DirectoryDetails
	{
		private			string			strError;
		private			bool			bError;
		private			DirectoryInfo	dirInfo;
		
		
		public string ErrorMessage
		{
			get { return strError;}
		}


		public bool Error
		{
			get { return bError;}
		}


		public DirectoryInfo GetDirectoryInfo
		{
			get { return dirInfo;}
		}


		/// <summary>
		/// Leaves the DirectoryInfo null and Error false until Open is called.
		/// </summary>
		public DirectoryDetails()
		{
		}


		public DirectoryDetails(string strLocation)
		{
			Open(strLocation);
		}


		/// <summary>
		/// Error is reset on each call but ErrorMessage is not, so text from an earlier failure
		/// stays until the next failure. On failure the DirectoryInfo keeps whatever an earlier
		/// call set.
		/// </summary>
		public bool Open(string strLocation)
		{
			bError = false;
			try
			{
				dirInfo = new DirectoryInfo(strLocation);
			}
			catch(System.ArgumentNullException e)
			{
				strError ="Error getting directory information reason "+e.Message;
				bError = true;
			}
			catch(System.IO.DirectoryNotFoundException e)
			{
				strError ="Error getting directory information reason "+e.Message;
				bError = true;
			}
			catch(System.Security.SecurityException e)
			{
				strError ="Error getting the directory information reason "+e.Message;
				bError = true;
			}
			catch(System.ArgumentException e)
			{
				strError ="Error getting the directory information reason "+e.Message;
				bError = true;
			}
			catch(System.IO.PathTooLongException e)
			{
				strError ="Error getting the directory information reason "+e.Message;
				bError = true;
			}
			
			
			if(!bError)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
	}
 
}
