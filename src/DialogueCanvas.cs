/*
 * Runs the dialogue screen. It holds a left and a right character slot, each with its own
 * animator, plus the background, transitions, props and big-choice widgets. StoryManager creates
 * it, and Init wires its main and skip buttons. OnStart shows the background and creates the prop
 * caches, so spawning or attaching props before OnStart hits null dictionaries. OnEnd hides the
 * background, both characters and the speech bubble. Characters are tracked per side, and a new
 * character on a side replaces whatever is in that slot.
 */
using System;
using System.Collections.Generic;
using DialogueEngine;
using Action = System.Action;
using UnityEngine;
using UnityEngine.UI;

public class DialogueCanvas : MonoBehaviour
{
    public Animator        leftAnimator;
    public Animator        rightAnimator;
    public GameObject      charPositionLeft;
    public GameObject      charPositionRight;
    public DialogueBackground  background;
    public SpeechBubble    speechBubble;
    public SimpleChoiceDialogue simpleChoice;
    
    /// <summary>
    /// Props attached to characters, keyed by character name and then prop name; created in
    /// OnStart.
    /// </summary>
    public Dictionary<string, Dictionary<string, GameObject>> attachedObjects;
    /// <summary>
    /// Free-standing props keyed by name, reused across spawn calls; created in OnStart.
    /// </summary>
    public Dictionary<string, GameObject> objects;

    public Button mainButton;
    public Button skipButton;

    public BigChoiceCircles[] circleHolder;
    public BigChoiceCircles[] specialCircleHolder;

    public BigChoiceTelephone telephone;

    public RectTransform backgroundPosition;
    public DBackground backgroundObject;

    public RectTransform transitionPosition;

    public DTransition currentTransition;
    
    /// <summary>
    /// Null while that side is empty.
    /// </summary>
    private Character      leftChar;
    private Character      rightChar;

    public void Init(Action onMainButtonClick, Action skipButtonClick)
    {
        mainButton.AddClickListener(onMainButtonClick);
        
        skipButton.AddClickListener(skipButtonClick);
    }

    public void OnStart()
    {
        background.Show();
        attachedObjects = new Dictionary<string, Dictionary<string, GameObject>>();
        objects = new Dictionary<string, GameObject>();
    }

    public void OnEnd()
    {
        background.Hide();
        DeactivateCharacter(Side.Left);
        DeactivateCharacter(Side.Right);
        speechBubble.Hide();
    }

    /// <summary>
    /// The pose is applied first. An empty side gets the show animation. A different name swaps out
    /// the old slot contents. The same name only changes pose. The side then records the character
    /// in every case.
    /// </summary>
    public void ShowCharacterAtPoint(Character character, string pose, Side side)
    {
        character.SetPose(pose);
        if (GetChar(side) == null)
        {
            ShowCharacter(character, side);
        }
        else if (character.name != GetChar(side).name)
        {
            SwapCharacter(character, side);
        }

        SetChar(character, side);
    }

    /// <summary>
    /// An occupied side plays hide and is cleared; the character object itself is not destroyed
    /// here.
    /// </summary>
    public void DeactivateCharacter(Side side)
    {
        if (GetChar(side) != null)
        {
            
            GetAnim(side).SetTrigger("hide");
            SetChar(null, side);
        }            
    }

    /// <summary>
    /// Returns the left character if its name matches. Any other name yields the right character,
    /// whatever its name, or null.
    /// </summary>
    public Character GetChar(string who)
    {
        if (GetChar(Side.Left)?.name == who)
        {
            return GetChar(Side.Left);
        }

        return GetChar(Side.Right);
    }

    /// <summary>
    /// The repository result is cached even when it is null, so later calls for that name return
    /// null without asking again.
    /// </summary>
    GameObject GetSpawnedObject(string obj)
    {
        if (!objects.ContainsKey(obj))
        {
            objects[obj] = StoryManager.instance.probsRepo.GetObject(obj);
        }

        return (objects[obj]);
    }
    
    /// <summary>
    /// Same caching as GetSpawnedObject, but per character, so two characters get separate
    /// instances of one prop.
    /// </summary>
    GameObject GetAttachedObject(string who, string obj)
    {
        if (!attachedObjects.ContainsKey(who))
        {
            attachedObjects[who] = new Dictionary<string, GameObject>();
        }
        
        if (!attachedObjects[who].ContainsKey(obj))
        {
            attachedObjects[who][obj] = StoryManager.instance.probsRepo.GetObject(obj);
        }

        return (attachedObjects[who][obj]);
    }

    /// <summary>
    /// Reuses the current transition when the name matches; otherwise it destroys it and fetches
    /// the new one. For example, "fade" then "fade" reuses, and "fade" then "wipe" replaces. A
    /// failed lookup calls onFinish at once.
    /// </summary>
    public void UseTransition(string transition, Movement action, Action onFinish, float duration)
    {
        if (currentTransition != null)
        {
            if (currentTransition.name != transition)
            {
                DestroyUtil.DestroyIfNotNull(currentTransition);
                
                currentTransition = StoryManager.instance.transitions.GetTransition(transition);
            }
        }
        else
        {
            currentTransition = StoryManager.instance.transitions.GetTransition(transition);
        }

        if (currentTransition == null)
        {
            onFinish?.Invoke();
            return;
        }

        SetFullOnRect(currentTransition.GetComponent<RectTransform>(),transitionPosition);

        if (action == Movement.Show)
        {
            currentTransition.Show(onFinish,duration);
        }else
            currentTransition.Hide(onFinish, duration);
    }

