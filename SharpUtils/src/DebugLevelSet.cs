using System;

namespace SharpUtils
{
	/// <summary>
	/// Debug levels, ordered so that Logger can send the levels below WarningsAndErrors to the
	/// event log.
	/// </summary>
	[Serializable]
	public enum DebugLevelSet
	{
		All,
		Errors,
		WarningsAndErrors
	}
}
