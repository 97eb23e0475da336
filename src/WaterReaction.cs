/*
 * Every active Water cell that holds a chip plays a drop sound and a wave effect. Its chip then
 * shrinks to nothing over 0.6 s and is killed, and gravity is requested afterwards.
 */
using System.Collections;
using UnityEngine;
using System.Linq;
using Yurowm.GameCore;

public class WaterReaction : Reaction {

    public override int GetPriority()
    {
        return -50;
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    public override IEnumerator React()
    {
        var ocean = ILiveContent.GetAll<Water>(x => x.isActiveContent && x.slot.GetCurrentContent() is IChip);

        if (ocean.Count == 0) yield break;

        IEffect effect = null;
        foreach (Water cell in ocean)
        {
            cell.sound.Play("Drop");
            if (cell.waveEffect)
            {
                IEffect _effect = Content.Emit<IEffect>(cell.waveEffect);
                if (_effect)
                {
                    _effect.transform.position = cell.transform.position;
                    _effect.Play();
                }
                // Only the first wave effect emitted is kept, and the reaction waits until it is
                // gone before asking for gravity.
                if (!effect) effect = _effect;
            }
        }

        float playTime = 0.6f;

        var chips = ocean.Select(x => x.slot.chip).ToList();

        // t falls by deltaTime/0.6 each frame and reaches zero after about 0.6 s, roughly 36
        // frames at 60 fps.
        for (float t = 1; t > 0; t -= Time.deltaTime/playTime)
        {
            chips.ForEach(x => x.transform.localScale = Vector3.one * t);
            yield return 0;
        }

        ocean.ForEach(x => x.slot.chip.Kill());

        while (effect) yield return 0;

        yield return ReactionResult.Gravity;
    }
}
