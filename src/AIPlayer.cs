/*
 * Keeps one prototype of each AIPlayer inheritor, made once in the static constructor. Create
 * returns a new instance of the first prototype that accepts the session, or null when none does.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public abstract class AIPlayer {
    static List<AIPlayer> players;
    static AIPlayer() {
        players = Utils.FindInheritorTypes<AIPlayer>().Select(t => (AIPlayer) System.Activator.CreateInstance(t)).ToList();
    }
    public static AIPlayer Create(SessionInfo session) {
        AIPlayer player = players.FirstOrDefault(p => p.IsSuitableFor(session));
        if (player == null)
            return null;
        return (AIPlayer) System.Activator.CreateInstance(player.GetType());
    }
    public abstract bool IsSuitableFor(SessionInfo session);
    public abstract IEnumerator Work(SessionInfo session);
}
