/*
 * Shows a combo overlay: Init runs the elements' onShowCombo callback, fires their animator
 * trigger and destroys the object after timeToDestroy seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ComboElements : OverlayElements
{
	public string trigger;
	public System.Action onShowCombo;
}

public class ComboOverlayContent : OverlayContent
{
	public Animator animator;
	public float timeToDestroy = 2f;

	public override void Init(OverlayElements overlayElements)
	{
		ComboElements ce = overlayElements as ComboElements;
		ce.onShowCombo ();

		animator.SetTrigger(ce.trigger);		
		Destroy (this.gameObject, timeToDestroy);
	}

	public void Hide() {
		this.gameObject.SetActive (false);
	}
}
