/*
 * Keeps a stamp, an optional cipher and string-keyed unsigned entries.
 */
using System.Collections.Generic;

public class LicenseCache
{
    private long stamp;
    private BlockCipher cipher;
    private readonly Dictionary<string, uint> entries;

    /// <summary>
    /// Starts with stamp zero and an empty map; cipher stays null until assigned.
    /// </summary>
    public LicenseCache()
    {
        stamp = 0L;
        cipher = null;
        entries = new Dictionary<string, uint>();
    }
}
