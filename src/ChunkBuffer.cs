/// <summary>
/// Value type holding a length, a single 32-bit value, a word array and a set flag.
/// </summary>
internal struct ChunkBuffer
{
	private const int WordBits = 32;

	private int length;

	private uint value;

	private uint[] words;

	private bool isSet;
}
