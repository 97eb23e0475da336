/*
 * Offers furniture pieces as choices in a dialogue's circular choice widget. GetChoices keeps the
 * configured ids that fit the placables list named by the dialog initiator and builds one choice
 * per id. Clicking a choice marks that item in the list, places the object in the level data, then
 * reports the choice index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using DialogueEngine;
using UnityEngine;

public class BigChoiceFurniture : BigChoiceAction
{
    public SplitStr indexesAllowed;

    public override void Perform(Action<int> onFinish)
    {
        var choices = GetChoices();
        // Selects the holder by choice count: two or fewer choices use holder 0, three use holder
        // 1, four use holder 2.
        var holderIndex = Math.Max(choices.Count - 2, 0);
        dialog.GetCanv().specialCircleHolder[holderIndex].Init(choices);
        this.onFinish = onFinish;
        clicked = false;
    }

    protected override List<BigChoiceChoice> GetChoices()
    {
        var ids = indexesAllowed.GetInts();

        var list = GetListFromLevel();

        // Drops ids past the list's furniture count; keys, prices and rewards are then indexed by
        // position in this filtered list.
        ids.RemoveAll(value => (value >= list.GetFurnitureCount()));


        var choices = new List<BigChoiceChoice>();

        for (var i = 0; i < ids.Count; i++)
        {
            // Copies i so each delegate keeps its own index instead of the shared loop variable's
            // final value.
            var id = i;
            var item = new BigChoiceChoice(ids[i], dialog.initiator, keys[i], prices[i], rewards[i],
                dialog.initiator, delegate
                {
                    GetListFromLevel().SetItem(ids[id], false);
                    Manager.Get<LevelManager>().activeLevel.levelData.data.PlaceObject(dialog.initiator, ids[id]);
                    OnChoiceClicked(id);
                });

            choices.Add(item);
        }

        return choices;
    }

    /// <summary>
    /// Returns null when no level is active.
    /// </summary>
    private PlacablesList GetListFromLevel()
    {
        var activeLevel = Manager.Get<LevelManager>().activeLevel;
        if (activeLevel == null)
        {
            return null;
        }
        return activeLevel.GetListByName(dialog.initiator);
    }
}
