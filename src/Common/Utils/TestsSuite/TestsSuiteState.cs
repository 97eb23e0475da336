/*
 * StartState finds, through reflection, every concrete TestsTab type with a public parameterless
 * constructor in this state's assembly, makes one instance of each and selects the first. OnGUI
 * then draws a button per tab and the selected tab's content on each GUI pass. The shown flag, set
 * and cleared by the state's lifecycle calls, decides whether anything is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers.States;
using UnityEngine;

namespace Common.Utils.TestsSuite
{
    /// <summary>
    /// Testers' screen drawn with the immediate-mode GUI: a button per tab (every TestsTab class
    /// in the game) and the chosen tab's content, while the state is on top.
    /// </summary>
    public class TestsSuiteState : State
    {
        public abstract class TestsTab
        {
            public abstract string name { get; }

            public abstract void OnContentGUI();
        }

        private List<TestsTab> tabs;
        private TestsTab currentTab;
        private bool shown;

        public override void StartState(StartParameter startParameter)
        {
            // GetConstructor(Type.EmptyTypes) finds only public constructors, so a tab whose only
            // constructors are private or take arguments is skipped instead of making Activator
            // throw.
            tabs = GetType().Assembly.GetTypes()
                .Where(type => typeof(TestsTab).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                .Select(type => (TestsTab)Activator.CreateInstance(type))
                .ToList();
            // With no tab types, currentTab stays null and only the empty button list is drawn.
            currentTab = tabs.FirstOrDefault();
            shown = true;
        }

        public override void UpdateState()
        {
        }

        public override void FreezeState()
        {
            shown = false;
        }

        public override void UnfreezeState()
        {
            shown = true;
        }

        public override void FinishState()
        {
            shown = false;
        }

        void OnGUI()
        {
            // Before StartState, tabs is still null; shown is false then, so this return keeps the
            // loop below from reaching it.
            if (!shown)
            {
                return;
            }

            foreach (var tab in tabs)
            {
                if (GUILayout.Button(tab.name, GUILayout.ExpandHeight(true)))
                {
                    // A click selects the tab at once, so this same GUI pass already draws the new
                    // tab's content.
                    currentTab = tab;
                }
            }

            if (currentTab != null)
            {
                currentTab.OnContentGUI();
            }
        }
    }
}
