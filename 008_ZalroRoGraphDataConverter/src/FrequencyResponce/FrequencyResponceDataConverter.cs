using System;
using System.Runtime.InteropServices;

namespace ZalroRo.GraphDataConverter.FrequencyResponce
{
	public partial class FrequencyResponceDataConverter
	{
		/// <summary>
		/// Number of the measurement passed to the next ToGraphData, from 1.
		/// </summary>
		public int MeasurementCount
		{
			get { return measurementCount_; }
			set { measurementCount_ = value; }
		}

		/// <summary>
		/// Gain [dB] and phase [deg] of the feedback (column 1) over the command (column 0) at bins
		/// 1..graphDataLength of 2 * graphDataLength samples (zero-padded when fewer rows), averaged
		/// with the graphs of measurements 1..MeasurementCount - 1.
		/// </summary>
		public unsafe void ToGraphData(int[,] readBuffer, ref double[] ampl, ref double[] phase)
		{
			ConvertParameter parameter = (ConvertParameter)convertParameter_;
			int n = parameter.GraphDataLength * 2;
			double* data = (double*)parameter.FftData;
			// The command goes in the real part and the feedback in the imaginary part of one transform.
			for (int i = 0; i < n; i++)
			{
				bool valid = i < readBuffer.GetLength(0);
				data[2 * i] = valid ? readBuffer[i, 0] : 0.0;
				data[2 * i + 1] = valid ? readBuffer[i, 1] : 0.0;
			}
			FftConverter.ExecuteFft(fftWindowType_, data, n * 2);

			double weight = (measurementCount_ > 1) ? measurementCount_ - 1 : 0;
			for (int k = 1; k <= parameter.GraphDataLength; k++)
			{
				double zr = data[2 * k], zi = data[2 * k + 1];
				double mr = data[2 * (n - k)], mi = data[2 * (n - k) + 1];
				// 2 * Command = Z[k] + conj(Z[n-k]), 2i * Feedback = Z[k] - conj(Z[n-k]).
				double cr = zr + mr, ci = zi - mi;
				double fr = zi + mi, fi = mr - zr;
				double gain = 10.0 * Math.Log10((fr * fr + fi * fi) / (cr * cr + ci * ci));
				double deg = Math.Atan2(fi * cr - fr * ci, fr * cr + fi * ci) * 180.0 / Math.PI;
				amplGraphData_[k - 1] = (amplGraphData_[k - 1] * weight + gain) / (weight + 1);
				phaseGraphData_[k - 1] = (phaseGraphData_[k - 1] * weight + deg) / (weight + 1);
			}
			ampl = (double[])amplGraphData_.Clone();
			phase = (double[])phaseGraphData_.Clone();
		}

		private void Initialize(FftWindowTypes fftWindowType, Int32 graphDataLength)
		{
			fftWindowType_ = fftWindowType;
			ConvertParameter parameter = new ConvertParameter();
			parameter.GraphDataLength = graphDataLength;
			parameter.FftData = Marshal.AllocHGlobal(sizeof(double) * graphDataLength * 4);
			convertParameter_ = parameter;
			amplGraphData_ = new double[graphDataLength];
			phaseGraphData_ = new double[graphDataLength];
		}

		private void finalize_native()
		{
			if (convertParameter_ != null)
			{
				ConvertParameter parameter = (ConvertParameter)convertParameter_;
				Marshal.FreeHGlobal(parameter.FftData);
			}
		}

		~FrequencyResponceDataConverter()
		{
			Dispose(false);
		}
	}
}
