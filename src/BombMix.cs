/*
 * A serializable record pairing two bomb chips with the IChipMix produced when they are combined;
 * the nested comparer lets collections key these records by the pair of bomb names.
 */
using UnityEngine;
using Yurowm.GameCore;
using System;
using System.Collections.Generic;

[Serializable]
public class BombMix {
    /// <summary>
    /// Equality and hashing both go through the cached name pair, so the chip references and the
    /// mix play no part.
    /// </summary>
    public class Comparer: IEqualityComparer<BombMix> {
        public bool Equals(BombMix x, BombMix y) {
            return x.pair == y.pair;
        }

        public int GetHashCode(BombMix obj) {
            return obj.pair.GetHashCode();
        }
    }

    public IChip firstBomb;
    public IChip secondBomb;
    public IChipMix mix;

    public Pair<string> _pair;
    /// <summary>
    /// The pair is built once, on first read, from the two bombs' names and then kept, so renaming
    /// or reassigning a bomb afterwards does not change it.
    /// </summary>
    public Pair<string> pair {
        get {
            if (_pair == null)
                _pair = new Pair<string>(firstBomb.name, secondBomb.name);
            return _pair;
        }
    }

    public Pair<IChip> refPair {
        get {
            return new Pair<IChip>(firstBomb, secondBomb);
        }
    }
}
