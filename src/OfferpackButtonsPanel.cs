/*
 * Keeps one button per active offerpack under this panel: Init builds them and rebuilds whenever
 * offerpackChangedEvent fires, comparing against a stored snapshot so an unchanged list costs
 * nothing.
 */
using UnityEngine;
using Common.Managers.States;
using System;
using System.Linq;
using UnityEngine.UI;
using Common.Managers;
using Offerpacks;
using System.Collections.Generic;
using Common.Offerpacks;
using UniRx;

/// <summary>
/// Panel that has meta buttons on the bottom main meta. 
/// It can have multiple buttons.
/// </summary>
public class OfferpackButtonsPanel : MonoBehaviour
{
    public GameObject offerpackMetaButton;

    /// <summary>
    /// Maps each offerpack to its button; cleared alongside the child destroy in
    /// DestroyCurrentButtons.
    /// </summary>
    private Dictionary<Offerpack, OfferpackMetaButton> createdButtons = new Dictionary<Offerpack, OfferpackMetaButton>();
    private List<Offerpack> currentOfferpacks = new List<Offerpack>();

    public void Init()
    {
        CreateCurrentOfferpacks();
        Manager.Get<OfferpackManager>().offerpackChangedEvent.Subscribe(b => { CreateCurrentOfferpacks(); }).AddTo(this);
    }

    private void CreateCurrentOfferpacks()
    {
        List<Offerpack> offerpacks = Manager.Get<OfferpackManager>().GetActiveOfferpack();

        // Order matters: [A,B] then [B,A] is not equal and rebuilds; a null list removes all
        // buttons.
        if (offerpacks == null || offerpacks.SequenceEqual(currentOfferpacks))
        {
            if (offerpacks == null)
            {
                DestroyCurrentButtons();
                currentOfferpacks.Clear();
            }

            return;
        }
        // The stored DeepCopy becomes the snapshot for the next comparison.
        currentOfferpacks = offerpacks.DeepCopy();

        DestroyCurrentButtons();

        for (int i = 0; i < offerpacks.Count; i++)
        {
            CreateButton(offerpacks[i]);
        }

    }

    private void DestroyCurrentButtons()
    {
        // Unity's == reports a destroyed component as null, so an event arriving after destruction
        // does nothing.
        if(this == null || transform == null) return;
        
        transform.DestroyAllChildren();
        createdButtons.Clear();
    }

    private void CreateButton(Offerpack offerpack)
    {
        // A repeated offerpack in the list gets only its first button.
        if (createdButtons.ContainsKey(offerpack))
        {
            return;
        }

        var meta = Instantiate(offerpackMetaButton, transform).GetComponent<OfferpackMetaButton>();
        createdButtons.Add(offerpack, meta);

        meta.gameObject.name = $"{offerpack.uiq} button";

        meta.Init(offerpack);
    }
}
