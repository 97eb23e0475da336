/*
 * Lets the player step the minigame level up or down with buttons, or type a level number. Changes
 * are written straight to MinigameManager.currentData.currentLevel, and the result is shown in a
 * label. Button changes have no bounds. Text that fails to parse resets the field to the current
 * level.
 */
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class MinigameLevelChooser : MonoBehaviour 
{
	public Text text;
	public Button upButton;
	public Button downButton; 
	public InputField inputField;

    private void Start()
    {
		SetCurrent();
	    upButton.AddClickListener(() => { Manager.Get<MinigameManager>().currentData.currentLevel++; SetCurrent(); });
	    downButton.AddClickListener(() => { Manager.Get<MinigameManager>().currentData.currentLevel--; SetCurrent(); });
	    inputField.onEndEdit.AddListener(OnEditEnd);
    }

    public void OnEditEnd(string str)
    {
	    int temp;
	    if (int.TryParse(str, out temp))
	    {
		    Manager.Get<MinigameManager>().currentData.currentLevel = temp;
		    // A typed level also selects its design through LevelAssistant straight away.
		    LevelDesign.selected = LevelAssistant.main.GetDesign(temp);
	    }
	    else
	    {
		    inputField.text = Manager.Get<MinigameManager>().currentData.currentLevel.ToString();
	    }
    }

    public void SetCurrent()
    {
	    text.text = Manager.Get<MinigameManager>().GetLevelNumberToShow().ToString();
    }

}
