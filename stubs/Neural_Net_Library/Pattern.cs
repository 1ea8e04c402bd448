// Stand-in for Neural_Net_Library's Pattern and AdalinePattern, an outside library that can't be
// had here: only the members that PicLib calls.
using SharpUtils;

namespace Neural_Net_Library
{
	/// <summary>
	/// Holds a pattern's input values.
	/// </summary>
	public class Pattern
	{
		protected	Logger		m_Logger;
		private		double[]	m_dInValues;


		public Pattern(Logger log, int nInputs)
		{
			m_Logger = log;
			m_dInValues = new double[nInputs];
		}


		public double GetInValue(int nIndex)
		{
			return m_dInValues[nIndex];
		}


		public void SetInValue(int nIndex, double dValue)
		{
			m_dInValues[nIndex] = dValue;
		}
	}


	/// <summary>
	/// A pattern for an Adaline network; the self-organising map reads only its inputs.
	/// </summary>
	public class AdalinePattern : Pattern
	{
		public AdalinePattern(Logger log, int nInputs, int nOutputs)
			: base(log, nInputs)
		{
		}
	}
}
