/*
 * Drives one on-screen character: it plays select and deselect animator triggers, switches between
 * its pose objects, and tints the active pose each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace DialogueEngine{ 
	public class Character : MonoBehaviour {
		public Color color;
		public List<GameObject> poses;
		public GameObject activePose;

		public Animator _animator;
		/// <summary>
		/// Looks up the Animator on first use and keeps it for later calls.
		/// </summary>
		public Animator animator{
			get{
				if (_animator == null)
					_animator = GetComponent<Animator >();				
				return _animator;
			}
		}
			
		public void Init(){}
		public void Select()
		{
			// The trigger fires only when layer 0 is not already in the "selected" state, so
			// repeated calls do not queue triggers.
			if(!animator.GetCurrentAnimatorStateInfo(0).IsName("selected"))
				animator.SetTrigger("select");
		}
		public void Deselect()
		{
			if(!animator.GetCurrentAnimatorStateInfo(0).IsName("dselected"))
				animator.SetTrigger("deselect");
		}
		/// <summary>
		/// Matching is case-insensitive, and every pose that does not match is turned off. If
		/// several poses match, the last one becomes activePose.
		/// </summary>
		public void SetPose(string poseName){
			bool poseActivated = false;
			poses.ForEach ((GameObject a) => {
				if (a.name.Equals (poseName, System.StringComparison.OrdinalIgnoreCase)) {
					a.SetActive (true);
					activePose = a;
					poseActivated = true;
				}else{
					a.SetActive (false);
					if (a == activePose)
						activePose = null;
				}
			});
			// When no pose matches, the first pose is shown. This needs at least one pose in the
			// list.
			if (!poseActivated) {
				poses [0].SetActive (true);
				activePose = poses[0];
			}
		}
			
		/// <summary>
		/// Copies color onto the active pose's Image every frame, so a change to color shows on the
		/// next frame.
		/// </summary>
		void Update(){
			if (activePose != null) {
				activePose.GetComponent <Image>().color = this.color;				
			}
		}
	}
}
