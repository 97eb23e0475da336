/*
 * Lists furniture categories and picks which ones are offered as buy buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Common;
using Common.Managers;
    
public class RoomRepresentation : MonoBehaviour 
{
    public List<FurnitureList> furnitureList;
    public int buttonsNumber = 3;
    public int outlinesNumber = 5;

    /// <summary>
    /// Since CanBuyCategory always returns true, this returns the first buttonsNumber categories: 5
    /// categories with buttonsNumber 3 give the first 3. The count check runs after adding, so
    /// buttonsNumber 0 still returns one category.
    /// </summary>
    public List<FurnitureList> GetCategoriesToBuy()
    {
        List<FurnitureList> result = new List<FurnitureList>();

        foreach(FurnitureList category in furnitureList)
        {
            if (CanBuyCategory(category.name))
            {
                result.Add(category);
            }

            if (result.Count >= buttonsNumber)
            {
                break;
            }
        }

        return result;
    }

    public bool CanBuyCategory(string category)
    {
        return true;
    }
}
