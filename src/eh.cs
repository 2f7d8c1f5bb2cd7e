/// <summary>
/// The type of LicenseContext's helper field. The rest of the program that fills it is not part of
/// this source, and nothing here calls it, so it has no members.
/// </summary>
internal class eh
{
}
