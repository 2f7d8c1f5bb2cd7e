/// <summary>
/// Server reply codes, numbered from zero with Ok first.
/// </summary>
public enum ServerResponseCode
{
	Ok,
	NoConnection,
	BadReply,
	Banned,
	Corrupted,
	BadCode,
	AlreadyUsed,
	SerialUnknown,
	Expired,
	NotAvailable
}
