/// <summary>
/// Whether the player has ever paid; its lower-case name is the model's key part ("normal", "paid").
/// </summary>
public enum PlayerType
{
    Normal,
    Paid
}
