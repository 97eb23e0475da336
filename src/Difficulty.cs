using System;

/// <summary>
/// One band of the player-skill difficulty: the skill range [min, max] it covers, the bonus moves
/// share (moves), how many automatches the chip bag allows (automatch) and its bomb share (bombs).
/// Read from the model as "name;min;max;moves;automatch;bombs".
/// </summary>
[Serializable]
public class Difficulty
{
    public string name;
    public float min;
    public float max;
    public float moves;
    public int automatch;
    public float bombs;
}
