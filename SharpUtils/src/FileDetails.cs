/*
 * Holds a FileInfo and an open read/write FileStream for one path, creating the file if it is
 * missing, and records whether it was new. Callers read the stream through GetStream and call
 * Dispose to close it. Open can be called again on the same object, and it closes the previous
 * stream first. Failures are reported through Error and ErrorMessage instead of being thrown.
 */
using System;
using System.IO;

namespace SharpUtils
{
	[Serializable]
	public class FileDetails : IDisposable 
	{
		private	string 		strLocation;
		private string		strError;
		private bool		bError;
		private FileStream	readStream;
		private FileInfo	fileInfo;
		private bool		bNewFile;


		public bool Error
		{
			get { return bError;}
		}

		
		public string ErrorMessage
		{
			get { return strError;}
		}


		public FileInfo GetInfo
		{
			get { return fileInfo;}
		}


		public FileStream GetStream
		{
			get { return readStream;}
		}


		public bool NewFile
		{
			get { return bNewFile;}
		}


		public FileDetails()
		{
			// null constructor

		}


		public FileDetails(string strLocation)
		{
			Open(strLocation);

		}

		public void Dispose()
		{
			if(readStream!=null)
			{
				readStream.Close();
			}
		}


		public bool Open(string strLocation)
		{
			// close the stream of an earlier Open
			Dispose();
			bError = false;
			bNewFile=false;
			this.strLocation = strLocation;
			try
			{
				fileInfo = new FileInfo(strLocation);
				// NewFile has to be decided before opening, because FileMode.OpenOrCreate creates
				// the file, and after that the existence check would report it as present.
				if(fileInfo.Exists==false)
				{
					bNewFile=true;
				}
				readStream = fileInfo.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				
			}
			catch(System.ArgumentNullException e)
			{
				strError="Error argument null exception thrown getting the file "+strLocation+" "+e.Message;
				bError = true;

			}
			catch(System.Security.SecurityException e)
			{
				strError="Error security exception thrown getting the file "+strLocation+" "+e.Message;
				bError = true;

			}
			catch(System.ArgumentException e)
			{
				// ArgumentNullException is caught above this handler because it derives from
				// ArgumentException, and C# rejects a general catch placed before a more specific
				// one.
				strError="Error argument exception thrown getting the file "+strLocation+" "+e.Message;
				bError = true;

			}
			catch(System.UnauthorizedAccessException e)
			{
				strError="Error unauthorised access exception thrown getting the file "+strLocation+" "+e.Message; 
				bError = true;

			}
			catch(System.IO.PathTooLongException e)
			{
				// This must stay above the IOException handler, since PathTooLongException derives
				// from IOException.
				strError="Error path too long exception thrown getting the file "+strLocation+" "+e.Message;
				bError = true;

			}
			catch(System.NotSupportedException e)
			{
				strError="Error security exception thrown getting the file "+strLocation+" "+e.Message;
				bError = true;

			}
			catch(System.IO.IOException e)
			{
				strError="Error io exception thrown getting the file "+strLocation+" "+e.Message;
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
