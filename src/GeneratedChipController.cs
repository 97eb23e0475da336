/// <summary>
/// Base for rules deciding whether a chip may be generated at a grid position.
/// </summary>
public abstract class GeneratedChipController
{
    public abstract bool CanItBeGenerated(Int2 position);
}
