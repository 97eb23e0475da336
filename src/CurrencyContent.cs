/*
 * Runs two separate count-ups from zero: soft currency on goldCurrency and hard currency on
 * diamondsCurrency.
 */
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyContent : MonoBehaviour {
    public GameObject goldCurrency;
    public GameObject diamondsCurrency;
    
    public void Animate(int softCurrency, int hardCurrency) {
        CoinCounterAnimation.Animate(goldCurrency, 0, softCurrency);
        CoinCounterAnimation.Animate(diamondsCurrency, 0, hardCurrency);
    }
}
