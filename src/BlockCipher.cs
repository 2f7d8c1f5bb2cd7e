/*
 * Holds round keys alongside constants for eight-byte blocks and 15 rounds, and a union that views
 * one 64-bit value as two 32-bit halves.
 */
using System.Runtime.InteropServices;

public class BlockCipher
{
    private const int Rounds = 15;
    private const int BlockSize = 8;
    private const int KeyShift = 2;
    private const int WordBits = 32;
    private readonly uint[] roundKeys;
    private const uint MagicA = 0xface0001u;
    private const uint MagicB = 0xface0002u;

    /// <summary>
    /// Explicit layout overlays the fields; on a little-endian machine Value 0x0000000100000002
    /// reads as LowWord 2 and HighWord 1.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct LongWordUnion
    {
        [FieldOffset(0)]
        public ulong Value;

        [FieldOffset(0)]
        public uint LowWord;

        [FieldOffset(4)]
        public uint HighWord;
    }
}
