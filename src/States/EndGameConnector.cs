/*
 * Holds the end screen's texts and continue button. Init calls Load on each SpriteFromResources in
 * toLoad, in array order.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Common.Managers.States.UI;

namespace States {
    public class EndGameConnector: UIConnector {
        
		public MultipleText endText;
		public MultipleText continueText;
		public Button continueButton;
        public SpriteFromResources[] toLoad;

        public void Init()
        {
            for(int i = 0; i < this.toLoad.Length; i++)
            {
                this.toLoad[i].Load();
            }
        }


    }}
