/*
 * Eleven private static strings, each hidden from debugger variable windows; all are null until
 * code inside this class assigns them.
 */
using System.Diagnostics;

internal class ConfigStrings
{
	/// <summary>
	/// DebuggerBrowsable Never only hides the field from watch and locals views; reflection and
	/// memory reads can still reach the value.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text4;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text5;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text6;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text7;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text8;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text9;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text10;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string text11;
}
