/*
 * Shows a timed loading overlay with one hint prefab chosen by enum index. It animates the global
 * _Transition shader float on show and again on hide. RandomHint builds the parameters. Init
 * instantiates the hint, calls onMiddle when the show animation completes, and starts a timer.
 * After time seconds, Hide animates out, calls onFinish and destroys the overlay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class HintLoadingOverlayContent : OverlayContent
{
    public enum HintEnum
    {
        Rocket,LightiningH,LightiningV,Cross,Horizontal,Vertical,Bomb,
    }
    public class HintLoadingElements : OverlayElements
    {
        public HintEnum hintToShow;
        public float time;
        public Action onFinish;
        public Action onMiddle;
    }

    public static bool isActive = false;
    public List<GameObject> hints;

    public static HintLoadingElements RandomHint(Action onFinish,Action onMiddle, float duration = 2f)
    {
        // Random.Range with int arguments excludes the maximum, so with seven members any value
        // from 0 to 6 can be drawn.
        int maxNum = Enum.GetValues(typeof(HintEnum)).Length;
        HintEnum hintToShow = (HintEnum) UnityEngine.Random.Range(0, maxNum);
        return new HintLoadingElements()
        { hintToShow = hintToShow, time = duration, onFinish= onFinish, onMiddle= onMiddle };
    }
    public override void Init(OverlayElements overlayElements)
    {
        var hintLoadingParameters = overlayElements as HintLoadingElements;
        var hint = hintLoadingParameters.hintToShow;
        // Values past the end of hints return early. For example, with five prefabs, Bomb (6)
        // starts no animation or timer and leaves isActive unchanged.
        if ((int)hint >= hints.Count)
        {
            return;
        }
        var go = Instantiate(hints[(int)hint],transform);
        go.transform.localScale = Vector3.one;
        FloatAnimator.CreateNewAnimation(v =>
        {
            Shader.SetGlobalFloat("_Transition", v);
        }, 1, 0, 1, ()=> { hintLoadingParameters.onMiddle(); });
        // AddTo ties the subscription to this object, so destroying the object before the timer
        // fires disposes it and Hide never runs.
        Observable.
            Timer(System.TimeSpan.FromSeconds(hintLoadingParameters.time)).
        Subscribe(l=> {Hide(hintLoadingParameters.onFinish); }).AddTo(this.gameObject);
        isActive = true; 
    }

    private void Hide(Action onFinish)
    {
        FloatAnimator.CreateNewAnimation(v =>
        {
            Shader.SetGlobalFloat("_Transition", v);
        }, 0, 1, 0.75f, () =>
        {
            onFinish();
            GameObject.Destroy(gameObject);
        });
        // Cleared as soon as the hide animation starts, not when it finishes.
        isActive = false;
    }
}
