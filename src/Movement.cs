/// <summary>
/// Whether a dialogue step brings something on screen or takes it off; saved as its number in the
/// dialogue JSON.
/// </summary>
public enum Movement
{
    Show,
    Hide
}
