/*
 * Fires show or hide on its own Animator, which is looked up on every access.
 */
using DialogueEngine;
using UnityEngine;

public class DialogueBackground : MonoBehaviour
{
	public Animator animator => GetComponent<Animator>();

	public void Show()
	{
		animator.SetTrigger("show");
	}
	
	public void Hide()
	{
		animator.SetTrigger("hide");
	}
}
