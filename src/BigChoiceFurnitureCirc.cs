/*
 * Supplies each furniture choice's image: the miniature for the choice id from the placables list
 * named by its initiator, or null when no level is active or no such list exists.
 */
using UnityEngine;
using Common.Managers;
using DialogueEngine;

public class BigChoiceFurnitureCirc : BigChoiceCircle
{
    protected override Sprite LoadImage(BigChoiceChoice choice)
    {

        var activeLevel = Manager.Get<LevelManager>().activeLevel;
        if (activeLevel == null)
        {
            return null;
        }

        var list = activeLevel.GetListByName(choice.initiator);
        if (list == null)
        {
            return null;
        }
        return list.GetMiniature(choice.id);
    }
}
