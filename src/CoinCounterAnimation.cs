/*
 * Animates a number counting from start to to in the first TextMeshProUGUI under a given object,
 * firing the child Animator's Bump trigger at set multiples and once at the end; AnimationData
 * carries the fixed settings for one run.
 */
using Common.Managers;
using TMPro;
using UnityEngine;

public class CoinCounterAnimation {
    public static void Animate(GameObject obj, int start, int to) {
        AnimationData data = new AnimationData();
        
        data.textToAnimate = obj.GetComponentInChildren<TextMeshProUGUI>();
        data.textAnimator = obj.GetComponentInChildren<Animator>();

        FloatAnimator.CreateNewAnimation(
            delegate(float value) {
                // The cast truncates, so the text can lag the true value until the end callback
                // writes to exactly.
                int number = (int)Mathf.Lerp(start, to, value);
                
                if (number % data.bumpInterval == 0 && data.textAnimator != null) {
                    data.textAnimator.SetTrigger("Bump");
                }
                
                if (number % data.interval == 0 && data.textToAnimate != null) {
                    data.textToAnimate.SetText(number.ToString());
                }
            },
            0f, 1f, data.speed,
            end: delegate {
                if (data.textToAnimate != null) {
                    data.textToAnimate.SetText(to.ToString());
                    if (data.endBump && data.textAnimator != null) {
                        data.textAnimator.SetTrigger("Bump");        
                    }    
                }
            });
    }

    private class AnimationData {
        public TextMeshProUGUI textToAnimate;
        public Animator textAnimator;
        public float speed = 1.0f;
        /// <summary>
        /// With this interval a count from zero bumps at 0 and otherwise only at multiples of
        /// 100000000.
        /// </summary>
        public int bumpInterval = 100000000;
        public int interval = 1;
        public bool endBump = true;
    }
}
