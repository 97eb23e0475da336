/// <summary>
/// A furniture list's category, set in the Inspector; its number picks the buy button's sprite.
/// Remove marks a list whose choice takes an object away (its first choice is "nothing"). The
/// other categories are only numbers to the code, so 0, the Inspector's default, is an ordinary
/// category and Remove is not 0.
/// </summary>
public enum FurnitureCategory
{
    Remove = 1
}
