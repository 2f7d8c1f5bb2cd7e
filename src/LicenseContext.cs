/// <summary>
/// One shared instance, created at type initialization, holds the packer, key store, eh and cache
/// references.
/// </summary>
public class LicenseContext
{
    public static readonly LicenseContext Instance = new LicenseContext();
    private BitPacker packer;
    private KeyStore keyStore;
    private eh helper;
    private LicenseCache cache;
}
