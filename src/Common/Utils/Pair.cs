/*
 * Holds two values of any types; the constructor sets both, and code outside the class can read
 * them but never replace them.
 */
namespace Common.Utils
{
    /// <summary>
    /// Two values kept together.
    /// </summary>
    public class Pair<T1, T2>
    {
        public T1 First { get; private set; }
        public T2 Second { get; private set; }

        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }
}
