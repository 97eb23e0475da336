/*
 * Copies the inherited pressed flag into the Animator's "pressed" bool. Update compares it with
 * the value seen on the previous frame, so SetBool is called only when the state changes.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Common.GameUI
{
    [RequireComponent(typeof(Animator))]
    public class AnimatedRepeatButton : SimpleRepeatButton
    {
        private Animator animator;
        private bool wasLastPressed = false;

        private void Start()
        {
            animator = GetComponent<Animator>();
        }

        private void Update()
        {
             // A press that starts and ends between two frames is never seen here, because only
             // the current flag and the last one are compared.
             if (wasLastPressed == false && pressed)
             {
                 StartPress();
             }
             else if (wasLastPressed && pressed == false)
             {
                 EndPress();
             }
             wasLastPressed = pressed;
        }

        private void StartPress()
        {
            animator.SetBool("pressed", true);
        }

        private void EndPress()
        {
            animator.SetBool("pressed", false);
        }
    }
}
