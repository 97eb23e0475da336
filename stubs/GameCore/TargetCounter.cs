// Stand-in for the match-3 engine library's TargetCounter (library not available): the UI counter of
// one goal target (how many are left).
using System;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class TargetCounter : MonoBehaviour
{
    public Image icon;
    public Text counter;
    [NonSerialized] public bool complete;
    [NonSerialized] public Action<string> onGoalComplete;

    public void ShowValue(string value)
    {
        if (counter != null) counter.text = value;
    }

    /// <summary>Shows the target as missed.</summary>
    public void Fail()
    {
        complete = false;
        if (counter != null) counter.color = Color.red;
    }
}
