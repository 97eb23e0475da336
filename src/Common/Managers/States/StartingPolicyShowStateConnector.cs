/*
 * A UIConnector subclass with no members of its own, so it only inherits AssertNotNull.
 */
using Common.Managers.States.UI;

namespace Common.Managers.States
{
	public class StartingPolicyShowStateConnector : UIConnector
	{
	}
}