    /// <summary>
    /// With a background already present, the new one is built only after the old one's OnFinish
    /// callback runs. The first call builds at once.
    /// </summary>
    public void BackgroundAction(string back, DBackground.BackgroundInit backInit)
    {
       
        if (backgroundObject != null)
        {
            backgroundObject.OnFinish(()=>
            {
                SetBackground(back, backInit);
            });
        }
        else
        {
            SetBackground(back, backInit);
        }
    }

    void SetBackground(string back, DBackground.BackgroundInit backInit)
    {
        backgroundObject = StoryManager.instance.transitions.GetBackground(back);

        SetFullOnRect(backgroundObject.GetComponent<RectTransform>(),backgroundPosition);

        backgroundObject.Init(backInit);
    }

    /// <summary>
    /// Reparents and zeroes scale, offsets and local position, so the rect takes its anchors' area
    /// inside parent.
    /// </summary>
    void SetFullOnRect(RectTransform newObject, RectTransform parent)
    {
        newObject.SetParent(parent);
        newObject.localScale = Vector3.one;
        newObject.offsetMax = newObject.offsetMin = Vector2.zero;
        newObject.localPosition = Vector2.zero;
    }

    /// <summary>
    /// Spawned props are parented to the canvas itself.
    /// </summary>
    public void SpawnObject(string obj, Vector2 position, Movement action)
    {
        var spawned = GetSpawnedObject(obj);
        if (spawned == null)
        {
            return;
        }

        SetUpObject(spawned, transform, position, action);
    }
    
    /// <summary>
    /// The attached prop is fetched and cached even when the character is missing.
    /// </summary>
    public void AttachObjectToChar(string who, string obj, Vector2 position, Movement action)
    {
        var character = GetChar(who);
        var attached = GetAttachedObject(who, obj);

        if (character == null || attached == null)
        {
            return;
        }

        SetUpObject(attached, character.transform, position, action);
    }

    /// <summary>
    /// An object with an Animator gets the show or hide trigger; one without is just activated or
    /// deactivated.
    /// </summary>
    void SetUpObject(GameObject obj, Transform parent, Vector2 position, Movement action)
    {
        obj.transform.SetParent(parent);
        obj.transform.localScale = Vector3.one;
        
        var rect = obj.GetComponent<RectTransform>();

        if (rect != null)
        {
            rect.localPosition = position;
        }

        var anim = obj.GetComponent<Animator>();
        
        if (anim != null)
        {
            anim.SetTrigger(MovementToTriggerName(action));
        }
        else
        {
            obj.SetActive(action == Movement.Show);
        }
    }

    string MovementToTriggerName(Movement move)
    {
        switch (move)
        {
            case Movement.Show:
                return "show";
            case Movement.Hide:
                return "hide";
            // Other Movement values map to an empty trigger name.
            default:
                return "";
        }
    }


    /// <summary>
    /// Brings the side's character forward and sends the other back; an empty side does nothing.
    /// </summary>
    public void SetCharFront(Side side)
    {
        if (GetChar(side) == null)
        {
            return;
        }

        GetChar(side).Select();
        GetChar(OtherSide(side))?.Deselect();
    }

    public void SetCharBack(Side side)
    {
        if (GetChar(side) == null)
        {
            return;
        }

        GetChar(side).Deselect();
        GetChar(OtherSide(side))?.Select();
    }

    public static Side OtherSide(Side side)
    {
        return side == Side.Left ? Side.Right : Side.Left;
    }


    private void ShowCharacter(Character character, Side side)
    {
        
        character.transform.SetParent(GetPos(side).transform);
        character.transform.localScale = Vector3.one;
        var rect = character.GetComponent<RectTransform>();
        rect.offsetMin = rect.offsetMax = Vector2.zero;
        // Zeroing z keeps the character in the canvas plane after reparenting.
        rect.localPosition = rect.localPosition.WithZ(0);
        GetAnim(side).SetTrigger("show");
    }

    /// <summary>
    /// Destroys everything under the slot, including the old character, before showing the new one.
    /// </summary>
    private void SwapCharacter(Character character, Side side)
    {
        GetPos(side).transform.DestroyAllChildren();
        ShowCharacter(character, side);
    }

    public Character GetChar(Side side)
    {
        return side == Side.Left ? leftChar : rightChar;
    }

    public void SetChar(Character character, Side side)
    {
        if (side == Side.Left)
            leftChar = character;
        else
            rightChar = character;
    }

    public Animator GetAnim(Side side)
    {
        return side == Side.Left ? leftAnimator : rightAnimator;
    }

    public GameObject GetPos(Side side)
    {
        return side == Side.Left ? charPositionLeft : charPositionRight;
    }
}
