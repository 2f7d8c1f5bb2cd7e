/*
 * Checks that the shared license context exists, a new activation result reports success, and a
 * new cache starts with a zero stamp, no cipher and no entries, read through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public class LicenseStateTests
{
    private static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    [Fact]
    public void SharedContextLoadsAndNewStateStartsEmpty()
    {
        Assert.NotNull(LicenseContext.Instance);
        Assert.Equal(LicenseFlags.Success, new ActivationResult().Status);
        LicenseCache cache = new LicenseCache();
        // The boxed 0L is equal only when the stamp field holds a long.
        Assert.Equal(0L, Field(cache, "stamp"));
        Assert.Null(Field(cache, "cipher"));
        Assert.Empty((Dictionary<string, uint>)Field(cache, "entries"));
    }
}
