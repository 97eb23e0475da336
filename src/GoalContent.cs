/*
 * Builds the goal section of a level popup: it turns the level's goals into TargetCounter views,
 * lays them out under goalParent, tints the ones not completed, and shows the offers to buy more
 * moves and boosters. EmitCounters depends on the design that Init stores, so Init is the entry
 * point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using GameUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class GoalContent : MonoBehaviour {
    public TextMeshProUGUI collectText;
    public GameObject goalParent;
    public GameObject addMoves;
    public GameObject addRocket;
    public GameObject addLightning;
    public TextMeshProUGUI movesText;
    public MultipleText addMovesText;

    private LevelDesign design;

    public List<TargetCounter> EmitCounters(PreviewType type) {
        var goals = new List<TargetCounter>();

        List<ILevelGoal> levelGoals;
        // Current takes the goals of the running session; other types take goal prefabs that some
        // entry of design.goals references.
        if (type == PreviewType.Current)
            levelGoals = SessionInfo.current.GetGoals();
        else
            levelGoals = Content.GetPrefabList<ILevelGoal>(m =>
                design.goals.Contains(n => n.prefab == m));

        foreach (var goal in levelGoals) {
            // FirstOrDefault can yield null when no design entry matches, and that null is passed
            // on.
            var goalInfo = design.goals.FirstOrDefault(x => x.prefab.EqualContent(goal));
            goals.AddRange(goal.GetPreviewCounters(goal, design, goalInfo, type));
        }
        
        return goals;
    }

    public void Init(bool initial, bool showAddMoves, LevelDesign design, int timesBought) {
        this.design = design;
        
        if (collectText != null) {
            collectText.SetText(Manager.Get<Common.Managers.TranslationsManager>().GetText("minigame.collect", "Collect"));
        }

        // The first display shows the Achieved view; later ones show Collected and mark unfinished
        // goals.
        foreach (TargetCounter counter in EmitCounters(initial ? PreviewType.Achieved : PreviewType.Collected)) {
            counter.transform.SetParent(goalParent.transform);
            counter.transform.localScale = Vector3.one;
            counter.transform.localPosition = Vector3.zero;

            // After the first display, unfinished goals get white text and a red background on a
            // child named bg.
            if (!initial && !counter.complete) {
                var text = counter.GetComponentInChildren<Text>();
                if (text != null) {
                    text.color = Manager.Get<ColorManager>().GetColorForName("font_white");
                }

                var bg = counter.gameObject.transform.FindChildRecursively("bg");
                if (bg != null) {
                    bg.GetComponent<Image>().color = Manager.Get<ColorManager>().GetColorForName("red");
                }
            }
            var layout = counter.GetComponent<LayoutElement>();
            layout.preferredHeight = 120f;
            layout.preferredWidth = 90f;

            // The offers follow timesBought: 0 shows moves only, 1 adds the rocket, 2 or more adds
            // lightning, and a negative value shows none; they are set per counter, so with no
            // counters they keep their earlier state.
            addMoves.gameObject.SetActive(false);
            addRocket.gameObject.SetActive(false);
            addLightning.gameObject.SetActive(false);
            if (showAddMoves) {
                if (timesBought >= 0) {
                    addMoves.gameObject.SetActive(true);
                }
                
                if (timesBought >= 1) {
                    if (addRocket != null) addRocket.gameObject.SetActive(true);
                }

                if (timesBought >= 2) {
                    if (addLightning != null) addLightning.gameObject.SetActive(true);
                }
            }
            
            if (addMovesText != null) {
                addMovesText.text = $"+{Manager.Get<ModelManager>().minigame.buyMovementMoves}";
                movesText.text = Manager.Get<Common.Managers.TranslationsManager>().GetText("minigame.move", "Moves!");
            }
        }
    }
}
