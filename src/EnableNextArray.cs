/*
 * Pages through groups of up to three images. Next and previous move the group index, and each of
 * the three choice buttons fades one entry of the current group in while hiding the other two. All
 * entries start inactive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Utils;

/// <summary>
/// Wraps one group's list so the outer list can hold one per group. The indexer passes straight
/// through to the inner list and throws on an out-of-range key.
/// </summary>
[System.Serializable]
public class ListG
{
    public List<GameObject> list;

    public GameObject this[int key]
    {
        get
        {
            return this.list[key];
        }
        set
        {
            this.list[key] = value;
        }
    }
}

public class EnableNextArray : MonoBehaviour
{
    public List<ListG> listToEnable;

    public Button next;
    public Button previous;
    public Button first;
    public Button secound;
    public Button third;

    private int currentCounter;
    /// <summary>
    /// Group index, starting at the first group; the next and previous handlers keep it between 0
    /// and the last group.
    /// </summary>
    int count = 0;

    private void Start()
    {
        listToEnable.ForEach(l =>
        {
        l.list.ForEach(i =>
        {
            if (i != null)
            {
                i.SetActive(false);
            }
        });

        });
        next.onClick.AddListener(() =>
        {
            count = Mathf.Min(count + 1, listToEnable.Count - 1);

        });

        previous.onClick.AddListener(() =>
        {
            count = Mathf.Max(count - 1, 0);
        });

        first.onClick.AddListener(() =>
        {
            // Each choice button reads indices 0, 1 and 2 of the current group, so every group
            // needs three entries, though null entries are skipped. Moving to another group does
            // not hide what an earlier group showed.
            if (listToEnable[count][0] != null)
            {

                EnableAnimation(listToEnable[count][0]);
            }
            if (listToEnable[count][1] != null)
            {
                listToEnable[count][1].SetActive(false);
            }

            if (listToEnable[count][2] != null)
            {
                listToEnable[count][2].SetActive(false);
            }




        });

        secound.onClick.AddListener(() =>
        {
            if (listToEnable[count][1] != null)
            {

                EnableAnimation(listToEnable[count][1]);
            }
            if (listToEnable[count][0] != null)
            {
                listToEnable[count][0].SetActive(false);
            }

            if (listToEnable[count][2] != null)
            {
                listToEnable[count][2].SetActive(false);
            }

        });

        third.onClick.AddListener(() =>
        {
            {
                if (listToEnable[count][2] != null)
                {

                    EnableAnimation(listToEnable[count][2]);
                }
                if (listToEnable[count][0] != null)
                {
                    listToEnable[count][0].SetActive(false);
                }

                if (listToEnable[count][1] != null)
                {
                    listToEnable[count][1].SetActive(false);
                }

            }
        });
    }

    /// <summary>
    /// Sets alpha to 0 before activating so the item does not appear at full opacity, then animates
    /// alpha to 1 over 0.5. The item needs an Image component.
    /// </summary>
    public void EnableAnimation(GameObject item)
    {
        item.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        item.SetActive(true);

        FloatAnimator.CreateNewAnimation((value) =>
        {
            var a = item.GetComponent<Image>().color;
            item.GetComponent<Image>().color = new Color(a.r, a.g, a.b, value);
        }, 0, 1, 0.5f, () => { }, true, EaseType.InOutQuad);
    }
}
