/*
 * Drives one run of a dialogue. Init takes the keeper's graph, binds every node's action to this
 * traverser, and stores the finish callback, the prepared characters and the initiator.
 * StartDialog performs the keeper's current node with GoToNextNode as its callback. Each finished
 * action reports a choice, the keeper moves along that edge, and the loop repeats until SetNext
 * finds no next node; then the finish callback fires. Actions reach the canvas and the characters
 * through the helpers here.
 */
using Common.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DialogueEngine
{
    public class DialogTraverser
    {
        private DialogueKeeper dialog;
        private Graph dialogGraph;
        private ActionNode currentNode;
        private System.Action onFinish;
        private Dictionary<string, Character> preparedCharacters;

        public string initiator;

        /// <summary>
        /// The keeper should be initialised first, because Graph.GetNode returns null until
        /// Graph.Init has built its index map.
        /// </summary>
        public void Init(DialogueKeeper dialog, System.Action onDialogFinish, Dictionary<string, Character> preparedCharacters, string initiator)
        {
            this.dialog = dialog;
            dialogGraph = dialog.graph;
            InitActions();
            this.onFinish = onDialogFinish;
            this.preparedCharacters = preparedCharacters;
            this.initiator = initiator;
        }

        public int CurrentNodeIndex()
        {
            return dialog.currentNode.nodeIndex;
        }

        public string DialogName()
        {
            return dialog.dialogName;
        }

        private void InitActions()
        {
            // This private currentNode is never advanced afterwards; CurrentNodeIndex reports the
            // keeper's current one.
            currentNode = dialogGraph.GetStartAction();

            dialogGraph.nodes.ForEach((a) => a.action.Init(this));
        }

        public void StartDialog()
        {
            Debug.LogErrorFormat("{0} : dialog started", dialog.dialogName);
            dialog.currentNode.Perform(GoToNextNode);
        }

        /// <summary>
        /// This is the callback given to every Perform. The choice selects the outgoing edge, and
        /// SetNext turns a choice at or past the edge count into 0.
        /// </summary>
        void GoToNextNode(int choice)
        {
            if (!dialog.SetNext(choice))
            {
                OnDialogFinish();
                return;
            }

            dialog.currentNode.Perform(GoToNextNode);
        }

        public DialogueCanvas GetCanv()
        {
            return dialog.dialogCanvas;
        }

        public void ActivateCharacter(string who, string pose, Side side)
        {
            // The dictionary indexer throws KeyNotFoundException if who is not among the prepared
            // characters.
            GetCanv().ShowCharacterAtPoint(preparedCharacters[who], pose, side);
        }

        public void DeactivateCharacter(Side side)
        {
            GetCanv().DeactivateCharacter(side);
        }

        public bool IsCharacterVisible(string who)
        {
            // The null-conditional operator means an empty side simply does not match who.
            return GetCanv().GetChar(Side.Left)?.name == who || GetCanv().GetChar(Side.Right)?.name == who;
        }

        /// <summary>
        /// Lets code outside the node loop end the dialogue; it invokes the same finish callback as
        /// a leaf node does.
        /// </summary>
        public void FinishDialogue() {
            OnDialogFinish();
        }

        private void OnDialogFinish()
        {
            Debug.LogErrorFormat("{0} : dialog finish", dialog.dialogName);
            onFinish?.Invoke();
        }
    }
}
