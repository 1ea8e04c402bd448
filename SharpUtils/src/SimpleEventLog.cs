using System;
using System.Diagnostics;

namespace SharpUtils
{
	/// <summary>
	/// Writes messages to the named event log, creating its source and log when they don't exist.
	/// </summary>
	public class SimpleEventLog
	{
		private		EventLog		eventLog;


		/// <summary>
		/// The log name is also the event source; clear empties the log before any message is
		/// written.
		/// </summary>
		public SimpleEventLog(string logName, bool clear)
		{
			if(!EventLog.SourceExists(logName))
			{
				EventLog.CreateEventSource(logName, logName);
			}
			eventLog = new EventLog(logName);
			eventLog.Source = logName;
			if(clear==true)
			{
				eventLog.Clear();
			}
		}


		public void WriteInformation(string message)
		{
			eventLog.WriteEntry(message, EventLogEntryType.Information);
		}


		public void WriteWarning(string message)
		{
			eventLog.WriteEntry(message, EventLogEntryType.Warning);
		}


		public void WriteError(string message)
		{
			eventLog.WriteEntry(message, EventLogEntryType.Error);
		}


		public void Close()
		{
			eventLog.Close();
		}
	}
}
