/*
 * Exercises SharpUtils' DebugLevel, DirectoryDetails, FileDetails, FileCopy and Logger on files in
 * the per-test folder from TempFolderTest. Copy targets are written longer than their sources, so
 * equal text after a copy also proves the target was truncated. The event-log test points Mono's
 * event log at a folder of its own, so it runs without a system log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using SharpUtils;
using Xunit;

namespace Tests
{
	public class SharpUtilsTests : TempFolderTest
	{
		/// <summary>
		/// Writes the text to a file in the test folder and returns its plain path, not a URL.
		/// </summary>
		private string Write(string strName, string strText)
		{
			string strPath = Path.Combine(m_strFolder, strName);
			File.WriteAllText(strPath, strText);
			return strPath;
		}

		[Fact]
		public void DebugLevelPassesEverythingAtAllAndErrorLevelsOtherwise()
		{
			// With the enum order All, Errors, WarningsAndErrors, a level passes when it is not
			// below the one set. So All lets Errors through, while Errors stops All but passes
			// WarningsAndErrors.
			Assert.True(new DebugLevel(DebugLevelSet.All).TestDebugLevel(DebugLevelSet.Errors));
			DebugLevel level = new DebugLevel(DebugLevelSet.Errors);
			Assert.False(level.TestDebugLevel(DebugLevelSet.All));
			Assert.True(level.TestDebugLevel(DebugLevelSet.WarningsAndErrors));
		}

		[Fact]
		public void DirectoryDetailsOpensAFolderAndReportsAnEmptyPath()
		{
			DirectoryDetails details = new DirectoryDetails(m_strFolder);
			Assert.False(details.Error);
			Assert.True(details.GetDirectoryInfo.Exists);
			// An empty path fails to open and sets Error with a message; the earlier successful
			// open had left Error false.
			Assert.False(details.Open(""));
			Assert.True(details.Error);
			Assert.NotEmpty(details.ErrorMessage);
		}

		[Fact]
		public void FileDetailsMarksOnlyAMissingFileNew()
		{
			string strPath = Path.Combine(m_strFolder, "new.txt");
			// The first open finds no file and so marks it new. Disposing before the second open
			// lets that open find the file now present and report no error.
			using(FileDetails details = new FileDetails(strPath))
			{
				Assert.True(details.NewFile);
			}
			using(FileDetails details = new FileDetails(strPath))
			{
				Assert.False(details.NewFile);
				Assert.False(details.Error);
			}
			FileDetails invalid = new FileDetails();
			// Constructed without a path, Open("") must fail and set Error.
			Assert.False(invalid.Open(""));
			Assert.True(invalid.Error);
		}

		[Fact]
		public void CopyFileCopiesByPathStreamAndFileDetails()
		{
			string strFrom = Write("from.txt", "source text");
			// Each target is longer than "source text", so the final text check also shows that
			// leftover bytes were cut off.
			string[] targets = Enumerable.Range(0, 5).Select(i => Write(i + ".txt", "an existing, longer target")).ToArray();
			FileCopy copy = new FileCopy();
			// The five calls cover a path, a stream and FileDetails on each side.
			Assert.True(copy.CopyFile(strFrom, targets[0]));
			Assert.True(copy.CopyFile(File.OpenRead(strFrom), targets[1]));
			Assert.True(copy.CopyFile(strFrom, File.OpenWrite(targets[2])));
			Assert.True(copy.CopyFile(File.OpenRead(strFrom), File.OpenWrite(targets[3])));
			Assert.True(copy.CopyFile(new FileDetails(strFrom), new FileDetails(targets[4])));
			foreach(string strTarget in targets)
			{
				Assert.Equal("source text", File.ReadAllText(strTarget));
			}

			// A missing source returns false and names the file in ErrorMessage.
			Assert.False(copy.CopyFile(Path.Combine(m_strFolder, "missing.txt"), targets[0]));
			Assert.True(copy.Error);
			Assert.Contains("missing.txt", copy.ErrorMessage);
		}

		[Fact]
		public void CopyCheckedFileCopiesOnlyOverAMissingOrOlderTarget()
		{
			string strFrom = Write("from.txt", "short");
			string strTarget = Path.Combine(m_strFolder, "target.txt");
			FileCopy copy = new FileCopy();
			Assert.True(copy.CopyCheckedFile(strFrom, strTarget));
			Assert.Equal("short", File.ReadAllText(strTarget));

			// Rewriting the target with longer text and dating it an hour back makes it older than
			// the source, so the copy goes ahead and shortens it.
			Write("target.txt", "a much longer older target text");
			File.SetLastWriteTime(strTarget, DateTime.Now.AddHours(-1));
			Assert.True(copy.CopyCheckedFile(strFrom, strTarget));
			Assert.Equal("short", File.ReadAllText(strTarget));

			Write("target.txt", "a much longer older target text");
			File.SetLastWriteTime(strTarget, DateTime.Now.AddHours(-1));
			using(FileDetails from = new FileDetails(strFrom))
			using(FileDetails to = new FileDetails(strTarget))
			{
				Assert.True(copy.CopyCheckedFile(from, to));
			}
			Assert.Equal("short", File.ReadAllText(strTarget));

			// A target dated an hour ahead is newer, so the copy is skipped and returns false.
			// Error stays false because skipping is not a failure.
			File.SetLastWriteTime(strTarget, DateTime.Now.AddHours(1));
			Assert.False(copy.CopyCheckedFile(strFrom, strTarget));
			Assert.False(copy.Error);
		}

		private XmlElement ReadLog(string strPath)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(strPath);
			return doc.DocumentElement;
		}

		[Fact]
		public void LoggerWritesEntriesToAnXmlDocument()
		{
			string strPath = Path.Combine(m_strFolder, "log.xml");
			Logger logger = new Logger(strPath, "Doc");
			logger.Log(DebugLevelSet.Errors, "first");
			// Time elements and a message prefix appear only once UseTimeStamp is on. The third
			// Log argument names the element, which otherwise takes the level's name.
			logger.UseTimeStamp = true;
			logger.Log(DebugLevelSet.WarningsAndErrors, "second", "Entry");
			logger.Close();

			XmlElement root = ReadLog(strPath);
			Assert.Equal("Doc", root.Name);
			Assert.Null(root["Errors"]["Time"]);
			Assert.Equal("Errors", root["Errors"]["Priority"].InnerText);
			Assert.Equal("first", root["Errors"]["Message"].InnerText);
			Assert.NotNull(root["Entry"]["Time"]);
			Assert.Equal("WarningsAndErrors", root["Entry"]["Priority"].InnerText);
			// Only the ending " second" is checked; whatever prefix comes before it is not.
			Assert.EndsWith(" second", root["Entry"]["Message"].InnerText);
		}

		/// <summary>
		/// NoInlining keeps the copy in its own frame, so it becomes unreachable once this method
		/// returns and the collection below can finalize it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void LogFromACopy(Logger logger)
		{
			new Logger(logger).Log(DebugLevelSet.All, "from the copy");
		}

		[Fact]
		public void LoggerCopyWritesToTheSameFile()
		{
			string strPath = Path.Combine(m_strFolder, "log.xml");
			Logger logger = new Logger(strPath, "Doc");
			LogFromACopy(logger);
			// Collecting and waiting for finalizers before the original logs again shows that the
			// file stays writable after the copy is gone.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			logger.Log(DebugLevelSet.Errors, "after the copy is gone");
			logger.Close();
			Assert.Equal("from the copy", ReadLog(strPath)["All"]["Message"].InnerText);
			Assert.Equal("after the copy is gone", ReadLog(strPath)["Errors"]["Message"].InnerText);
		}

		[Fact]
		public void LoggerWritesLevelsToTheEventLog()
		{
			// The local: setting makes Mono keep event logs as files under the test folder.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(m_strFolder, "events"));
			// The first logger leaves a stale entry. The second opens with clear set, so only its
			// three entries remain.
			Logger stale = new Logger("SharpUtilsTests", false);
			stale.Log(DebugLevelSet.All, "stale");
			stale.Close();

			Logger logger = new Logger("SharpUtilsTests", true);
			logger.Log(DebugLevelSet.All, "information");
			logger.Log(DebugLevelSet.Errors, "error");
			logger.Log(DebugLevelSet.WarningsAndErrors, "warning", "Entry");
			logger.Close();

			EventLog log = new EventLog("SharpUtilsTests");
			// Levels map to entry types as All to Information, Errors to Error and
			// WarningsAndErrors to Warning. The element name "Entry" does not reach the event log.
			Assert.Equal(new[] { "Information information", "Error error", "Warning warning" },
				log.Entries.Cast<EventLogEntry>().Select(e => e.EntryType + " " + e.Message));
		}
	}
}
