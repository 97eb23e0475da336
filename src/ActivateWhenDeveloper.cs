/*
 * Keeps the listed objects hidden from Awake, then every frame sets each one's active state from
 * the developer-mode flag.
 */
using UnityEngine;
using Common.Behaviours;

public class ActivateWhenDeveloper : MonoBehaviour
{
    public GameObject[] gameobjects;

    void Awake()
    {
        for (int i = 0; i < gameobjects.Length; i++)
        {
            gameobjects[i].SetActive(false);
        }
    }

    void Update()
    {
        // The flag is read once per frame, so toggling developer mode shows or hides all listed
        // objects on the next Update.
        bool isDev = MonoBehaviourSingleton<DeveloperModeBehaviour>.get.isDeveloper;
        for (int i = 0; i < gameobjects.Length; i++)
        {
            gameobjects[i].SetActive(isDev);
        }
    }
}
