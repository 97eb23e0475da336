/*
 * Base for a level's scene representation: it maps each PlacablesList by name and decides which
 * categories the player can buy next, based on the level's bought items and each list's
 * requirements. GetCategoriesToBuy and CanBeClicked both walk furnitureList in order and stop
 * after buttonsNumber or outlinesNumber buyable entries, so list order sets priority.
 * EnableBasicFurniture restores each list's saved choice.
 */
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using UnityEngine.Rendering;

public class LevelRepBase : MonoBehaviour
{
    public string id;
    public LevelData levelData;
    public int buttonsNumber = 3;
    public int outlinesNumber = 5;
    public List<PlacablesList> furnitureList;
    protected Dictionary<string, PlacablesList> nameToFurniture;

    public virtual void AtCreation()
    {
        nameToFurniture = new Dictionary<string, PlacablesList>();

        if (furnitureList.Count == 0)
            return;

        foreach (var furniture in furnitureList)
        {
            // Null entries are skipped, so they can never be found by name.
            if (furniture == null)
                continue;

            nameToFurniture[furniture.name] = furniture;
        }

        ReloadShaders();
    }

    private void ReloadShaders()
    {
    }

    public List<PlacablesList> GetCategoriesToBuy()
    {
        var res = new List<PlacablesList>();

        foreach (var furniture in furnitureList)
        {
            if (CanBuyCategory(furniture.name))
                res.Add(furniture);

            if (res.Count >= buttonsNumber)
                break;
        }

        return res;
    }

    public bool CanBeClicked(string itemName)
    {
        var counter = 0;

        HashSet<string> names = new HashSet<string>();

        foreach (var furniture in furnitureList)
        {
            if (CanBuyCategory(furniture.name))
            {
                names.Add(furniture.name);
                counter++;
            }

            // These are the same first outlinesNumber buyable categories that EnableOutlines
            // highlights, so only highlighted items accept clicks.
            if (counter >= outlinesNumber)
                break;
        }

        return names.Contains(itemName);
    }

    public PlacablesList GetListByName(string name)
    {
        PlacablesList res;
        if (nameToFurniture.TryGetValue(name, out res))
            return res;

        return null;
    }

    public bool CanBuyCategory(string category)
    {
        // A category is buyable when it is not yet bought and every one of its requirements is
        // bought; for example, a list requiring floor opens once floor is bought. The category
        // must be a known name, or the lookup throws.
        if (CanChangeCategory(category))
            return false;

        foreach (var req in nameToFurniture[category].requirements)
        {
            if (!CanChangeCategory(req))
                return false;
        }

        return true;
    }

    public bool CanChangeCategory(string category)
    {
        return levelData.data.boughtItems.Contains(category);
    }

    public string GetDialogForCategory(string category)
    {
        if (nameToFurniture.ContainsKey(category))
            return nameToFurniture[category].dialogKey;

        return "";
    }

    public void EnableBasicFurniture()
    {
        // Every list gets its placed index (-1 when none) before any extension is applied, so
        // extensions see every slot already set.
        foreach (var furniture in furnitureList)
        {
            if (furniture != null)
                furniture.Init(levelData.data.GetPlacedObject(furniture.name));
        }

        foreach (var furniture in furnitureList)
        {
            if (furniture != null)
                furniture.InitExtensions();
        }
    }
}
