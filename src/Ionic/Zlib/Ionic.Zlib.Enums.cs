/*
 * Enumerations for the zlib code: compression direction, flush modes, strategy and levels, plus
 * internal block states and deflate flavors.
 */
namespace Ionic.Zlib
{
	internal enum BlockState
	{
		NeedMore,
		BlockDone,
		FinishStarted,
		FinishDone
	}

	public enum CompressionMode
	{
		Compress,
		Decompress,
	}

	public enum FlushType
	{
		None,
		Partial,
		Sync,
		Full,
		Finish,
	}

	internal enum DeflateFlavor
	{
		Store,
		Fast,
		Slow
	}

	public enum CompressionStrategy
	{
		Default = 0,
		Filtered = 1,
		HuffmanOnly = 2,
	}

	public enum CompressionLevel
	{
		/// <summary>
		/// Named levels share values with numbered ones, so Default equals Level6 and None equals
		/// Level0.
		/// </summary>
		None = 0,
		Level0 = 0,
		BestSpeed = 1,
		Level1 = 1,
		Level2 = 2,
		Level3 = 3,
		Level4 = 4,
		Level5 = 5,
		Default = 6,
		Level6 = 6,
		Level7 = 7,
		Level8 = 8,
		BestCompression = 9,
		Level9 = 9,
	}
}
