/*
 * Spawns one counter for each given booster and tracks which ones the player selects. It shows a
 * hint with the icon and description of the booster selected last.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.Analytics;
using TMPro;
using UnityEngine;

public class PassiveBoostersContent : MonoBehaviour
{
    public TextMeshProUGUI collectText;
    public GameObject goalParent;
    public GameObject prefab;
    public HintRepresentation hintRepresentation;
    private List<IBooster> boostersSelected = new List<IBooster>();

    private List<PassiveBoosterCounter> passiveBoosterCounters;

    public void Init(int level, List<IBooster> boosters)
    {
        hintRepresentation.gameObject.SetActive(false);
        // Clears earlier selections before the counters are built.
        boostersSelected.Clear();
        if (collectText != null)
        {
            collectText.SetText(Manager.Get<TranslationsManager>().GetText("shop.passive.bosters.select", "Passive Boosters"));
        }
        passiveBoosterCounters = new List<PassiveBoosterCounter>(boosters.Count);
        foreach (IBooster booster in boosters)
        {
            GameObject goalCounter = Instantiate(prefab, goalParent.transform);

            PassiveBoosterCounter pbc = goalCounter.GetComponent<PassiveBoosterCounter>();
            pbc.Init(level, booster, (iBooster) =>
            {
                boostersSelected.Add(iBooster);
                hintRepresentation.gameObject.SetActive(true);
                // Selecting adds the booster and shows its hint, with the booster's count filled
                // in as {0} in the description.
                hintRepresentation.Init(iBooster.icon, string.Format(iBooster.GetDescription(), iBooster.count));
            }, (iBooster)=> 
            {
                // Deselecting any booster hides the hint, even if others stay selected, and Remove
                // drops only the first match.
                boostersSelected.Remove(iBooster);
                hintRepresentation.gameObject.SetActive(false);
            });
        }
    }

    public List<IBooster> GetSelectedBoosters() 
    {
        // Returns the live list, so later toggles change what the caller holds.
        return boostersSelected;
    }
}
