/*
 * Scene singleton that runs dialogues. StartDialog validates the dialogue, creates a canvas and
 * sets the starting background blurred from a camera. It then fetches each needed character and
 * hands everything to a DialogTraverser. Canvas clicks forward to the current node's action, and
 * skip tells the traverser to finish. On finish, the canvas hides, then it and this run's
 * characters are destroyed after half a second, before the caller's callback is told.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using DialogueEngine;
using Action = System.Action;
using UniRx;
using UnityEngine;

public class StoryManager : MonoBehaviour
{
    private static StoryManager _instance;

    public DialogueCanvas dialogCanvasPrefab;
    public CharacterRepository charactersRepo;
    public PropsRepository probsRepo;
    public DialogueTransitions transitions;
    private Dictionary<string, Character> preparedCharacters;
    private DialogueKeeper currentDialog;

    private DialogueCanvas currentCanvas;
    private DialogTraverser traverser;

    /// <summary>
    /// Searches the scene for a StoryManager on first use; if none exists it logs and returns null.
    /// </summary>
    public static StoryManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<StoryManager>();

                if (_instance == null)
                {
                    Debug.LogError("no story manager :(");
                }
            }
            
            return _instance;
        }
    }

    private void CreateCanvas()
    {
        currentCanvas = Instantiate(dialogCanvasPrefab);

        currentCanvas.Init(OnClick, SkipAction);
    }

    private void SkipAction()
    {
        traverser.FinishDialogue();
    }

    /// <summary>
    /// Forwards the main button to the action of the dialogue's current node.
    /// </summary>
    private void OnClick()
    {
        currentDialog.currentNode.action.OnClick();
    }

    /// <summary>
    /// A null or invalid dialogue calls onDialogFinish at once and creates no canvas.
    /// </summary>
    public void StartDialog(DialogueKeeper currentDialog, Camera toBlur, Action onDialogFinish = null,
        string source = "")
    {
        if (currentDialog == null || !currentDialog.IsValid())
        {
            Debug.LogErrorFormat("no dialog file found", currentDialog?.dialogName);

            onDialogFinish?.Invoke();

            return;
        }

        this.currentDialog = currentDialog;

        CreateCanvas();

        currentDialog.Init(currentCanvas);

        currentCanvas.BackgroundAction(currentDialog.startingBackground, new BlurBackground.CameraBack(toBlur));

        // Characters are created once per run, keyed by name, and shared with the traverser.
        preparedCharacters = new Dictionary<string, Character>();

        foreach (var c in currentDialog.GetCharactersNeeded())
        {
            preparedCharacters[c] = charactersRepo.GetCharacter(c);
        }


        traverser = new DialogTraverser();

        // Cleanup runs before the caller's callback, so the callback sees the canvas already
        // hiding.
        traverser.Init(currentDialog, () => {
            OnDialogFinish();
            onDialogFinish?.Invoke();
        }, preparedCharacters, source);

        RealStartDialog();
    }

    /// <summary>
    /// Loads the dialogue by name; a null load is handled by the other overload.
    /// </summary>
    public void StartDialog(string dialog, Camera toBlur, Action onDialogFinish = null, string source = "")
    {
        currentDialog = DialogueKeeper.LoadDialogFiles(dialog);
        StartDialog(currentDialog, toBlur, onDialogFinish,source);
    }

    private void OnDialogFinish()
    {
        currentCanvas.OnEnd();
        // OnEnd sets the hide triggers; this run's characters and canvas are destroyed half a
        // second later, even if a next dialogue has replaced the fields by then.
        var characters = preparedCharacters;
        var canvas = currentCanvas;
        Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(l =>
        {
            foreach (var c in characters)
            {
                DestroyUtil.DestroyIfNotNull(c.Value.gameObject);
            }

            DestroyUtil.DestroyIfNotNull(canvas);
        });
    }

    /// <summary>
    /// OnStart must come first so the prop caches exist before traversal spawns anything.
    /// </summary>
    private void RealStartDialog()
    {
        currentCanvas.OnStart();
        traverser.StartDialog();
    }
}
