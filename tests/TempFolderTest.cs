using System;
using System.IO;

namespace Tests
{
	/// <summary>
	/// Gives each test a temporary folder of its own, deleted afterwards.
	/// </summary>
	public abstract class TempFolderTest : IDisposable
	{
		protected string m_strFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		protected TempFolderTest()
		{
			Directory.CreateDirectory(m_strFolder);
		}

		public void Dispose()
		{
			Directory.Delete(m_strFolder, true);
		}
	}
}
