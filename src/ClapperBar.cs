/*
 * Drives a fill bar that grows to a target amount through a tweened float, with a particle marker
 * following the fill edge along the chosen axis. In Dynamic state, Init ties growth to the level's
 * wait event and to average goal progress. Callers can also fill the bar with FillToMax or
 * FillToTarget.
 */
using System;
using Common.Managers;
using Common.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ClapperBar : MonoBehaviour
{
	public enum Axis
	{
		Horizontal,
		Vertical
	}

	public enum ClapperState
	{
		Static,
		Dynamic
	}

	public Axis axis = Axis.Vertical;
	public ClapperState state = ClapperState.Dynamic;
	public float time = 1.5f;

	public Image bar;
	public RectTransform particleTransform;

	public Animator animator;

	public void Init(LevelRule rule)
	{
		if (state == ClapperState.Dynamic)
		{
			// On each wait event, goal progress maps to at most 0.75 of the bar, and the bar only
			// animates upward. For example, one complete goal and one at 0.5 give 1.5 / 2 = 0.75,
			// so the target is 0.5625; nothing runs if the bar is already at or above that.
			rule.onWaitStatedEvent.Subscribe(_ =>
			{
				var previousFill = bar.fillAmount;
				var percentageFilled = GetGamePercentageComplete() * 0.75f;
				// With no goals the average is 0 / 0, which is NaN, so it is treated as zero and
				// no animation runs.
				if (Single.IsNaN(percentageFilled))
				{
					percentageFilled = 0f;
				}
				if (percentageFilled > 0 && percentageFilled > previousFill)
				{
					Animate(EaseType.OutElastic, previousFill, percentageFilled, 1.5f, () =>
					{
					});
				}
			}).AddTo(gameObject);
		}
	}

	public void FillToMax()
	{
		var previousFill = bar.fillAmount;
		Animate(EaseType.OutElastic, previousFill, 1f, 1.5f, () =>
		{
		});
	}

	/// <summary>
	/// Unlike FillToMax, this uses the time field for the duration and passes on the caller's
	/// callback, which runs when the tween ends.
	/// </summary>
	public void FillToTarget(float target, Action onTargetFilled)
	{
		var previousFill = bar.fillAmount;
		Animate(EaseType.InOutQuad, previousFill, target, time, onTargetFilled);
	}

	public void PlayAnimation()
	{
		if (animator != null)
			animator.SetTrigger("clapperGrow");
	}

	/// <summary>
	/// The time parameter hides the field of the same name. Each tween step writes the fill amount
	/// and moves the particle, and the animator object is parented under this bar.
	/// </summary>
	private void Animate(EaseType easeType, float from, float to, float time, Action onTargetFilled)
	{
		PlayAnimation();
		FloatAnimator.CreateNewAnimation(v =>
			{
				bar.fillAmount = v;
				SetParticleTransformPosition(v);
			}, from, to, time,
			onTargetFilled, false, easeType)
			.transform.SetParent(transform);
	}

	private void SetParticleTransformPosition(float fillAmount)
	{
		var barTransform = bar.GetComponent<RectTransform>();
		switch (axis)
		{
			case Axis.Horizontal:
				SetHorizontal(barTransform, fillAmount);
				break;
			case Axis.Vertical:
				SetVertical(barTransform, fillAmount);
				break;
		}
	}

	/// <summary>
	/// Local corner 0 is the rect's bottom-left, so the particle sits fillAmount of the height
	/// above the bottom edge. For example, 0.5 on a bar 200 high lifts it 100 units. A NaN fill
	/// leaves it where it was.
	/// </summary>
	private void SetVertical(RectTransform rect, float fillAmount)
	{
		var corners = new Vector3[4];
		rect.GetLocalCorners(corners);
		var toMove = rect.rect.height * fillAmount;
		if (Single.IsNaN(toMove))
		{
			return;
		}
		particleTransform.localPosition = particleTransform.localPosition.SetPositionY(corners[0].y + toMove);
	}

	private void SetHorizontal(RectTransform rect, float fillAmount)
	{
		var corners = new Vector3[4];
		rect.GetLocalCorners(corners);
		var toMove = rect.rect.width * fillAmount;
		if (Single.IsNaN(toMove))
		{
			return;
		}
		particleTransform.localPosition = particleTransform.localPosition.SetPositionX(corners[0].x + toMove);
	}

	/// <summary>
	/// Completed goals count as 1 and the others add their own completion value; the sum is then
	/// divided by the goal count.
	/// </summary>
	private float GetGamePercentageComplete()
	{
		float completionPercent = 0f;
		var goals = SessionInfo.current.GetGoals();
		foreach (var goal in goals)
		{
			if (!goal.IsComplete())
			{
				completionPercent += goal.GetCompletionPercent();
			}
			else
			{
				completionPercent++;
			}
		}
		return completionPercent / goals.Count;
	}
}
