/*
 * Scene references that SocialState drives: the input blocker, the panel, the close, help and
 * outside-area buttons, the parent for content prefabs, the energy indicators, and the animator
 * that receives the Show and Hide triggers.
 */
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace SocialEngine
{
	public class SocialStateConnector : UIConnector
	{
		public GameObject blockInput;
		public SocialPanel panel;

		[Header("Buttons")]
		public Button closeButton;
		public Button helpButton;
		public Button outsideAreaButton;
		
		[Header("Images")]
		public Image screen;

		[Header("Transforms")]
		public Transform content;
		
		public GameObject energyInfinite;
		public GameObject energyMax;
		public GameObject energyTimer;

		public Animator animator;
	}
}
