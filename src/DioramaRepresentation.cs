/*
 * Plays the Animator's Show or Hide trigger; the Animator is fetched in Start, so Highlight works
 * only after Start has run.
 */
using Common.Managers;
using TMPro;
using Yurowm.GameCore;
using UnityEngine;
using UnityEngine.UI;

public class DioramaRepresentation : MonoBehaviour
{
    private Animator animator;
    
    private void Start()
    {
        animator = GetComponent<Animator>();
    }
    
    public void Highlight(bool enabled)
    {
        if(enabled)
            animator.SetTrigger("Show");
        else
            animator.SetTrigger("Hide");

    }
}
