/*
 * Manages the lifetime of a frequency-response converter. Outside callers can only get instances
 * from CreateInstance, which runs Initialize with the window type and graph length before
 * returning. Dispose releases them through the dispose pattern.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace ZalroRo.GraphDataConverter.FrequencyResponce
{
	// ZalroRo.GraphDataConverter.FrequencyResponce.FrequencyResponceDataConverter

	public partial class FrequencyResponceDataConverter : IDisposable
	{
		#region Fields (6) 

		private FftWindowTypes fftWindowType_;
		private ValueType convertParameter_;
		private int measurementCount_;
		private int prevMeasurementCount_;
		private double[] amplGraphData_;
		private double[] phaseGraphData_;

		#endregion Fields

		#region Methods (3) 

		public static FrequencyResponceDataConverter CreateInstance(FftWindowTypes fftWindowType, Int32 graphDataLength)
		{
			FrequencyResponceDataConverter converter = new FrequencyResponceDataConverter();
			converter.Initialize(fftWindowType, graphDataLength);
			return converter;
		} 
		private void finalize_managed()
		{
			finalize_native();
			convertParameter_ = null;
			amplGraphData_ = null;
			phaseGraphData_ = null;

		}
		[HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// When disposing is true, finalize_managed calls finalize_native first and then nulls
			// the boxed parameter and both graph arrays. When it is false, by the dispose pattern
			// during finalization, only finalize_native runs and managed references are left
			// alone.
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
			// SuppressFinalize runs after cleanup so that finalization does not repeat it.
			GC.SuppressFinalize(this);
		}

		#endregion Destructors

		#region Constructors (1) 

		/// <summary>
		/// The constructor is private, so code outside the class cannot skip Initialize.
		/// </summary>
		private FrequencyResponceDataConverter()
		{
		}

		#endregion Constructors
	}
}
