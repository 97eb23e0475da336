/*
 * Drives the board automatically for sessions whose rule is a MatchThreeSwapRule. Work loops
 * forever: it waits until the rule reaches the Wait mode, asks the rule for the available moves
 * and picks one with the chosen strategy. It then either starts the swap coroutine on the rule or,
 * when no move comes back, switches to Shuffle. A one-second pause follows each turn.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Yurowm.GameCore;

public class MatchThreeSwapAIPlayer : AIPlayer {
    public override bool IsSuitableFor(SessionInfo session) {
        return session.rule is MatchThreeSwapRule;
    }

    public override IEnumerator Work(SessionInfo session) {
        var rule = session.rule as MatchThreeSwapRule;

        // Two strategies are built, but the trailing [0] index means only the goal-driven one is
        // ever used.
        var selector = new[]{
            // Strategy 0: Goal attractive
            new System.Func<System.Collections.Generic.List<MatchThreeSwapRule.Move>, MatchThreeSwapRule.Move>(moves =>{
                // Each incomplete goal adds its assessment of every slot in a move's solution to
                // that move's potential, so a slot that several goals value is counted once per
                // goal.
                foreach (ILevelGoal mode in SessionInfo.current.GetGoals()) {
                    if (mode.IsComplete()) continue;
                    foreach (var move in moves)
                        move.solution.potential += move.solution.contents.Sum(c => mode.GetAssess(c.slot));
                }
                return moves.GetMax(m => m.solution.potential);
            }),
            // Strategy 1: Completely random turn
            new System.Func<System.Collections.Generic.List<MatchThreeSwapRule.Move>, MatchThreeSwapRule.Move>(moves => {
                return moves.GetRandom();
            })
            // Most optimal variant is between them
        }[0];

        while (true) {
            while (rule.GetMode() != PlayingMode.Wait)
                yield return 0;

            // A null move means the board has no valid swap, which is why the else branch asks for
            // a shuffle, and only when one is not already running.
            var move = selector(rule.FindMoves());
            if (move != null)
                rule.StartCoroutine(rule.SwapByPlayerRoutine(Slot.allActive[move.from], Slot.allActive[move.to]));
            else if (rule.GetMode() != PlayingMode.Shuffle)
                rule.SetMode(PlayingMode.Shuffle, false);

            yield return new WaitForSeconds(1f);
        }
    }
}
