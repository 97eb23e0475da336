/*
 * A MonoBehaviour exposing Init for a booster; the method body does no work.
 */
using UnityEngine;

public class BuyBoosterContent :MonoBehaviour
{
    public void Init(IBooster booster)
    {
    }
}
