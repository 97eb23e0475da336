using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The run's HUD badge for live-op goals: each time the run gathers some, it shows that live
/// op's icon and the amount just gathered, and bumps.
/// </summary>
public class PossibleLiveOpRepresentation : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI count;
    public Animator animator;

    public void Bump(Sprite sprite, int amount)
    {
        gameObject.SetActive(true);
        icon.sprite = sprite;
        count.SetText("+" + amount);
        animator.SetTrigger("Bump");
    }
}
