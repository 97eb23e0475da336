/*
 * Empty base class accepted by State.StartState; concrete parameters derive from it to carry their
 * own data.
 */
namespace Common.Managers.States
{
	public class StartParameter
	{
	}
}
