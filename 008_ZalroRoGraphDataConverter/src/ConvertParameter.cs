using System;

namespace ZalroRo.GraphDataConverter
{
	/// <summary>
	/// Conversion settings of a converter, held boxed in its convertParameter_ field.
	/// </summary>
	internal struct ConvertParameter
	{
		public int GraphDataLength;
		public double RatedValue;
		/// <summary>Native FFT buffer of GraphDataLength * 4 doubles (2 * GraphDataLength complex points).</summary>
		public IntPtr FftData;
	}
}
