using Common.Managers;
using TMPro;
using UnityEngine;

public class GiftLifeAnimation : MonoBehaviour
{
    public Animator animator;
    public TextMeshProUGUI value;

    public float timeToLive = 5;

    /// <summary>
    /// Shows "+reward", plays the named animator state, and destroys the object after timeToLive
    /// seconds, whatever the animation's length.
    /// </summary>
    public void Init(string trigger, int reward)
    {
        var translate = Manager.Get<TranslationsManager>().GetText("social.plus.hc", "+{0}");
        value.text = string.Format(translate, reward);

        animator.Play(trigger);
        Destroy(gameObject, timeToLive);
    }
}
