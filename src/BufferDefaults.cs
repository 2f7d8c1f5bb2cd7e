/// <summary>
/// Holds only a private constant for the 32-bit word size.
/// </summary>
internal static class BufferDefaults
{
	private const int WordBits = 32;
}
