/*
 * Fills one phone-contact entry with a name and avatar, and adds the given action as a click
 * listener on its button.
 */
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BigChoiceNumber : MonoBehaviour
{
    public Image background;
    public Image avatar;
    public Button button;
    public TextMeshProUGUI text;

    public void Init(Sprite avatarImg, string name, System.Action action)
    {
        text.SetText(name);
        avatar.sprite = avatarImg;
        
        button.AddClickListener(() =>
        {
            action();
        });
    }
}
