/*
 * Booster that fires one rocket to a point near the camera centre and, once it arrives, sends a
 * strike from there to every interactive slot of the chosen color, each hitting and scoring its
 * slot on arrival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Yurowm.GameCore;
	
class FireworkBooster : IMultipleUseBooster
{
	[ContentSelector]
	public RocketEffect rocketEffect;
	[ContentSelector]
	public StrikeEffect strikeEffect;
	
	public override IEnumerator Run()
	{
		ItemColor color = cfw.color;
		
		List<Slot> targets = Slot.GetInteractiveSlots ();
		// Targets are fixed before the rocket flies, so the strike list does not change while it
		// travels.
		targets.RemoveAll (x => x.color != color);

		bool exploded = false;

		RocketEffect firework = Content.Emit<RocketEffect>(rocketEffect);
		Vector3 target = GameCamera.camera.transform.position;
		target += new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 2f));
		target = target.Scale (1, 1, 0);
		// The rocket starts 4 units left of and 12 below the target, whose z the Scale call above
		// zeroed.
		firework.transform.position = target - new Vector3 (4, 12);
		firework.SetTarget(target);
		firework.onReach += delegate {
			exploded = true;
		};
		firework.Play();

		while (!exploded) yield return 0;

		foreach (Slot t in targets) {	
			StrikeEffect strike = Content.Emit<StrikeEffect>(strikeEffect);
			strike.transform.position = firework.transform.position;		
			strike.Repaint(color);
			strike.SetTarget(t.transform);
			strike.Play();
			strike.onReach += t.HitAndScore;
		}
		SessionInfo.current.rule.matchDate ++;

		MonoBehaviourAssistant<BoosterAssistant>.main.boosterMode = null;
	}
}
