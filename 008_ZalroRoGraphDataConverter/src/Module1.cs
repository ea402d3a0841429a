using System;

namespace ZalroRo.GraphDataConverter
{
	/// <summary>
	/// Windowed FFT. data holds dataLength / 2 complex points, real and imaginary parts
	/// interleaved; the point count must be a power of two. The transform is done in place.
	/// The window is divided by its mean, so a sine keeps its amplitude under every window.
	/// </summary>
	internal static unsafe class Module1
	{
		public static int FftFreConvSquFft(double* data, int dataLength)
		{
			return WindowFft(data, dataLength, 1.0, 0.0, 0.0);
		}

		public static int FftFreConvHamFft(double* data, int dataLength)
		{
			return WindowFft(data, dataLength, 0.54, 0.46, 0.0);
		}

		public static int FftFreConvHanFft(double* data, int dataLength)
		{
			return WindowFft(data, dataLength, 0.5, 0.5, 0.0);
		}

		public static int FftFreConvBlaFft(double* data, int dataLength)
		{
			return WindowFft(data, dataLength, 0.42, 0.5, 0.08);
		}

		private static int WindowFft(double* data, int dataLength, double a0, double a1, double a2)
		{
			int n = dataLength / 2;
			for (int i = 0; i < n; i++)
			{
				double t = 2.0 * Math.PI * i / n;
				double w = (a0 - a1 * Math.Cos(t) + a2 * Math.Cos(2.0 * t)) / a0;
				data[2 * i] *= w;
				data[2 * i + 1] *= w;
			}

			// Bit-reversed order.
			for (int i = 1, j = 0; i < n; i++)
			{
				int bit = n >> 1;
				for (; (j & bit) != 0; bit >>= 1)
				{
					j ^= bit;
				}
				j ^= bit;
				if (i < j)
				{
					double re = data[2 * i], im = data[2 * i + 1];
					data[2 * i] = data[2 * j];
					data[2 * i + 1] = data[2 * j + 1];
					data[2 * j] = re;
					data[2 * j + 1] = im;
				}
			}

			// Radix-2 butterflies, X[k] = sum x[m] e^(-2 pi i k m / n).
			for (int len = 2; len <= n; len <<= 1)
			{
				int half = len / 2;
				for (int k = 0; k < half; k++)
				{
					double wr = Math.Cos(-2.0 * Math.PI * k / len);
					double wi = Math.Sin(-2.0 * Math.PI * k / len);
					for (int a = 2 * k; a < 2 * n; a += 2 * len)
					{
						int b = a + 2 * half;
						double tr = wr * data[b] - wi * data[b + 1];
						double ti = wr * data[b + 1] + wi * data[b];
						data[b] = data[a] - tr;
						data[b + 1] = data[a + 1] - ti;
						data[a] += tr;
						data[a + 1] += ti;
					}
				}
			}
			return 0;
		}
	}
}
