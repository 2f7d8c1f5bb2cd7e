/*
 * Static product version and a string-to-string option dictionary, both null until assigned.
 */
using System.Collections.Generic;

internal class StringMap
{
	public static string ProductVersion;

	public static Dictionary<string, string> Options;
}
