// Stand-in for the match-3 engine library's MatchThreeSwapRule (library not available): the player
// swaps two straight neighbours; a swap that makes a match (or sets off a GrayBomb, or mixes two bombs)
// costs a move and the board settles, any other swap is swapped back.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Yurowm.GameCore
{
    public class MatchThreeSwapRule : LevelRule
    {
        public class Solution
        {
            /// <summary>How good the move is (the matched chips; the AI adds its goal assessments).</summary>
            public float potential;
            /// <summary>The chips the move would match.</summary>
            public List<ISlotContent> contents = new List<ISlotContent>();
        }

        public class Move
        {
            public Int2 from;
            public Int2 to;
            public Solution solution;
        }

        public List<Move> FindMoves()
        {
            var moves = new List<Move>();
            foreach (Slot a in Slot.allActive.Values.OrderBy(s => s.position.y).ThenBy(s => s.position.x))
                foreach (Side side in new[] { Side.Right, Side.Down })
                {
                    Slot b = a[side];
                    if (!CanSwap(a, b)) continue;
                    var solution = new Solution();
                    if (IsSpecial(a, b))
                    {
                        solution.contents.Add(a.chip);
                        solution.contents.Add(b.chip);
                        solution.potential = 5;
                    }
                    else
                    {
                        SwapChips(a, b);
                        List<Slot> matched = MatchedAt(a).Concat(MatchedAt(b)).Distinct().ToList();
                        solution.contents = matched.Select(s => (ISlotContent)s.chip).ToList();
                        SwapChips(a, b);
                        solution.potential = matched.Count;
                    }
                    if (solution.contents.Count > 0)
                        moves.Add(new Move { from = a.position, to = b.position, solution = solution });
                }
            return moves;
        }

        protected override bool HasMoves()
        {
            return FindMoves().Count > 0;
        }

        static bool CanSwap(Slot a, Slot b)
        {
            return a != null && b != null && a.nearSlot.Any(n => n.Key.IsStraight() && n.Value == b)
                && a.HasFreeChip() && b.HasFreeChip() && a.chip.gravityEnabled && b.chip.gravityEnabled;
        }

        static bool IsSpecial(Slot a, Slot b)
        {
            return a.chip is GrayBomb || b.chip is GrayBomb || a.chip is IBomb && b.chip is IBomb;
        }

        /// <summary>Exchanges the slots' chips only (for looking ahead).</summary>
        static void SwapChips(Slot a, Slot b)
        {
            IChip t = a.chip;
            a.chip = b.chip;
            b.chip = t;
        }

        static void Exchange(Slot a, Slot b)
        {
            IChip ca = a.chip, cb = b.chip;
            a.chip = null;
            b.chip = null;
            a.Link(cb);
            b.Link(ca);
        }

        /// <summary>The player's swap of two straight neighbours (only while the rule waits for a move).</summary>
        public IEnumerator SwapByPlayerRoutine(Slot a, Slot b)
        {
            if (mode != PlayingMode.Wait || !CanSwap(a, b)) yield break;
            mode = PlayingMode.Swap;
            ResetHits();
            Exchange(a, b);
            yield return null;

            if (IsSpecial(a, b))
            {
                movesMade++;
                session.BurnMove();
                if (a.chip is IBomb && b.chip is IBomb)
                {
                    session.bombMixesCreated++;
                    a.Hit(new HitContext(HitReason.Explosion));
                    b.Hit(new HitContext(HitReason.Explosion));
                }
                else
                {
                    Slot gray = a.chip is GrayBomb ? a : b;
                    Slot other = gray == a ? b : a;
                    if (other.chip.colored != null && other.chip.colored.color < ItemColor.Uncolored)
                        ((GrayBomb)gray.chip).color = other.chip.colored.color;
                    gray.Hit(new HitContext(HitReason.Explosion));
                }
                mode = PlayingMode.Gravity;
                yield break;
            }

            if (MatchedAt(a).Count + MatchedAt(b).Count > 0)
            {
                lastSwap = new[] { a, b };
                movesMade++;
                session.BurnMove();
                mode = PlayingMode.Gravity;
            }
            else
            {
                Exchange(a, b);
                yield return null;
                mode = PlayingMode.Wait;
            }
        }
    }
}
