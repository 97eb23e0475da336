/*
 * Tracks one tutorial step and persists it as JSON in PlayerPrefs under a single key. The tutorial
 * property loads lazily, so reads work even before Init, and every change is saved at once. Steps
 * advance one enum value at a time and stop at Finish, where the player data manager, if
 * registered, is also told to save. Dialog names are looked up per step, and ScaleObject attaches
 * a scale animator to a given object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Abu.Tweener;
using UnityEngine;

public class TutorialManager : Common.Managers.Manager
{
    public class Tutorial
    {
        public TutorialEnum currentStep;

        public Tutorial()
        {
            currentStep = TutorialEnum.AnimateEnter;
        }
    }

    public const string SAVE_KEY = "tutorial_state";
    public Tutorial _tutorial;
    public Tutorial tutorial
    {
        get
        {
            if (_tutorial == null)
            {
                // The first read loads from PlayerPrefs if Init has not run yet.
                Load();
            }
            return _tutorial;
        }
    }

    public Dictionary<TutorialEnum, string> tutorialDialogs = new Dictionary<TutorialEnum, string>()
    {
        { TutorialEnum.DialogZoom, "mainTutorial"},
    };

    public override void Init()
    {
        Load();
    }

    #region Save/Load/Clear

    public void Save()
    {
        var json = Newtonsoft.Json.JsonConvert.SerializeObject(_tutorial);
        PlayerPrefs.SetString(SAVE_KEY, json);
    }

    public void Clear()
    {
        // Resets to the first step and grants currency equal to the cost GetCostOfItem returns for
        // the given ids, then saves.
        _tutorial = new Tutorial();
        Common.Managers.Manager.Get<CurrencyManager>().AddCurrency(Common.Managers.Manager.Get<ModelManager>().items.GetCostOfItem("a", "a"));
        Save();
    }

    public void Load()
    {
        var json = PlayerPrefs.GetString(SAVE_KEY, "");
        // A missing or empty key starts a new tutorial at AnimateEnter.
        if (string.IsNullOrEmpty(json))
        {
            _tutorial = new Tutorial();
        }
        else
        {
            _tutorial = Newtonsoft.Json.JsonConvert.DeserializeObject<Tutorial>(json);
        }
    }
    #endregion

    public bool CanRunStep(TutorialEnum step)
    {
        return tutorial.currentStep == step;
    }

    public TutorialEnum GetStep()
    {
        return tutorial.currentStep;
    }


    public void Skip()
    {
        tutorial.currentStep = TutorialEnum.Finish;

        Save();
    }

    public bool IsFinished() => tutorial.currentStep == TutorialEnum.Finish;

    public void StepProgress()
    {
        // The next step is the next enum number, so the values must be consecutive with Finish
        // last.
        var currentInt = (int)tutorial.currentStep;
        // The step is capped at Finish so repeated calls past the end stay on that value.
        tutorial.currentStep = (TutorialEnum)Mathf.Min(currentInt + 1, (int)TutorialEnum.Finish);
        // PlayerDataManager is called only when registered, which Contains checks.
        if(tutorial.currentStep == TutorialEnum.Finish && Common.Managers.Manager.Contains<PlayerDataManager>())
        {
            Common.Managers.Manager.Get<PlayerDataManager>().SaveTutorial();
        }
        Save();
    }

    public string GetDialogForCurrentStep()
    {
        // Only DialogZoom has a dialog; every other step returns null.
        if (tutorialDialogs.ContainsKey(tutorial.currentStep))
        {
            Debug.LogFormat("Runing dialog for: {0}", tutorialDialogs[tutorial.currentStep]);
            return tutorialDialogs[tutorial.currentStep];
        }
        return null;
    }

    public void ScaleObject(GameObject gameObject, Vector3 scale, Vector3 frequency)
    {
        // Adds a new animator component on every call, so repeated calls on one object stack
        // animators.
        LinearAnimatior animator = gameObject.AddComponent<LinearAnimatior>();
        animator.SetScaleAnimation(scale, frequency);
    }
}
