/*
 * Lazily finds the single DustManager in the scene and spawns text objects that show a number,
 * such as health, at a world position. Instance logs an error when none exists, while HasInstance
 * performs the same search silently. Start sets the prefab renderer's sorting before any text is
 * spawned.
 */
using UnityEngine;
using Yurowm.GameCore;

public class DustManager : UnityEngine.MonoBehaviour
{
    private static DustManager _instance;
    public static DustManager Instance
    {
        get
        {
            // Unity's bool conversion treats a destroyed object as false, so a destroyed instance
            // triggers a fresh search.
            if (!_instance)
            {
                _instance = FindObjectOfType<DustManager>();
                if (_instance == null)
                {
                    Debug.LogErrorFormat("Missing instance of {0} on the scene", nameof(DustManager));
                }
            }

            return _instance;
        }
    }

    public static bool HasInstance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<DustManager>();
            }

            return _instance != null;
        }
    }

    public GameObject textPrefab;

    private void Start()
    {
        // Clones made after this point copy the SlotFront layer and order 1.
        textPrefab.GetComponent<Renderer>().sortingLayerName = "SlotFront";
        textPrefab.GetComponent<Renderer>().sortingOrder = 1;
    }

    public GameObject InstantiateText(Vector3 position, int health)
    {

        // Z is forced to -1 whatever the given position's Z is.
        GameObject go = Instantiate(textPrefab, position.WithZ(-1f), Quaternion.identity);

        go.GetComponent<TextMesh>().text = health.ToString();
        return go;
    }
}
