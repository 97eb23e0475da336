/*
 * Holds the room chooser screen's UI references and builds its list of room entries. Start sets
 * the play label from the translation lookup, which falls back to "PLAY". Init clones the room
 * prefab count times under parentOfRooms. It labels each clone with its zero-based index and wires
 * the clone's button to call the caller's action with that index.
 */
using System;
using Common.GameUI;
using Common.Managers;
using Common.Managers.States.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
  public class RoomChooserConnector : UIConnector
  {
    public Button nextLevel;
    public Button previousLevel;
    public Button reset;
    public Button unlock;
    public Button skipTutorial;
    public Button restoreTut;
    public Button deleteAllPrefs;
    public Button urlChanger;
    public Button enterLevel;
    public MultipleText multipleText;
    public TextMeshProUGUI playText;
    public SimpleRepeatButton swipeButton;
    public GameObject descriptionPanel;
    public TextMeshProUGUI levelTitle;
    public TextMeshProUGUI levelDescription;
    public GameObject blockInput;
    public GameObject roomPrefab;
    public Transform parentOfRooms;
    
    public Animator descriptionPanelAnimator
    {
      get { return descriptionPanel.GetComponent<Animator>(); }
    }

    void Start()
    {
      multipleText.text = Manager.Get<TranslationsManager>().GetText("play.menu", "PLAY");
    }

    public void Init(Action<int> action, int count)
    {
      for (int i = 0; i < count; i++)
      {
        GameObject newRoom = Instantiate(roomPrefab, parentOfRooms);
        newRoom.SetActive(true);
        newRoom.transform.localScale = Vector3.one;
        newRoom.GetComponentInChildren<Text>().text = i.ToString();
        Button button = newRoom.GetComponentInChildren<Button>();
        // The loop index is copied because a for-loop variable is shared across iterations. With
        // count 3, the buttons then call action(0), action(1) and action(2), instead of all seeing
        // the final value.
        int buttonIndex = i;
        button.AddClickListener(() =>
        {
          action(buttonIndex);
        }, true);
      }
    }

  }
}
