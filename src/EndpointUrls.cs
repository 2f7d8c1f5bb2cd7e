/// <summary>
/// Static, writable URL slots for server, API, proxy, update and fallback addresses, all null until
/// assigned.
/// </summary>
internal class EndpointUrls
{
	public static string ServerUrl;

	public static string ApiUrl;

	public static string ProxyUrl;

	public static string UpdateUrl;

	public static string FallbackUrl;
}
