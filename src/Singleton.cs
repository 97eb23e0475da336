/*
 * Lazily creates one shared instance of T on first access through get or Get, which behave
 * identically. The static field exists separately for each T. Dispose clears it, so the next
 * access creates a fresh instance.
 */
using System;

#region Singleton	
public class Singleton<T> : IDisposable where T : class,IDisposable,new()
{
    protected static T instance = null;

    public static T get
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
    public static T Get
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
    public virtual void Dispose()
    {
        instance = null;
    }
}
#endregion
