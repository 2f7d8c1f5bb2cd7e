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

	/// <summary>
	/// One word whose 32 bits are all set or all clear.
	/// </summary>
	private BitSet(bool value)
	{
		this.length = WordBits;
		this.words = new uint[] { value ? uint.MaxValue : 0u };
	}

	/// <summary>
	/// One word holding the bits of value.
	/// </summary>
	private BitSet(int value)
	{
		this.length = WordBits;
		this.words = new uint[] { (uint)value };
	}
}
