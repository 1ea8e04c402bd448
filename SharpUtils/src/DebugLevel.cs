using System;

namespace SharpUtils
{
	[Serializable]
	public class DebugLevel
	{
	
		/// <summary>
		/// Static, so every DebugLevel instance overwrites this one shared value whenever its level
		/// is set.
		/// </summary>
		public static DebugLevelSet		currentLevel;
		private DebugLevelSet		nDebugLevel;
		

		public DebugLevel(DebugLevelSet level)
		{
			SetLevel(level);
		}


		/// <summary>
		/// All branches end up storing the given level unchanged; the shared static is updated as
		/// well.
		/// </summary>
		private void SetLevel(DebugLevelSet level)
		{
			currentLevel = level;
			
			if(level == DebugLevelSet.All)
			{
				nDebugLevel = DebugLevelSet.All;
			}
			else
			{
				if(level == DebugLevelSet.Errors)
				{
					nDebugLevel = DebugLevelSet.Errors;
				}
				else
				{
					nDebugLevel = level;
				}
				
			}
			

		}


		public DebugLevelSet Level
		{
			get { return nDebugLevel; }
			set { SetLevel(value); }
		}


		/// <summary>
		/// Warnings and error requests pass at any configured level, so only other levels depend on
		/// the setting.
		/// </summary>
		public bool TestDebugLevel(DebugLevelSet level)
		{
			// if it is all then do everything.
			if(nDebugLevel == DebugLevelSet.All)
			{
				return true;
			}
			
			
			// then check to see if it is on the same level
			if(nDebugLevel == level)
			{
				return true;
			}
			
			// see if it is error and above level
			// or if it is error level
			if(level == DebugLevelSet.WarningsAndErrors)
			{
				return true;
			}
			else
			{
				if(level == DebugLevelSet.Errors)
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
}
