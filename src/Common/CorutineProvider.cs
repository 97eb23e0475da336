/// <summary>
/// Scene object that runs coroutines and owns subscriptions for code that is not a
/// MonoBehaviour itself.
/// </summary>
public class CorutineProvider : MonoBehaviourSingleton<CorutineProvider>
{
    public static CorutineProvider instance
    {
        get { return get; }
    }
}
