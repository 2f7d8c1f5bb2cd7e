/*
 * Holds a System.Threading timer and a name string.
 */
using System.Threading;

internal class RefreshTimer
{
	private Timer timer;

	private string name;
}
