/*
 * Manages the lifetime of a frequency-spectrum converter. Outside callers get instances only from
 * CreateInstance, which passes the window type, graph length and rated value to Initialize.
 * Dispose then releases native and managed state.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ZalroRo.GraphDataConverter.FrequencySpectrum
{
	// ZalroRo.GraphDataConverter.FrequencySpectrum.FrequencySpectrumDataConverter

	public partial class FrequencySpectrumDataConverter : IDisposable
	{
		#region Fields (4) 

		private FftWindowTypes fftWindowType_;
		private ValueType convertParameter_;
		private double[] linearGraphData_;
		private double[] logGraphData_;

		#endregion Fields

		#region Methods (3) 

		public static FrequencySpectrumDataConverter CreateInstance(FftWindowTypes fftWindowType, Int32 graphDataLength, Double ratedValue)
		{
			FrequencySpectrumDataConverter converter = new FrequencySpectrumDataConverter();
			converter.Initialize(fftWindowType, graphDataLength, ratedValue);
			return converter;
		} 
		private void finalize_managed()
		{
			finalize_native();
			convertParameter_ = null;
			linearGraphData_ = null;
			logGraphData_ = null;

		}
		[HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// When disposing is true, finalize_managed calls finalize_native and then nulls the
			// parameter and both graph arrays. When it is false, during finalization, only
			// finalize_native runs and managed fields are not touched.
			if (disposing)
			{
				finalize_managed();
			}
			else
			{
				finalize_native();
			}
		}

		#endregion Methods

		#region Destructors (1) 

		public void Dispose()
		{
			Dispose(true);
			// SuppressFinalize is called after Dispose(true), so finalization does not repeat that
			// cleanup.
			GC.SuppressFinalize(this);
		}

		#endregion Destructors

		#region Constructors (1) 

		/// <summary>
		/// The constructor is private, so outside callers must go through CreateInstance.
		/// </summary>
		private FrequencySpectrumDataConverter()
		{
		}

		#endregion Constructors
	}
}
