/*
 * Base for animated social popups. Init stores the parameter, sets the Show trigger and makes the
 * outside-area button hide the popup. Hide sets the Hide trigger once, and entering the animator's
 * Hidden state destroys the GameObject. The object needs an Animator with Show and Hide triggers
 * and a Hidden state.
 */
using TMPro;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;


namespace SocialEngine
{
    public class SocialPopupParameter
    {

    }

    public class SocialPopup<T> : MonoBehaviour where T : SocialPopupParameter
    {
        [SerializeField]
        private Button outsideAreaButton;

        protected T parameter;
        private Animator animator;
        /// <summary>
        /// Stops repeated Hide calls, such as from several buttons, from setting the trigger again
        /// while the popup is hiding.
        /// </summary>
        private bool isHiding;
        public virtual void Init(T socialPopupParameter)
        {
            parameter = socialPopupParameter;
            animator = GetComponent<Animator>();
            outsideAreaButton.AddClickListener(Hide);
            isHiding = false;
            gameObject.AddStateMachineObserableEnter(state => AnimatorBehavior(state.StateInfo));
            animator.SetTrigger("Show");
        }
        public void Hide()
        {
            if (!isHiding)
            {
                animator.SetTrigger("Hide");
                isHiding = true;
            }
        }

        private void AnimatorBehavior(AnimatorStateInfo info)
        {
            if (info.IsName("Hidden"))
            {
                Close();
            }
        }

        private void Close()
        {
            Destroy(gameObject);
        }
    }
}
