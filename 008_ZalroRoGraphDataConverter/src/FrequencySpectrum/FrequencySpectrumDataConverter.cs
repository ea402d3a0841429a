/*
 * Turns a block of integer samples into a spectrum. Initialize sets up the native FFT buffer and
 * two result arrays. Each public method runs Convert, which refills both arrays, and then returns
 * a copy of one of them. The native buffer is freed through Dispose or the finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalroRo.GraphDataConverter.FrequencySpectrum
{
	public partial class FrequencySpectrumDataConverter
	{
		/// <summary>
		/// Spectrum of buffer (2 * graphDataLength time samples, zero-padded when shorter) as the
		/// RMS of each bin 1..graphDataLength in percent of ratedValue.
		/// </summary>
		public void ToLinearGraphData(int[] buffer, ref double[] linear)
		{
			Convert(buffer);
			// The copy keeps the caller's array apart from linearGraphData_, which the next
			// Convert overwrites.
			linear = (double[])linearGraphData_.Clone();
		}

		/// <summary>
		/// The same spectrum in dB against ratedValue.
		/// </summary>
		public void ToLogGraphData(int[] buffer, ref double[] log)
		{
			Convert(buffer);
			log = (double[])logGraphData_.Clone();
		}

		private void Initialize(FftWindowTypes fftWindowType, Int32 graphDataLength, Double ratedValue)
		{
			fftWindowType_ = fftWindowType;
			ConvertParameter parameter = new ConvertParameter();
			parameter.GraphDataLength = graphDataLength;
			parameter.RatedValue = ratedValue;
			// n = 2 * graphDataLength complex points at two doubles each gives 4 * graphDataLength
			// doubles.
			parameter.FftData = Marshal.AllocHGlobal(sizeof(double) * graphDataLength * 4);
			convertParameter_ = parameter;
			linearGraphData_ = new double[graphDataLength];
			logGraphData_ = new double[graphDataLength];
		}

		private unsafe void Convert(int[] buffer)
		{
			ConvertParameter parameter = (ConvertParameter)convertParameter_;
			int n = parameter.GraphDataLength * 2;
			double* data = (double*)parameter.FftData;
			for (int i = 0; i < n; i++)
			{
				// Samples past buffer.Length become 0.0, and samples beyond n are ignored.
				data[2 * i] = (i < buffer.Length) ? buffer[i] : 0.0;
				data[2 * i + 1] = 0.0;
			}
			FftConverter.ExecuteFft(fftWindowType_, data, n * 2);

			for (int k = 1; k <= parameter.GraphDataLength; k++)
			{
				// RMS of bin k is sqrt(2) * |X[k]| / n.
				double ratio = Math.Sqrt(2.0 * (data[2 * k] * data[2 * k] + data[2 * k + 1] * data[2 * k + 1])) / n / parameter.RatedValue;
				linearGraphData_[k - 1] = ratio * 100.0;
				// A ratio of 0.1 gives 10 % and -20 dB. A zero bin gives Math.Log10(0), which is
				// -Infinity.
				logGraphData_[k - 1] = 20.0 * Math.Log10(ratio);
			}
		}

		private void finalize_native()
		{
			// finalize_managed nulls convertParameter_ after freeing, so a later call skips the
			// free.
			if (convertParameter_ != null)
			{
				ConvertParameter parameter = (ConvertParameter)convertParameter_;
				Marshal.FreeHGlobal(parameter.FftData);
			}
		}

		~FrequencySpectrumDataConverter()
		{
			Dispose(false);
		}
	}
}
