// Stand-in for Neural_Net_Library's SelfOrganizingNetwork, an outside library that can't be had
// here: a small working Kohonen map with only the members that PicLib calls.
using System;
using System.Collections;
using SharpUtils;

namespace Neural_Net_Library
{
	/// <summary>
	/// A rows x columns Kohonen map whose nodes hold one weight per input.
	/// </summary>
	public class SelfOrganizingNetwork
	{
		protected	Logger		m_Logger;
		private		double[,,]	m_dWeights;
		private		double[]	m_dInput;
		private		int			m_nRows;
		private		int			m_nColumns;
		private		double		m_dInitialLearningRate;
		private		double		m_dFinalLearningRate;
		private		double		m_dLearningRate;
		private		int			m_nNeighborhoodSize;
		private		int			m_nFinalNeighborhoodSize;
		private		int			m_nNeighborhoodDecrementInterval;
		private		int			m_nIterations;
		private		int			m_nEpoch;
		private		int			m_nWinnerRow;
		private		int			m_nWinnerColumn;


		/// <summary>
		/// Starts every weight at a small random value.
		/// </summary>
		public SelfOrganizingNetwork(Logger log, int nInputs, int nRows, int nColumns,
			double dInitialLearningRate, double dFinalLearningRate,
			int nInitialNeighborhoodSize, int nFinalNeighborhoodSize,
			int nNeighborhoodDecrementInterval, int nIterations)
		{
			m_Logger = log;
			m_nRows = nRows;
			m_nColumns = nColumns;
			m_dInitialLearningRate = dInitialLearningRate;
			m_dFinalLearningRate = dFinalLearningRate;
			m_dLearningRate = dInitialLearningRate;
			m_nNeighborhoodSize = nInitialNeighborhoodSize;
			m_nFinalNeighborhoodSize = nFinalNeighborhoodSize;
			m_nNeighborhoodDecrementInterval = nNeighborhoodDecrementInterval;
			m_nIterations = nIterations;
			m_dInput = new double[nInputs];
			m_dWeights = new double[nRows, nColumns, nInputs];
			Random random = new Random();
			for(int r = 0; r < nRows; r++)
				for(int c = 0; c < nColumns; c++)
					for(int i = 0; i < nInputs; i++)
						m_dWeights[r, c, i] = random.NextDouble() * 0.1;
		}


		/// <summary>
		/// Takes the pattern's values as the current input.
		/// </summary>
		public void SetValue(Pattern pattern)
		{
			for(int i = 0; i < m_dInput.Length; i++)
				m_dInput[i] = pattern.GetInValue(i);
		}


		/// <summary>
		/// Keeps the node nearest the input as the winner.
		/// </summary>
		/// <returns>Each node's Euclidean distance to the input as a double, row by row.</returns>
		public ArrayList Run()
		{
			ArrayList distances = new ArrayList();
			double dBest = double.MaxValue;
			for(int r = 0; r < m_nRows; r++)
			{
				for(int c = 0; c < m_nColumns; c++)
				{
					double dSum = 0;
					for(int i = 0; i < m_dInput.Length; i++)
					{
						double d = m_dInput[i] - m_dWeights[r, c, i];
						dSum += d * d;
					}
					double dDistance = Math.Sqrt(dSum);
					if(dDistance < dBest)
					{
						dBest = dDistance;
						m_nWinnerRow = r;
						m_nWinnerColumn = c;
					}
					distances.Add(dDistance);
				}
			}
			return distances;
		}


		/// <summary>
		/// Moves the winner and the nodes within the neighbourhood size of it on the grid toward the
		/// input by the learning rate.
		/// </summary>
		public void Learn()
		{
			for(int r = Math.Max(0, m_nWinnerRow - m_nNeighborhoodSize); r <= Math.Min(m_nRows - 1, m_nWinnerRow + m_nNeighborhoodSize); r++)
				for(int c = Math.Max(0, m_nWinnerColumn - m_nNeighborhoodSize); c <= Math.Min(m_nColumns - 1, m_nWinnerColumn + m_nNeighborhoodSize); c++)
					for(int i = 0; i < m_dInput.Length; i++)
						m_dWeights[r, c, i] += m_dLearningRate * (m_dInput[i] - m_dWeights[r, c, i]);
		}


		/// <summary>
		/// Ends a pass: the learning rate moves linearly toward the final one over the iterations,
		/// and the neighbourhood shrinks by one every decrement interval, not below the final size.
		/// </summary>
		public void Epoch()
		{
			m_nEpoch++;
			m_dLearningRate = m_dInitialLearningRate + (m_dFinalLearningRate - m_dInitialLearningRate) * Math.Min(1.0, (double)m_nEpoch / m_nIterations);
			if(m_nEpoch % m_nNeighborhoodDecrementInterval == 0 && m_nNeighborhoodSize > m_nFinalNeighborhoodSize)
				m_nNeighborhoodSize--;
		}
	}
}
