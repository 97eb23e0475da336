namespace BrarimexCommon
{
    /// <summary>
    /// The same singleton under the BrarimexCommon name; get is the global
    /// MonoBehaviourSingleton's.
    /// </summary>
    public class MonoBehaviourSingleton<T> : global::MonoBehaviourSingleton<T> where T : UnityEngine.MonoBehaviour
    {
    }
}
