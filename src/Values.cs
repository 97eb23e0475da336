/// <summary>
/// The weights of one player type's skill change after a run (model keys "skill.value.&lt;type&gt;.*"):
/// per bought move, for a win, for a loss, per move left on a win, per win in the streak.
/// </summary>
public class Values
{
    public float boughtMoves;
    public float wonGame;
    public float lostGame;
    public float moves;
    public float streak;
}
