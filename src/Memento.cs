/// <summary>
/// Abstract base requiring each subclass to implement a parameterless Restore.
/// </summary>
public abstract class Memento
{
	public abstract void Restore();
}
