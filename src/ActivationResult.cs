/*
 * Holds the outcome of one activation: status flags, message, serial, validity window, retry count
 * and payload bytes.
 */
using System;

public class ActivationResult
{
	public LicenseFlags Status;

	public string Message;

	public string Serial;

	public DateTime IssuedAt;

	public DateTime ExpiresAt;

	public int RetryCount;

	public byte[] Payload;
}
