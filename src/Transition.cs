/*
 * Fades a UI image in or out by tweening only its alpha; the base type runs the callback at once,
 * without animation.
 */
using Common.Utils;
using UnityEngine;
using UnityEngine.UI;

public class DTransition:MonoBehaviour {
	public virtual void Show(System.Action onFinish, float duration){
		
		onFinish?.Invoke();
	
	
	}
	
	public virtual void Hide(System.Action onFinish, float duration){
	
	
		onFinish?.Invoke();
	
	
	
	
	
	}

}

public class ImageTransition : DTransition {

	public Image image;

	public override void Show(System.Action onFinish, float duration){
	
	
		// RGB is fixed when the fade starts, and alpha always runs 0 to 1, whatever it was before.
		var currentColor = image.color;
	
		FloatAnimator.CreateNewAnimation((f)=>{

			// The image may be destroyed mid-fade; Unity's null check then skips the update.
			if (image){
				image.color = currentColor.WithAlpha(f);
			}
		
			

		}, 0f, 1f, duration, onFinish, false, EaseType.InOutQuad);

	
	
	
	}

	public override void Hide(System.Action onFinish, float duration){
	
	
		var currentColor = image.color;
	
		FloatAnimator.CreateNewAnimation((f)=>{

			if (image){
				image.color = currentColor.WithAlpha(f);
			}
		
			

		}, 1f, 0f, duration, ()=>{ onFinish?.Invoke();}, false, EaseType.InOutQuad);

	
	
	
	}	
}
