using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public class SodaGoalReaction : Reaction
{
	public override int GetPriority()
	{
		return 0;
	}

	public override bool IsSuitable()
	{
		// Checks if current session is a level with goals of type "FloodGoal"
		return SessionInfo.current.IsLevelGoal<FloodGoal>();
	}
	
	public override IEnumerator React()
	{
		// Check if there is any LifeBuoy chips that are already active on the map
		var lifeBuoyChip = ILiveContent.Contains<LifeBuoyChip>(x => x.isActiveContent);
		// An active lifebuoy blocks the refill, so two are added only when none is active.
		if (lifeBuoyChip)
		{
			// There is lifebuoy chips on the map
			// Do nothing and let this particular run of the level go on undisturbed
			yield break;
		}

		// Add two lifebuoy chips to random slots on the map
		for (int i = 0; i < 2; i++)
		{
			MonoBehaviourAssistant<FieldAssistant>.main.Add<LifeBuoyChip>();
			// Spaces the two additions 0.2 s apart.
			yield return new WaitForSeconds(0.2f);
		}
    }

    public override ReactionType GetReactionType()
    {
		return ReactionType.Move;
    }
}
