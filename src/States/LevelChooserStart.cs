/*
 * A start parameter with two level indices, both -1 by default; InitialLoading passes -1 for both.
 */
using Common.Managers;
using Common.Managers.States;

namespace States
{

public class LevelChooserStart : StartParameter
{
	public int levelToStart = -1;

	public int levelToGo = -1;

	public LevelChooserStart(int levelToStart, int levelToGo)
	{
		this.levelToStart = levelToStart;
		this.levelToGo = levelToGo;
	}
}
}
