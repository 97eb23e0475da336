/*
 * Counts the text under textHolder up from zero to the given count.
 */
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public class CoinContent : MonoBehaviour {
    public GameObject textHolder;

    public void Animate(int count) {
        CoinCounterAnimation.Animate(textHolder, 0, count);
    }
}
