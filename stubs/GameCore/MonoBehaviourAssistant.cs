// Stand-in for the match-3 engine library's MonoBehaviourAssistant<T> (library not available): a scene
// component with a static main, found in the scene (or made there when the scene has none).
using UnityEngine;
using Yurowm.GameCore;

public abstract class MonoBehaviourAssistant<T> : MonoBehaviour where T : MonoBehaviourAssistant<T>
{
    static T _main;

    public static T main
    {
        get
        {
            if (_main == null) _main = FindObjectOfType<T>();
            if (_main == null) _main = new GameObject(typeof(T).Name).AddComponent<T>();
            return _main;
        }
    }
}
