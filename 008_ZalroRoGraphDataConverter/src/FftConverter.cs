using System.Runtime.CompilerServices;

namespace ZalroRo.GraphDataConverter
{
	internal class FftConverter
	{
		/// <summary>
		/// data must point to at least dataLength doubles that stay fixed in memory until the
		/// transform returns.
		/// </summary>
		public static unsafe int ExecuteFft(FftWindowTypes fftWindowType, double* data, int dataLength)
		{
			switch (fftWindowType)
			{
				case FftWindowTypes.FftWindowSquare:
					return Module1.FftFreConvSquFft(data, dataLength);

				case FftWindowTypes.FftWindowHamming:
					return Module1.FftFreConvHamFft(data, dataLength);

				case FftWindowTypes.FftWindowHanning:
					return Module1.FftFreConvHanFft(data, dataLength);

				case FftWindowTypes.FftWindowBlackman:
					return Module1.FftFreConvBlaFft(data, dataLength);
			}
			// A window type outside these four cases runs no transform and returns 1.
			return 1;
		}
	}
}
