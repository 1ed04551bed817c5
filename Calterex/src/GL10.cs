/*
 * Holds no state or behaviour; SceneLabo.Show takes an instance as its first argument.
 */
namespace Calterex
{
	public class GL10
	{
		public GL10()
		{
		}
	}
}
