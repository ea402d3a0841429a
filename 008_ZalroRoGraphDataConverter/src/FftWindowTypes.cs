namespace ZalroRo.GraphDataConverter
{
	/// <summary>
	/// FFT window. The values are stored as 0..3 in the settings, in this order.
	/// </summary>
	public enum FftWindowTypes
	{
		FftWindowSquare,
		FftWindowHamming,
		FftWindowHanning,
		FftWindowBlackman
	}
}
