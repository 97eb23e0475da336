/*
 * Shows a phone-style choice in which each choice is a contact entry. Picking a contact highlights
 * it, shows its avatar and enables the call button. Pressing call locks all buttons and plays the
 * calling and pickUp triggers. Two seconds after the press it reports the chosen choice. The
 * selected index links the contact clicks to the call button's action.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using DialogueEngine;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BigChoiceTelephone : MonoBehaviour
{
    
    public BigChoiceNumber numberPrefab;
    public Transform       numberParent;

    public Image mainAvatar;

    public GameObject nothingSelectedObject;

    public Button callButton;

    public GameObject activeText;
    public GameObject inactiveText;
    public IconSwaper phoneSprite;
    
    public List<BigChoiceNumber> createdNumbers;

    private List<BigChoiceChoice> choices;

    /// <summary>
    /// Background tints for contact entries; only the selected one gets selectedColor.
    /// </summary>
    public Color deselectedColor;
    public Color selectedColor;

    private Animator _animator;

    /// <summary>
    /// Index of the picked contact; the call action reads choices[selected], so a contact must be
    /// picked before calling.
    /// </summary>
    int selected = -1;

    public Animator animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }
    }

    /// <summary>
    /// Clears old contacts, builds the new ones and hides the large avatar until a contact is
    /// picked.
    /// </summary>
    public void Init( List<BigChoiceChoice> choices)
    {
        gameObject.SetActive(true);
        this.choices = choices;
        
        DestroyCurrentChoices();
        
        CreateChoices();
        
        mainAvatar.gameObject.SetActive(false);

        animator.SetTrigger("show");
        
        // The call of an earlier Init is replaced, so a call runs these choices alone.
        callButton.AddClickListener(() =>
        {
            // Locks the call button and every contact so the choice can't change or be called
            // twice while the timers run.
            callButton.interactable = false;
            createdNumbers.ForEach(a =>
            {
                a.button.interactable = false;
            });
            animator.SetTrigger("calling");
            // pickUp fires 1.5s after the press and onSelected fires at 2s, half a second later.
            Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(l =>
            {
                animator.SetTrigger("pickUp");
            });
            
            Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(l =>
            {
                choices[selected].onSelected();
            });
        }, true);
        
        
    }
    
    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the old children still exist for
    /// the rest of this frame.
    /// </summary>
    public void DestroyCurrentChoices()
    {
        foreach (Transform child in numberParent)
        {
            Destroy(child.gameObject);
        }
        createdNumbers.Clear();
    }

    void CreateChoices()
    {
        for (int i = 0; i < choices.Count; i++)
        {
            var rc = Instantiate(numberPrefab,numberParent);
            createdNumbers.Add(rc);

            // Per-iteration copy for the click closure, because the loop variable is shared.
            var id = i;
                    
            // imageName serves as the character key for both the avatar and the translated name.
            rc.Init(GetCharacterAvatar(choices[i].imageName),GetCharacterName(choices[i].imageName), () =>
            {
                SelectElement(id);
                mainAvatar.gameObject.SetActive(true);
                mainAvatar.sprite = GetCharacterAvatar(choices[id].imageName);
            });
        }
    }

    /// <summary>
    /// A key like "hero" looks up "character.name.hero" and falls back to "hero" itself.
    /// </summary>
    string GetCharacterName(string str)
    {
        return Manager.Get<TranslationsManager>().GetText($"character.name.{str}",str);
    }

    Sprite GetCharacterAvatar(string str)
    {
        return StoryManager.instance.charactersRepo.GetHead(str);
    }

    /// <summary>
    /// Stores the choice that the call button will report, enables calling and tints only entry id
    /// with selectedColor.
    /// </summary>
    void SelectElement(int id)
    {
        this.selected = id;
        EnableCallButton();

        for (int i = 0; i < createdNumbers.Count; i++)
        {
            createdNumbers[i].background.color = id == i ? selectedColor : deselectedColor;
        }
    }

    /// <summary>
    /// Swaps the empty-state object for the active call visuals and makes the call button and
    /// avatar frame visible.
    /// </summary>
    void EnableCallButton()
    {
        nothingSelectedObject.gameObject.SetActive(false);
        activeText.SetActive(true);
        inactiveText.SetActive(false);
        phoneSprite.Enable(true);
        callButton.interactable = true;
        mainAvatar.transform.parent.gameObject.SetActive(true);
    }
}
