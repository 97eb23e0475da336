using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BezierSolution;
using Common.Utils;
using UniRx;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// Booster that flies a rocket along a copy of a Bezier spline to the chip it was used on. After
/// the flight, it sends a strike effect from that chip to every slot sharing its row or column,
/// then hits the chip itself. CreateRocketAndSpline starts the flight, and its completion callback
/// sets exploded, which Run polls each frame before striking. It then bumps matchDate, clears the
/// booster mode and switches the rule to gravity mode.
/// </summary>
internal class CrossBooster : IMultipleUseBooster
{
	[ContentSelector]
	public RocketEffect rocketEffect;

	[ContentSelector]
	public StrikeEffect strikeEffect;

	public float timeOfFly = 1.5f;

	public GameObject rocket;

	public BezierSpline spline;

	public GameObject target;

	/// <summary>
	/// Set only by the flight's completion callback and reset at the start of Run.
	/// </summary>
	private bool exploded;

	private void CreateRocketAndSpline()
	{
		// The rocket spawns far off at x -900 until the first animation frame places it on the
		// spline.
		GameObject rocketInstance = UnityEngine.Object.Instantiate(rocket, new Vector3(-900f, 0f, 0f), Quaternion.identity);
		BezierSpline bezierS = UnityEngine.Object.Instantiate(spline.gameObject).GetComponent<BezierSpline>();
		GameObject targetInstance = UnityEngine.Object.Instantiate(target);
		int c = bezierS.Count;
		// The last spline point is moved onto the chip and the first is shifted by (-3.5, 0.5, 0),
		// so the flight ends on the target.
		bezierS[c - 1].position = cfw.transform.position;
		bezierS[0].position = bezierS[0].position.Add(-3.5f, 0.5f, 0f);
		targetInstance.transform.position = cfw.transform.position;
		FloatAnimator.CreateNewAnimation(delegate(float v)
		{
			rocketInstance.transform.position = bezierS.GetPoint(v);
			bezierS.GetTangent(v);
			// Looking at the point 0.1 further along turns the rocket toward its direction of
			// travel.
			rocketInstance.transform.LookAt(bezierS.GetPoint(v + 0.1f));
		}, 0f, 1f, timeOfFly, delegate
		{
			// The rocket lingers 1.6 seconds after impact, while the spline copy and target marker
			// are destroyed at once.
			Observable.Timer(TimeSpan.FromSeconds(1.6f)).Subscribe(delegate
			{
				DestroyUtil.DestroyIfNotNull(rocketInstance);
			});
			DestroyUtil.DestroyIfNotNull(bezierS.gameObject);
			DestroyUtil.DestroyIfNotNull(targetInstance);
			exploded = true;
			AudioAssistant.Shot("Boosters/Rocket");
			MonoBehaviourSingleton<PerlinShake>.get.ActivateShake(0.5f, 6f, 0.45f, 0f);
		}, false, EaseType.InQuad);
	}

	public override IEnumerator Run()
	{
		exploded = false;
		ItemColor color = cfw.color;
		List<Slot> possibleTargets = Slot.allActive.Values.ToList();
		foreach (Slot item in Slot.GetInteractiveSlots())
		{
			possibleTargets.Add(item);
		}
		// Keeps slots in the chip's row or column: with the chip at (2,1), (2,5) stays and (3,4)
		// is removed.
		possibleTargets.RemoveAll((Slot x) => x.position.x != cfw.position.x && x.position.y != cfw.position.y);
		// Distinct drops slots listed both as active and as interactive, so none is struck twice.
		possibleTargets = possibleTargets.Distinct().ToList();
		CreateRocketAndSpline();
		while (!exploded)
		{
			yield return 0;
		}
		foreach (Slot targetSlot in possibleTargets)
		{
			StrikeEffect strikeEffect = Content.Emit(this.strikeEffect);
			strikeEffect.transform.position = cfw.transform.position;
			strikeEffect.Repaint(color);
			strikeEffect.SetTarget(targetSlot.transform);
			strikeEffect.Play();
			// Each slot is hit only when its own strike effect arrives.
			strikeEffect.onReach += targetSlot.HitAndScore;
		}
		cfw.HitAndScore();
		SessionInfo.current.rule.matchDate++;
		MonoBehaviourAssistant<BoosterAssistant>.main.boosterMode = null;
		SessionInfo.current.rule.SetMode(PlayingMode.Gravity, false);
	}
}
