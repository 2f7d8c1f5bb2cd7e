using System;

[Serializable]
internal partial struct BitSet
{
	/// <summary>
	/// Only the top bit of a 32-bit word is set.
	/// </summary>
	private const uint HighBit = 2147483648u;

	private const int WordBits = 32;

	private readonly int length;

	private readonly uint[] words;

	/// <summary>
	/// Static readonly values are built once per process, when the type is first used.
	/// </summary>
	private static readonly BitSet AllClear = new BitSet(false);

	private static readonly BitSet AllSet = new BitSet(true);

	private static readonly BitSet One = new BitSet(1);

	private static readonly BitSet Zero = new BitSet(0);
}
