/*
 * Process-wide static state shared by any caller: loaded, valid and demo flags, server address,
 * product key and token, plus four private strings hidden from debugger views.
 */
using System;
using System.Diagnostics;

internal class AppState
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text4;

	public static bool IsLoaded;

	public static bool IsValid;

	public static string ServerAddress;

	public static string ProductKey;

	public static string Token;

	public static bool IsDemo;

	/// <summary>
	/// One shared Random is created at type initialization, and System.Random isn't thread-safe, so
	/// concurrent callers share its state.
	/// </summary>
	public static Random RandomSource = new Random();
}
