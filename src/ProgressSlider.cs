/*
 * Fires the Show or Hide animator trigger on a slider to turn its highlight on or off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class ProgressSlider : MonoBehaviour
{
    public Slider slider;
    Animator animator;

    private void Start()
    {
        // Fetched in Start, so Highlight needs this object's Start to have run first.
        animator = GetComponent<Animator>();
    }

    public void Highlight(bool enabled)
    {
        if (enabled)
        {
            animator.SetTrigger("Show");
        }
        else
            animator.SetTrigger("Hide");
    }
}
