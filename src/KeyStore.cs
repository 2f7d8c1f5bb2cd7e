/*
 * Pairs a creation time, a block cipher, a seed and a map between unsigned words.
 */
using System.Collections.Generic;

public class KeyStore
{
    private readonly long created;
    private readonly BlockCipher cipher;
    private readonly Dictionary<uint, uint> map;
    private readonly uint seed;
}
