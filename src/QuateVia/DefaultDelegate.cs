/*
 * A delegate type for callbacks that take no arguments and return nothing.
 */
namespace QuateVia
{
	public delegate void DefaultDelegate();
}
