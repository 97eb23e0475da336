/*
 * On each click of the attached Button, calls DestroyIfNotNull on itemToDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class DestroyWindowButton : MonoBehaviour
{
    public GameObject itemToDestroy;

    void Start()
    {
        GetComponent<Button>().AddClickListener(() => { itemToDestroy.DestroyIfNotNull(); }, true);
    }
}
