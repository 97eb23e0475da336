/*
 * Has only empty Start and Update methods, so adding it changes no behaviour.
 */
using UnityEngine;

public class FadeTransition : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
