/*
 * Shows a comma-separated set of choices and advances the dialogue with the index of the clicked
 * one, one frame after the click. Perform stores the finish callback and clears the click flag.
 * ExportData lists each option with its index.
 */
using System;
using UniRx;

namespace DialogueEngine
{
    public class ChoiceAction : Action
    {
        public string choices;
        System.Action<int> onFinish;
        bool clicked;

        public override void Perform(System.Action<int> onFinish)
        {
            dialog.GetCanv().simpleChoice.PrepareChoices(choices.SplitToList(','), OnChoiceClicked);
            this.onFinish = onFinish;
            clicked = false;
        }

        public void OnChoiceClicked(int choice)
        {
            // The flag stops a second click, or a repeated callback, from advancing the dialogue
            // twice; each Perform clears it.
            if (clicked)
            {
                return;
            }
            clicked = true;
            // The one-frame delay matters because SimpleChoiceDialogue calls this handler and then
            // clears all choice buttons. If the next node were another ChoiceAction, its new
            // buttons would be destroyed by that clear if onFinish ran at once.
            Observable.TimerFrame(1).Subscribe((l) => {
                onFinish(choice);
            });
        }

        public override string[] ExportData()
        {
            var splited = choices.SplitToList(',');
            string[] result = new string[splited.Count];

            for (int i = 0; i < splited.Count; i++)
            {
                // For example, choices split into Yes and No export as 0.Yes and 1.No.
                result[i] = string.Format("{0}.{1}", i, splited[i]);
            }

            return result;
        }
    }
}
