/*
 * Entry point that builds a new CalterexActivity and hands control to its Run method.
 */
namespace Calterex
{
	public static class AppMain
	{
		public static void Main(string[] args)
		{
			new CalterexActivity().Run();
		}
	}
}
