/*
 * Holds a fixed bit width and a list of unsigned words, with constants for byte size, a 24-bit
 * shift and a two-bit mask.
 */
using System.Collections.Generic;

public class BitPacker
{
    private const int ByteBits = 8;
    private const int HighShift = 24;
    /// <summary>
    /// Mask 3 keeps the low two bits, matching the four PackState values 0 to 3.
    /// </summary>
    private const uint PairMask = 3u;
    private readonly int width;
    private readonly List<uint> items;

    private enum PackState
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3
    }
}
