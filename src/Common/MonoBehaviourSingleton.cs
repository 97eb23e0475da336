using UnityEngine;

/// <summary>
/// Gives a scene component a static get. The instance is found lazily with FindObjectOfType and
/// is never created, so a missing one answers null; no Awake is needed, which leaves subclasses
/// free to declare their own.
/// </summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T get
    {
        get
        {
            // A destroyed instance compares equal to null, so it is looked up again.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
