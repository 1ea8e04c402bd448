using System;
using System.Text;
using System.IO;

namespace SharpUtils
{
	/// <summary>
	/// Each public copy method reports failure through Error and ErrorMessage instead of throwing.
	/// Stream fields are shared, so one instance must not run two copies at once.
	/// </summary>
	public class FileCopy
	{
		/// <summary>
		/// Buffer size is this times Modifier; with a Modifier of 4 each read is 4096 bytes.
		/// </summary>
		private			const			int				nSize = 1024;

		private			bool			bError;
		private			StringBuilder	strError;
		private			FileStream		streamFromFile;
		private			FileStream		streamToFile;



		public bool Error
		{
			get { return bError; }
		}


		public string ErrorMessage
		{
			get { return strError.ToString(); }
		}


		public int Modifier
		{
			get { return nModifier;}
			set { nModifier=value;}
		}


		private int nModifier=1;


		public FileCopy()
		{
			bError = false;
			strError = new StringBuilder();
			strError.Remove(0, strError.Length);
		}


		/// <summary>
		/// Sets streamFromFile when bFromFile is true, otherwise streamToFile. Create truncates an
		/// existing target.
		/// </summary>
		private bool OpenFile(string strFile, bool bFromFile)
		{


			bError = false;
			strError.Remove(0, strError.Length);
			// open a file and return a file stream

			try
			{
				if(bFromFile==true)
				{
					streamFromFile = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				}
				else
				{
					streamToFile = new FileStream(strFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				}
				
			}
			catch (System.ArgumentNullException e)
			{
				bError = true;
				strError.Append("Error opening file "+strFile+" reason "+e.Message);
				
			}
			catch(System.IO.PathTooLongException e)
			{
				bError = true;
				strError.Append("Error opening file "+strFile+" reason "+e.Message);

			}
			catch(System.ArgumentOutOfRangeException e)
			{
				bError = true;
				strError.Append("Error opening file "+strFile+" reason "+e.Message);

			}
			catch(System.ArgumentException e)
			{
				bError = true;
				strError.Append("Error opening file "+strFile+" reason "+e.Message);
	
			}
			catch(System.IO.FileNotFoundException e)
			{
				bError = true;
				strError.Append("Error opening file "+strFile+" reason "+e.Message);

			}
			catch(System.IO.DirectoryNotFoundException e)
			{
				bError = true;
				strError.Append("Error opening file "+strFile+" reason "+e.Message);

			}
			catch(System.IO.IOException e)
			{
				bError = true;
				strError.Append("Error opening file "+strFile+" reason "+e.Message);

			}
			catch(System.Security.SecurityException e)
			{
				bError = true;
				strError.Append("Error opening file "+strFile+" reason "+e.Message);

			}
			catch(System.UnauthorizedAccessException e)
			{
				bError = true;
				strError.Append("Error opening file "+strFile+" reason "+e.Message);

			}

			// then check for an error if none return true
			if(bError==false)
			{
				return true;
			}
			else
			{
				return false;
			}

		}


		/// <summary>
		/// Copies from the current position of the source to the end without closing either stream;
		/// the caller closes them.
		/// </summary>
		private bool Copy()
		{
			bError = false;
			strError.Remove(0, strError.Length);

			// copy from the source stream to the target stream don't close
			// the streams
			try
			{
				int nBytesRead = 0;
				byte[] buffer = new byte[nSize*nModifier];


				nBytesRead = streamFromFile.Read(buffer, 0, nSize*nModifier);
				while(nBytesRead!=0)
				{
					streamToFile.Write(buffer, 0, nBytesRead);
					nBytesRead = streamFromFile.Read(buffer, 0, nSize*nModifier);

					if(nBytesRead==0)
					{
						break;
					}
				}
				// write out the rest of the bits
				streamToFile.Write(buffer, 0, nBytesRead);
				// drop what an existing target held past the copied bytes
				streamToFile.SetLength(streamToFile.Position);
			}
			catch(System.ArgumentNullException e)
			{
				strError.Append("Error opening the file "+streamFromFile.Name+" reason "+e.Message);
				bError = true;

			}
			catch(System.ArgumentException e)
			{
				bError = true;
				strError.Append("Error opening the file "+streamFromFile.Name+" reason "+e.Message);

			}
			catch(System.IO.IOException e)
			{
				strError.Append("Error reading/writing to the file "+streamFromFile.Name+" reason "+e.Message);
				bError = true;

			}
			catch(System.NotSupportedException e)
			{
				strError.Append("Error reading/writing to the file "+streamFromFile.Name+" reason "+e.Message);
				bError = true;
			}
			catch(System.ObjectDisposedException e)
			{
				strError.Append("Error reading/writing to the file "+streamFromFile.Name+" reason "+e.Message);
				bError = true;

			}
			
			if(bError==false)
			{
				return true;
			}
			else
			{
				return false;
			}
		}



		/// <summary>
		/// Text-based copy that rereads the source from its start; it is not called by the public
		/// methods.
		/// </summary>
		private bool CopyStream()
		{
			bError = false;
			strError.Remove(0, strError.Length);
			// copy from the source stream to the target stream don't close
			// the streams
			try
			{
				StreamReader sourceReader = new StreamReader(streamFromFile);
				StreamWriter destinationWriter = new StreamWriter(streamToFile); 
				StreamReader destinationReader = new StreamReader(streamFromFile, sourceReader.CurrentEncoding);
				destinationReader.BaseStream.Seek(0, SeekOrigin.Begin);
				destinationWriter.AutoFlush = true;
				destinationWriter.Write(destinationReader.ReadToEnd());
			}
			catch(System.ArgumentException e)
			{
				strError.Append("Error an argument exception was thrown due to the different encodings between the reading and writing streams "+e.Message);
				bError = true;

			}
			catch(System.ObjectDisposedException e)
			{
				strError.Append("Error the file trying to be written has been disposed "+streamFromFile.Name+" reason "+e.Message);
				bError = true;

			}
			catch(System.NotSupportedException e)
			{
				strError.Append("Error the stream writer is at the end of the stream "+streamFromFile.Name+" reason "+e.Message);
				bError = true;

			}
			catch(System.OutOfMemoryException e)
			{
				strError.Append("Error not enough memory to read the stream "+streamFromFile.Name+" reason "+e.Message);
				bError = true;

			}
			catch(System.IO.IOException e)
			{
				strError.Append("Error io Exception reading the stream "+streamFromFile.Name+" reason "+e.Message);
				bError = true;

			}
			
			if(bError==false)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Closes the streams it opened on both success and failure.
		/// </summary>
		public bool CopyFile(string strFromFile, string strToFile)
		{
			// open the streams
			if(OpenFile(strFromFile, true)==false)
			{
				bError = true;
				return false;
			}
			if(OpenFile(strToFile, false)==false)
			{
				streamFromFile.Close();
				bError = true;
				return false;
			}

			if(Copy()==true)
			{
				
				// return streams
				streamFromFile.Close();
				streamToFile.Close();
				bError = false;
				return true;
			
			}

			// return an error
			streamFromFile.Close();
			streamToFile.Close();
			bError=true;
			return false;

		}
		
		/// <summary>
		/// Copies when the target does not exist or the source was written later. FileDetails opens
		/// both with OpenOrCreate, so a missing target is created before the check.
		/// </summary>
		public bool CopyCheckedFile(string strFromFile, string strToFile)
		{
			FileDetails fromDetails = new FileDetails(strFromFile);
			FileDetails toDetails = new FileDetails(strToFile);
			bool bCopy=false;
			// check if to file exists
			if(toDetails.GetInfo.Exists==false)
			{
				bCopy = true;
			}

			// if date from is greater than date to copy
			if(fromDetails.GetInfo.LastWriteTime > toDetails.GetInfo.LastWriteTime)
			{
				bCopy = true;
			}

			// if bCopy is true does not bother checking dates etc just copies
			if(bCopy==true)
			{
				streamFromFile = fromDetails.GetStream;
				streamToFile = toDetails.GetStream;

				if(Copy()==true)
				{
				
					// return streams
					streamFromFile.Close();
					streamToFile.Close();
					fromDetails.Dispose();
					toDetails.Dispose();
					bError = false;
					return true;
			
				}


				// return an error
				fromDetails.Dispose();
				toDetails.Dispose();
				bError=true;
				return false;
			}

			// otherwise return false
			fromDetails.Dispose();
			toDetails.Dispose();
			// Returns false with Error cleared when no copy is needed, so Error tells "skipped"
			// apart from "failed".
			bError = false;
			return false;
		}


		



		/// <summary>
		/// Closes the passed source stream on both success and failure.
		/// </summary>
		public bool CopyFile(FileStream streamFromFile, string strToFile)
		{
			this.streamFromFile = streamFromFile;

			if(OpenFile(strToFile, false)==false)
			{
				bError = true;
				return false;
			}

			if(Copy()==true)
			{
				// return streams
				this.streamFromFile.Close();
				streamToFile.Close();
				bError = false;
				return true;
			}
			
			// return an error
			this.streamFromFile.Close();
			streamToFile.Close();
			bError=true;
			return false;
		}


		
		public bool CopyFile(string strFromFile, FileStream streamToFile)
		{
			this.streamToFile = streamToFile;

			// open the file to copy to
			if(OpenFile(strFromFile, true)==false)
			{
				bError = true;
				return false;
			}
			
			if(Copy()==true)
			{
				
				// return streams
				streamFromFile.Close();
				this.streamToFile.Close();
				bError = false;
				return true;
				
			}

			// return an error
			streamFromFile.Close();
			this.streamToFile.Close();
			bError=true;
			return false;
		}


		public bool CopyFile(FileStream streamFromFile, FileStream streamToFile)
		{
			this.streamFromFile = streamFromFile;
			this.streamToFile = streamToFile;


			if(Copy()==true)
			{
				// return streams
				this.streamFromFile.Close();
				this.streamToFile.Close();
				bError = false;
				return true;
			}

			// return an error
			bError=true;
			return false;
		}


		/// <summary>
		/// Both FileDetails streams are closed here on success, so the instances cannot copy again.
		/// </summary>
		public bool CopyFile(FileDetails fileDetailsFromFile, FileDetails fileDetailsToFile)
		{
			streamFromFile = fileDetailsFromFile.GetStream;
			streamToFile = fileDetailsToFile.GetStream;

			if(Copy()==true)
			{
				// return streams
				streamFromFile.Close();
				streamToFile.Close();
				bError = false;
				return true;
			}

			// return an error
			bError=true;
			return false;

		}


		/// <summary>
		/// When no copy is needed both streams are closed; on a successful copy they are left open
		/// for the caller.
		/// </summary>
		public bool CopyCheckedFile( FileDetails fileDetailsFromFile, FileDetails fileDetailsToFile)
		{
			bool bCopy=false;

			streamFromFile = fileDetailsFromFile.GetStream;
			FileInfo fileFromInfo = fileDetailsFromFile.GetInfo;
			streamToFile = fileDetailsToFile.GetStream;
			FileInfo fileToInfo = fileDetailsToFile.GetInfo;



			// check if to file exists
			if(fileToInfo.Exists==false)
			{
				bCopy = true;
			}
			else
			{
				// if date from is greater than date to copy
				if(fileFromInfo.LastWriteTime > fileToInfo.LastWriteTime)
				{
					bCopy = true;
				}
				else
				{	// only close if not copy file
					streamFromFile.Close();
					streamToFile.Close();
				}
			}
			

			// if bCopy is true does not bother checking dates etc just copies
			if(bCopy==true)
			{
				if(Copy()==true)
				{
					// return streams
					bError = false;
					return true;
				}

			
				// return an error
				streamFromFile.Close();
				streamToFile.Close();
				bError=true;
				return false;
			}

			// otherwise return false
			bError = false;
			return false;
		}


	}
}
