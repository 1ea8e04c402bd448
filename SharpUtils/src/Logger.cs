/*
 * Writes log messages to an XML file, to an event log through SimpleEventLog, or to both,
 * depending on which constructor is used. The constructors open the XML writer and write the root
 * element at once, so Close must be called to write the end tags. The copy constructor shares
 * another logger's writer and event log. Each Log call locks the instance, writes an element with
 * the priority, message and optional time, and passes some priorities on to the event log.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;


namespace SharpUtils
{
	public class Logger
	{
		private		bool					bLogToEventViewer;		
		private		bool					bLogToXMLFile;
		private		bool					bUseTimeStamp;
		private		string					strFileName;
		private		SimpleEventLog			simpleEventLog;
		private		XmlTextWriter			xmlWriter;
		/// <summary>
		/// The constructors set these only when they create the matching target, and Log and Close
		/// test them to decide where to write.
		/// </summary>
		private		bool					bUseEventLog;
		private		bool					bUseXMLFile;
		// the logger a copy was made from; holding it keeps its finaliser off the shared writer
		private		Logger					logSource;


		public bool LogToEventViewer
		{
			get {return bLogToEventViewer;}
			set {bLogToEventViewer=value;}
		}


		public bool LogToXMLFile
		{
			get {return bLogToXMLFile;}
			set {bLogToXMLFile=value;}
		}


		public bool UseTimeStamp
		{
			get {return bUseTimeStamp;}
			set {bUseTimeStamp=value;}
		}
		
	
		public string FileName
		{
			get {return strFileName;}
			set {strFileName=value;}
		}


		/// <summary>
		/// DateTime.Now is already local time, so ToLocalTime leaves it unchanged. The string uses
		/// the current culture's default format.
		/// </summary>
		public string TimeStamp
		{
			get 
			{
				DateTime time = System.DateTime.Now;
				time = time.ToLocalTime();
				return time.ToString();
			}
		
		}
		

		public Logger()
		{
			LogToEventViewer = false;
			LogToXMLFile = false;
			UseTimeStamp = false;
			bUseEventLog=false;
			bUseXMLFile=false;
		
		
		}
		

		/// <summary>
		/// A null or empty eventLogName or xmlFileName skips that target, so this can produce a
		/// logger with one target or none. documentName becomes the root element's name.
		/// </summary>
		public Logger(string eventLogName, bool clearEventLog,	string xmlFileName, string documentName)
		{
			// set up the event logger
			if(eventLogName!=null)
			{	
				if(eventLogName.Length>0)
				{
					simpleEventLog = new SimpleEventLog(eventLogName, clearEventLog);
					bUseEventLog=true;

				}
			}
			

			if(xmlFileName!=null)
			{
				if(xmlFileName.Length>0)
				{
					FileName=xmlFileName;
					xmlWriter = new XmlTextWriter(FileName,	System.Text.Encoding.UTF8);
					xmlWriter.WriteStartDocument();
					xmlWriter.WriteStartElement(documentName);
					bUseXMLFile=true;
					UseTimeStamp=false;
				}
			}
		}
		
		public Logger(string eventLogName, bool clearEventLog,	string xmlFileName, string documentName, bool useTimeStamp)
			: this(eventLogName, clearEventLog,	xmlFileName, documentName)
		{
			UseTimeStamp=useTimeStamp;
		}


		public Logger(string eventLogName, bool clearEventLog)
		{
			// set up the event logger
			if(eventLogName!=null)
			{	
				if(eventLogName.Length>0)
				{
					simpleEventLog = new SimpleEventLog(eventLogName, clearEventLog);
					bUseEventLog=true;
					bUseXMLFile=false;
					UseTimeStamp=false;
				}
			}	
		}


		public Logger(string xmlFileName, string documentName)
		{
			
			if(xmlFileName!=null)
			{
				if(xmlFileName.Length>0)
				{
					FileName=xmlFileName;
					FileStream stream;
					FileInfo file = new FileInfo(xmlFileName);
					// overwrite the file if it exists
					if(file.Exists)
					{
						file.Delete();
						// Deleting first and then using FileMode.Create means an existing log is
						// replaced, not appended to.
						stream = new FileStream(xmlFileName, FileMode.Create, FileAccess.ReadWrite,FileShare.ReadWrite, 8, true);
						xmlWriter = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
					}
					else
					{
						stream = new FileStream(xmlFileName, FileMode.OpenOrCreate, FileAccess.Write,FileShare.ReadWrite, 8, true);
						xmlWriter = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
					}
					
					// open the xmlFiles streams
					xmlWriter.WriteStartDocument();
					xmlWriter.WriteStartElement(documentName);
					bUseXMLFile=true;
					bUseEventLog=false;
					UseTimeStamp=false;
				}
			}
		}


		public Logger(string eventLogName, bool clearEventLog, bool useTimeStamp)
			: this(eventLogName, clearEventLog)
		{
			UseTimeStamp=useTimeStamp;
		}


		public Logger(string xmlFileName, string documentName, bool useTimeStamp)
			: this(xmlFileName, documentName)
		{
			UseTimeStamp=useTimeStamp;

		}
		
		/// <summary>
		/// Shares the same XmlTextWriter and event log with the source logger, so the copy logs to
		/// the same targets.
		/// </summary>
		public Logger(Logger log)
		{
			// Because the writer and event log are shared, calling Close on either logger closes
			// them for both.
			LogToEventViewer = log.LogToEventViewer;
			LogToXMLFile = log.LogToXMLFile;
			FileName = log.FileName;
			UseTimeStamp = log.UseTimeStamp;
			xmlWriter = log.xmlWriter;
			simpleEventLog = log.simpleEventLog;
			bUseXMLFile = log.bUseXMLFile;
			bUseEventLog = log.bUseEventLog;
			logSource = log;
		}


		/// <summary>
		/// The writer is closed without writing the end elements, so an unclosed log stays
		/// incomplete XML. A copy leaves the shared writer to its source.
		/// </summary>
		~Logger()
		{
			// ObjectDisposedException is ignored because Close may already have closed the writer
			// before finalisation runs.
			try
			{
				if(null!=xmlWriter && null==logSource)
					xmlWriter.Close();
			}
			catch(ObjectDisposedException)
			{}
		}


		public void Close()
		{

			if(bUseEventLog==true)
			{
				simpleEventLog.Close();
			}
			
			if(bUseXMLFile==true)
			{
				// Flushes buffered output, then closes the root element opened in the constructor
				// before closing the writer.
				xmlWriter.Flush();
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndDocument();
				xmlWriter.Close();
			}
		}


		private void WriteXML(DebugLevelSet dblPriority, string message, string type)
		{
			StringBuilder strMessage = new StringBuilder();
			
			if(UseTimeStamp==true)
			{
				strMessage.Append(TimeStamp+" ");
			}
			strMessage.Append(message);

			// type becomes the element name, so it must be a valid XML name. With UseTimeStamp
			// set, the time goes both into a Time child and in front of Message. The clock is read
			// twice, so the two values can differ.
			xmlWriter.WriteStartElement(type);
			
			if(UseTimeStamp==true)
			{
				xmlWriter.WriteElementString("Time", TimeStamp);
			}

			xmlWriter.WriteElementString("Priority", dblPriority.ToString());
			xmlWriter.WriteElementString("Message", strMessage.ToString());
			xmlWriter.WriteEndElement();
		}



		private void WriteEventLog(DebugLevelSet dblPriority, string message)
		{
			StringBuilder strMessage = new StringBuilder();
			
			if(UseTimeStamp==true)
			{
				strMessage.Append(TimeStamp+" ");
			}
			strMessage.Append(message);
		

		
			switch(dblPriority)
			{
				case DebugLevelSet.All:
					simpleEventLog.WriteInformation(strMessage.ToString());
					break;
				case DebugLevelSet.Errors:
					simpleEventLog.WriteError(strMessage.ToString());
					break;
				case DebugLevelSet.WarningsAndErrors:
					simpleEventLog.WriteWarning(strMessage.ToString());
					break;
				default:
					break;
			}
		
		}


		public void Log(DebugLevelSet dblPriority, string message)
		{
			// The lock is on this instance, so a copy from the copy constructor locks a different
			// object while writing to the same shared writer.
			lock(this)
			{
				if(bUseXMLFile==true)
				{
					WriteXML(dblPriority, message, dblPriority.ToString());
				}
				// The event log test depends on DebugLevelSet's numeric order. Only priorities
				// whose value is below WarningsAndErrors reach the event log here.
				if(dblPriority < DebugLevelSet.WarningsAndErrors)
				{
					if(bUseEventLog==true)
					{
						WriteEventLog(dblPriority, message);
					}
				}
			}
		}
		
		/// <summary>
		/// Takes the opposite event log test from the two-argument overload.
		/// </summary>
		public void Log(DebugLevelSet dblPriority, string message, string type)
		{
			lock(this)
			{
				if(bUseXMLFile==true)
				{
					WriteXML(dblPriority, message, type);
				}

				// For WarningsAndErrors itself, this overload writes a warning to the event log,
				// while the two-argument overload writes nothing there.
				if(dblPriority >= DebugLevelSet.WarningsAndErrors && bUseEventLog==true)
				{
					WriteEventLog(dblPriority, message);
				}
			}
		}
	}
}
