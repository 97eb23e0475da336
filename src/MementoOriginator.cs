/// <summary>
/// An object that can hand out a snapshot of its state and later be put back to one.
/// </summary>
public interface MementoOriginator
{
    Memento CreateMemento();

    void SetMemento(Memento memento);
}
