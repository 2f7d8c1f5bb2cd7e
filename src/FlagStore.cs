/*
 * Private static booleans and strings, all hidden from debugger views; booleans start false and
 * strings null until assigned. Every member is private, so only code inside this class can read or
 * change them.
 */
using System.Diagnostics;

internal class FlagStore
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static bool flag1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static bool flag2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static bool flag3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static bool flag4;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text4;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static bool flag5;
}
