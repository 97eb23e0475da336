/*
 * Level-selection state. Starting it plays the Show animation, runs the enter-button tutorial
 * step, starts the LevelSelect track and wires the enter button and the utility buttons on the
 * connector. Entering a room pushes the RoomGameplay state, with a return action that pops it
 * again, then disables the level-change buttons and hides the screen. A static flag makes the
 * first-visit logging and Facebook IAP setup run only once per app run, and UnfreezeState
 * refreshes the play button whenever the state becomes active again.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using System.Collections;
using System.Collections.Generic;
using Common.Managers.States;

namespace States
{
    /// <summary>
    /// State for controlling the room choosing state
    /// </summary>
    public class RoomChooser : HomeDesignState<RoomChooserConnector>
    {

        /// <summary>
        /// Static, so it is shared by every RoomChooser instance and survives re-entering the state
        /// until the app restarts.
        /// </summary>
        private static bool visited = false;

        protected override bool canForceUpdate { get { return true; } }

        public override void StartState(StartParameter startParameter)
        {
            // Runs before base.StartState, so the first-visit work happens before the connector is
            // set up.
            if (!visited)
                AtFirstVisit();
            base.StartState(startParameter);

            connector.GetComponent<Animator>().SetTrigger("Show");

            RunTutorial();

            AudioAssistant.PlayTrack("LevelSelect");

            InitButtons();
            // InitButtons above also registers StartLevel on enterLevel, so one click runs both
            // StartLevel and EnterRoom with the level at index 0.
            connector.enterLevel.AddClickListener(() => EnterRoom(GetActiveLevel()));
            // The connector gets the int overload of EnterRoom, which turns a level index into a
            // representation, together with the total level count.
            connector.Init(EnterRoom, Manager.Get<LevelManager>().GetLevelCount());
        }

        /// <summary>
        /// Transition to Gameplay State and disables buttons
        /// </summary>
        /// <param name="levelRepresentation">Gamelevel</param>
        void EnterRoom(LevelRepresentationCanvas levelRepresentation)
        {
            // The gameplay state is pushed before the unlock check. Its onReturn pops it to come
            // back here.
            Manager.Get<StateMachineManager>().PushState<RoomGameplay>(new RoomGameplayStartParameter() { activeLevel = levelRepresentation, onReturn = () => Manager.Get<StateMachineManager>().PopState() });
            
            // IsCurrentLevelUnlocked returns true, so the funnel event, button disabling, Hide
            // animation and active-level assignment always follow the push.
            if (!IsCurrentLevelUnlocked()) return;

            HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.ENTER_FIRST_HOUSE_SELECTED.ToString());
            DisableChangeLevelButtons();
            connector.GetComponent<Animator>().SetTrigger("Hide");

            Manager.Get<LevelManager>().activeLevel = levelRepresentation;
        }

        public void EnterRoom(int i) {
            LevelRepresentationCanvas level = GetLevel(i);
            // An index with no level prefab is ignored, so nothing is pushed.
            if (level == null) return;

            EnterRoom(level);
        }

        public LevelRepresentationCanvas GetLevel(int i = 0) {
            // Returns null when LevelManager has no prefab for the index. Otherwise it fills the
            // prefab's LevelRepresentationCanvas with that index's level data and calls AtCreation
            // on it before returning it.
            GameObject room = Manager.Get<LevelManager>().GetLevelPrefab(i);

            if (room == null)
                return null;

            LevelRepresentationCanvas levelRepresentation = room.GetComponent<LevelRepresentationCanvas>();
            levelRepresentation.levelData = Manager.Get<LevelManager>().GetLevel(i);
            levelRepresentation.AtCreation();
            return levelRepresentation;
        }

        /// <summary>
        /// Always index 0, the default argument of GetLevel.
        /// </summary>
        public LevelRepresentationCanvas GetActiveLevel() => GetLevel();

        void TryToShowOffer()
        {
            if (PlayerPrefs.GetInt("game.launched.once", 0) == 1)
            {
                
                PlayerPrefs.SetInt("game.launched.once", 1);
            }
        }

        /// <summary>
        /// Waits for the given coroutine to finish before wiring the buttons.
        /// </summary>
        IEnumerator InitAfter(IEnumerator coroutine)
        {
            yield return StartCoroutine(coroutine);
            InitButtons();
        }


        /// <summary>
        /// Blocks input, waits two seconds, then starts the event's introduction dialogue and marks
        /// it as seen in PlayerPrefs under the event name. It yields each frame until the finish
        /// callback sets the flag, and that callback also unblocks input and clears itself from
        /// Dialogue.onDialogFinish.
        /// </summary>
        IEnumerator ShowEventDialogue(EventManager eventManager)
        {
            bool dialogueFinished = false;

            connector.blockInput.SetActive(true);

            Dialogue.onDialogFinish = delegate
            {
                dialogueFinished = true;
                connector.blockInput.SetActive(false);
                TryToShowOffer();
                Dialogue.onDialogFinish = null;
            };

            yield return new WaitForSeconds(2);

            Dialogue.StartDialogue(eventManager.currentEventData.eventName + "_introduction");
            PlayerPrefs.SetInt("introduction.event." + eventManager.currentEventData.eventName, 1);
            while (!dialogueFinished)
            {
                yield return null;
            }
        }

        public override void UnfreezeState()
        {
            // Runs when a pushed state such as gameplay is popped, so the play button is
            // re-evaluated and the screen is shown again.
            base.UnfreezeState();
            UpdatePlayButton();
            connector.GetComponent<Animator>().SetTrigger("Show");
        }

        private void AtFirstVisit() {
            Debug.LogFormat("------------- start time --------------- {0}", Time.realtimeSinceStartup);
            visited = true;
            // Enables IAP logging before the first LogIAP call.
            Manager.Get<FacebookManager>().logIAP = true;
            Manager.Get<FacebookManager>().LogIAP();
        }

        private void RunTutorial() {
            HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.GAME_LOADED.ToString());
            var tutorialManager = Manager.Get<TutorialManager>();

            // Only while the tutorial is on its AnimateEnter step: the enter button is scaled with
            // the arguments 0.07 and 3, then the tutorial moves to its next step.
            if (tutorialManager.CanRunStep(TutorialEnum.AnimateEnter)) {
                tutorialManager.ScaleObject(connector.enterLevel.gameObject, Vector3.one * 0.07f, Vector3.one * 3);
                tutorialManager.StepProgress();
            }
        }

        private void StartLevel()
        {
            if (!IsCurrentLevelUnlocked()) return;

            HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.ENTER_FIRST_HOUSE_SELECTED.ToString());
            DisableChangeLevelButtons();
            connector.GetComponent<Animator>().SetTrigger("Hide");
        }

        private void UpdatePlayButton()
        {
            bool levelUnlocked = IsCurrentLevelUnlocked();
            connector.enterLevel.interactable = levelUnlocked;
            connector.enterLevel.image.color = GetPlayButtonColor(levelUnlocked);

            if (connector.playText != null)
            {
                connector.playText.color = GetPlayButtonText(levelUnlocked);
            }
        }

        private bool IsCurrentLevelUnlocked()
        {
            return true;
        }

        private Color GetPlayButtonText(bool enabled)
        {
            Color color;
            // An enabled button gets opaque colors, and a disabled one gets grey with 0x99 (about
            // 60%) alpha. The same grey is used for both the text and the button.
            ColorUtility.TryParseHtmlString(enabled ? "#000000FF" : "#AAAAAA99", out color);
            return color;
        }

        private Color GetPlayButtonColor(bool enabled)
        {
            Color color;
            ColorUtility.TryParseHtmlString(enabled ? "#85DA29FF" : "#AAAAAA99", out color);
            return color;
        }

        private void OnStartLevelChange()
        {
            DisableChangeLevelButtons();
            connector.descriptionPanelAnimator.SetTrigger("Hide");
        }

        private void InitButtons()
        {
            connector.enterLevel.AddClickListener(StartLevel);
            connector.reset.AddClickListener(Reset);
            connector.unlock.AddClickListener(Unlock);
            connector.skipTutorial.AddClickListener(SkipTutorial);
            connector.restoreTut.AddClickListener(RestoreTutorial);
            connector.deleteAllPrefs.AddClickListener(DeleteAllPrefs);
            connector.urlChanger.AddClickListener(() => Manager.Get<StateMachineManager>().PushState<UrlChangerState>(null));
        }

        void Reset() {
            Manager.Get<LevelManager>().Reset();
        }

        void Unlock() {
            Manager.Get<LevelManager>().UnlockAll();
        }

        void SkipTutorial() {
            Manager.Get<TutorialManager>().Skip();
            StoryManager.instance.StartDialog("BigChoiceTelephone", CameraCache.mainCamera);
        }

        void RestoreTutorial() {
            Manager.Get<PlayerDataManager>().ClearData();
        }

        /// <summary>
        /// Clears every PlayerPrefs key and then quits. Application.Quit has no effect in the Unity
        /// editor.
        /// </summary>
        void DeleteAllPrefs() {
            PlayerPrefs.DeleteAll();
            Application.Quit();
        }

        private void DisableChangeLevelButtons()
        {
            // Only the previous and next buttons are disabled. The enter button keeps its state.
            connector.previousLevel.interactable = connector.nextLevel.interactable = false;
        }
    }
}
