/*
 * Holds the level chooser's UI references, assigned in the inspector, and fills in their text.
 * Start sets the translated play label, SetLevel writes a level's translated title and
 * description, and SetEmptyState switches the state machine to Empty.
 */
using Common.Managers;
using Common.Managers.States.UI;
using GameCore.ObjectSerialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    public class LevelChooserConnector : UIConnector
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
        
        public Common.GameUI.SimpleRepeatButton swipeButton;
        
        // Description panel
        public GameObject descriptionPanel;
        public TextMeshProUGUI levelTitle;
        public TextMeshProUGUI levelDescription;

        public GameObject blockInput;

        public Animator animator;
        /// <summary>
        /// Fetched from descriptionPanel on every access, so that panel needs an Animator
        /// component.
        /// </summary>
        public Animator descriptionPanelAnimator
        {
            get
            {
                return descriptionPanel.GetComponent<Animator>();
            } 
        }

        void Start()
        {
            multipleText.text = Manager.Get<TranslationsManager>().GetText("play.menu", "PLAY");
        }

        public void SetLevel(LevelData lvl)
        {
            // Does nothing when either text component is unassigned.
            if (!levelTitle || !levelDescription)
                return;
            
            // The key doubles as the fallback text, so a missing translation shows the raw key;
            // SetAllDirty makes the text rebuild with the new string.
            levelTitle.text = Manager.Get<TranslationsManager>().GetText(lvl.titleKey, lvl.titleKey);
            levelTitle.SetAllDirty();

            levelDescription.text = Manager.Get<TranslationsManager>().GetText(lvl.descriptionKey, lvl.descriptionKey);
            levelDescription.SetAllDirty();            
        }
        

        public void SetEmptyState()
        {
            Manager.Get<StateMachineManager>().SetState<Empty>();
        }
    }
}
