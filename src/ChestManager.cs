/*
 * Models reward chests whose progress is counted in steps and stored as JSON in PlayerPrefs under
 * a key per chest type. Their contents come from model tiers chosen by the minigame level being
 * shown. A chest is configured with SetContent, then Init loads saved progress and, in subclasses,
 * subscribes to the game event that advances it. Claim resets the step count, raises timesClaimed
 * (which selects the next step target), grants the content and rolls new content. LevelChest
 * advances on each minigame win, BoosterChest on each finish of one chosen booster with a timed
 * window and cooldown, EventChest never reports ready, and ChestManager creates and initialises
 * the level and event chests.
 */
using Common.Managers;
using System;
using UniRx;
using UnityEngine;
using Newtonsoft.Json;
using Common.Utils;
using System.Linq;


public abstract class Chest
{
    public int minigameLevelRequired;
    /// <summary>
    /// Step targets indexed by timesClaimed; once the claims run past the array, its last entry is
    /// reused.
    /// </summary>
    public int[] stepsNeeded;

    public ChestData currentData;

    public bool showContent = true;
    /// <summary>
    /// Content tiers, each with a required minigame level; LoadContentFromModel picks one of them.
    /// </summary>
    public ChestModel.ChestContent[] modelContent;

    /// <summary>
    /// The content currently on offer; Claim rebuilds it from modelContent after granting it.
    /// </summary>
    public ChestModel.ChestContent chestContent;

    public virtual void Init()
    {
        Load();
    }
    public virtual void Save()
    {
        // The key comes from GetIdentifier, so each subclass stores its progress under its own
        // key.
        PlayerPrefs.SetString(GetIdentifier(), JsonConvert.SerializeObject(currentData));
    }
    public virtual void Load()
    {
        var data = PlayerPrefs.GetString(GetIdentifier(), "");
        // With no saved data the chest starts fresh at step 0 with no claims.
        if (string.IsNullOrEmpty(data))
        {
            currentData = new ChestData();
            return;
        }

        currentData = JsonConvert.DeserializeObject<ChestData>(data);
        Debug.Log(JsonConvert.SerializeObject(currentData));
    }
    public virtual string GetIdentifier()
    {
        return "chest";
    }

    public virtual string GetIdentifierReward()
    {
        return GetIdentifier() + ".reward";
    }

    public virtual string GetTimer()
    {
        return "";
    }

    public virtual string GetRequirement()
    {
        return "Open it!";
    }

    public virtual void Update()
    {
    }
    public virtual string GetTitle()
    {
        return Manager.Get<TranslationsManager>().GetText("chest.header", "CHEST");
    }
    public virtual string ProgressString()
    {
        return $"{GetCurrentProgress()}/{_stepsNeeded}";
    }
    public int GetCurrentProgress()
    {
        return currentData.currentStep;
    }

    public float GetProgressPercent()
    {
        // Fraction of the current target, e.g. 3 of 5 steps gives 0.6; it goes above 1 if progress
        // passes the target.
        return (float)GetCurrentProgress() / (float)_stepsNeeded;
    }

    public int GetStepsNeeded()
    {
        // Steps still needed, negative once progress passes the target; IsReadyToClaim treats 0 or
        // less as ready.
        return _stepsNeeded - GetCurrentProgress();
    }
    public virtual void IncreaseProgress()
    {
        // Progress that arrives before Load has run is dropped.
        if (currentData == null)
            return;
        currentData.currentStep += 1;
        Save();
    }
    public virtual bool IsReadyToClaim()
    {
        return GetStepsNeeded() <= 0;
    }

    public int _stepsNeeded
    {
        get
        {
            // E.g. with stepsNeeded {3, 5, 8}, claims 0, 1 and 2 use 3, 5 and 8, and every later
            // claim keeps 8.
            return stepsNeeded[Mathf.Min(currentData.timesClaimed, stepsNeeded.Length - 1)];
        }
    }

    public virtual void Claim()
    {
        // The current content is granted before new content is rolled for the next cycle, and the
        // reset progress is then saved.
        currentData.currentStep = 0;
        currentData.timesClaimed++;
        if (chestContent != null)
        {
            chestContent.GrantChest(GetIdentifier());
        }
        
        LoadContentFromModel();
        Save();
    }
    public ChestModel.ChestContent GetContent()
    {
        // Content is prepared only on the first request after it was built without preparation.
        if (!chestContent.contentPrepared)
            chestContent.PrepareContent();
        Save();
        return chestContent;
    }

    public void LoadContentFromModel()
    {
        if (modelContent == null)
            return;

        var level = Manager.Get<MinigameManager>().GetLevelNumberToShow();

        // Chooses the tier with the highest reqMinigameLev not above the current level, falling
        // back to the first tier when none qualifies. E.g. tiers at 0, 5 and 10 give the 5 tier at
        // level 7; on equal levels the first such tier is kept.
        var contentToLoad = modelContent[0].content;
        int currentReqLev = -1;
        for (int i = 0; i < modelContent.Length; i++)
        {
            if (level >= modelContent[i].reqMinigameLev && modelContent[i].reqMinigameLev > currentReqLev)
            {
                contentToLoad = modelContent[i].content;
                currentReqLev = modelContent[i].reqMinigameLev;
            }
        }

        // Wraps a clone of the chosen content instead of the model's own instance, and prepares it
        // at once.
        chestContent = new ChestModel.ChestContent(contentToLoad
            .Clone());
        
        chestContent.PrepareContent();
    }
    public virtual bool IsActive()
    {
        // Active once the displayed level reaches the required level.
        return Manager.Get<MinigameManager>().GetLevelNumberToShow() >= minigameLevelRequired;
    }
}


public class LevelChest : Chest
{
    public override void Init()
    {
        base.Init();
        // Each minigame win adds one step, and IncreaseProgress saves it.
        States.Minigame.minigameWinEvent.Subscribe(b => { IncreaseProgress(); });
    }

    public override string GetIdentifier()
    {
        return "level.chest";
    }

    public override string GetTitle()
    {
        return Manager.Get<TranslationsManager>().GetText("levelchest.header", "LEVEL CHEST");
    }
    public override string GetRequirement()
    {
        // The number shown in the requirement text is the count of steps still needed.
        return string.Format(Manager.Get<TranslationsManager>().GetText("levelchest.req", "Reach <#FF70AD>level {0}</color> to open"), (GetStepsNeeded()));
    }

    public void SetContent(ChestModel.BasicChestModel setFromModel)
    {
        if (setFromModel == null)
            return;

        minigameLevelRequired = setFromModel.minigameLevelRequired;
        stepsNeeded = setFromModel.GetStepsNeeded();
        showContent = setFromModel.showContent;
        modelContent = setFromModel.modelContent;
        if (modelContent == null)
        {
            // A model with a single content becomes a one-tier array, so LoadContentFromModel
            // always has a tier 0.
            modelContent = new ChestModel.ChestContent[] { setFromModel.content };
        }
        // Content is rolled only when none exists yet, so calling SetContent again keeps the
        // current content.
        if (chestContent == null)
        {
            LoadContentFromModel();
        }
    }
}

public class BoosterChestData
{
    /// <summary>
    /// The booster the player has to use to advance this chest; picked at random from enabled
    /// boosters while empty.
    /// </summary>
    public string boosterToUse;
    /// <summary>
    /// Timestamp until which progress is blocked; -1 means no cooldown has been set.
    /// </summary>
    public double cooldowntimeEnd = -1;
    /// <summary>
    /// -1 means no active window has been started since the last claim.
    /// </summary>
    public double timeOfActivation = -1;
    /// <summary>
    /// End of the active window: timeOfActivation plus timeActive.
    /// </summary>
    public double boosterEnd = -1;
}
public class BoosterChest : Chest
{
    public double cooldowntime;
    public double timeActive;

    /// <summary>
    /// Stored separately, under the identifier plus ".timers".
    /// </summary>
    BoosterChestData timerData;
    public override void Init()
    {
        base.Init();
        TryToSetBoosterReq();
        // A finished booster counts only when it is the required one and no cooldown is running;
        // the active window is not checked here.
        MonoBehaviourAssistant<BoosterAssistant>.main.onBoosterFinishEvent.Subscribe(name =>
        {
            if (name.Equals(timerData.boosterToUse))
            {
                if (!OnCooldown())
                    IncreaseProgress();
            }
        });
        // Starts the window right away when the level requirement is already met, and saves both
        // progress and timers.
        if (Manager.Get<MinigameManager>().GetLevelNumberToShow() >= minigameLevelRequired)
            TryToStart();
        Save();
    }

    public override void Save()
    {
        Debug.Log(JsonConvert.SerializeObject(currentData));
        PlayerPrefs.SetString(GetIdentifier(), JsonConvert.SerializeObject(currentData));
        PlayerPrefs.SetString(GetIdentifier() + ".timers", JsonConvert.SerializeObject(timerData));
    }
    public override void Load()
    {
        var data = PlayerPrefs.GetString(GetIdentifier(), "");
        var timers = PlayerPrefs.GetString(GetIdentifier() + ".timers", "");
        if (string.IsNullOrEmpty(data))
        {
            currentData = new ChestData();
        }
        else
            currentData = JsonConvert.DeserializeObject<ChestData>(data);

        // Progress and timers load independently; missing timers start from the -1 defaults.
        if (string.IsNullOrEmpty(timers))
        {
            timerData = new BoosterChestData();
            return;
        }

        timerData = JsonConvert.DeserializeObject<BoosterChestData>(timers);
        Debug.Log(JsonConvert.SerializeObject(timerData));
    }
    public string GetUsedBooster()
    {
        return timerData.boosterToUse;
    }
    public override string GetIdentifier()
    {
        return "booster.chest";
    }

    public override void Update()
    {
        base.Update();
        TryToStart();
    }
    /// <summary>
    /// When the level is reached and the chest is not active, a new window starts now. IsActive is
    /// false during a cooldown, so each call moves the window start forward, and the window ends
    /// about timeActive after the last call made before the cooldown ended.
    /// </summary>
    public void TryToStart()
    {
        if (levReq == false)
            return;
        if (IsActive())
            return;


        var time = Misc.GetTimeStampDouble();
        timerData.timeOfActivation = time;
        timerData.boosterEnd = timeActive + timerData.timeOfActivation;
    }
    /// <summary>
    /// Only the base level requirement, without the timing checks of the override.
    /// </summary>
    bool levReq => base.IsActive();
    public override bool IsActive()
    {
        if (OnCooldown())
            return false;
        // Active only past the level requirement, off cooldown, and inside a started window that
        // has not ended yet.
        return base.IsActive() && Misc.GetTimeStampDouble() < timerData.boosterEnd && timerData.timeOfActivation != -1;
    }

    public bool OnCooldown()
    {
        return Misc.GetTimeStampDouble() < timerData.cooldowntimeEnd;
    }

    public void TryToSetBoosterReq()
    {
        if (string.IsNullOrEmpty(timerData.boosterToUse))
        {
            timerData.boosterToUse = Manager.Get<BoosterManager>().RandomEnabledBooster();
        }
    }

    public override string GetTitle()
    {
        return Manager.Get<TranslationsManager>().GetText("boosterchest.header", "BOOSTER CHEST");
    }
    public override string GetRequirement()
    {
        // Arguments: {0} the booster title, {1} the steps still needed, {2} the quoted sprite
        // asset name, {3} the booster name used as the sprite name.
        return string.Format(Manager.Get<TranslationsManager>().GetText("boosterchest.req", "Use <#FF70AD> {0}  <sprite={2} name={3}>  x{1} </color> to open"), Manager.Get<BoosterManager>().GetBoosterTitle(timerData.boosterToUse), GetStepsNeeded(), "\"boosterIcons\"", timerData.boosterToUse);
    }

    public override string GetTimer()
    {
        // Remaining window time as hours:minutes:seconds with hours not capped at 24, e.g. 90061
        // seconds gives 25:01:01; empty once the window is over.
        var timeSpan = TimeSpan.FromSeconds(timerData.boosterEnd - Misc.GetTimeStampDouble());
        if (timeSpan.TotalSeconds <= 0)
            return "";
        return $"{(int)timeSpan.TotalHours:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
    }

    public override void Claim()
    {
        base.Claim();
        // Clearing the name makes TryToSetBoosterReq pick a new required booster, which may be the
        // same one again.
        timerData.boosterToUse = "";
        TryToSetBoosterReq();
        timerData.timeOfActivation = -1;
        // The cooldown starts now; it makes IsActive false, so the TryToStart below starts a new
        // window.
        timerData.cooldowntimeEnd = Misc.GetTimeStampDouble() + cooldowntime;

        TryToStart();
        Save();
    }

    public void SetContent(ChestModel.BoosterChestModel setFromModel)
    {
        if (setFromModel == null)
            return;
        minigameLevelRequired = setFromModel.minigameLevelRequired;
        showContent = setFromModel.showContent;
        stepsNeeded = setFromModel.GetStepsNeeded();
        cooldowntime = setFromModel.cooldowntime;
        timeActive = setFromModel.timeActive;
        modelContent = setFromModel.modelContent;
        if (modelContent == null)
        {
            modelContent = new ChestModel.ChestContent[] { setFromModel.content };
        }
        if (chestContent == null)
        {
            LoadContentFromModel();
        }
    }

}

public class EventChest : Chest
{
    public override string GetIdentifier()
    {
        return "event.chest";
    }
    public override string GetTitle()
    {
        return Manager.Get<TranslationsManager>().GetText("event.chest.header", "EVENT CHEST");
    }

    /// <summary>
    /// Never ready through the step count; the requirement and progress text come from the
    /// EventManager's day state.
    /// </summary>
    public override bool IsReadyToClaim()
    {
        return false;
    }

    public override string GetRequirement()
    {
        if (Manager.Get<EventManager>().IsCurrentDayFinished())
            return Manager.Get<TranslationsManager>().GetText("event.chest.awarded", "Chest already awarded");
        else
            return Manager.Get<TranslationsManager>().GetText("event.chest.req", "Finish this day levels");

    }
    public override string ProgressString()
    {
        if (Manager.Get<EventManager>().IsCurrentDayFinished())
            return "REWARDED";
        return "LOCKED";
    }

    public void SetContent(ChestModel.BasicChestModel setFromModel)
    {
        if (setFromModel == null)
            return;
        minigameLevelRequired = setFromModel.minigameLevelRequired;
        // A fixed target of 3 steps, whatever the model says.
        int step = 3;
        stepsNeeded = new int[] { step };
        showContent = setFromModel.showContent;

        modelContent = setFromModel.modelContent;
        if (modelContent == null)
        {
            modelContent = new ChestModel.ChestContent[] { setFromModel.content };
        }
        if (chestContent == null)
        {
            LoadContentFromModel();
        }
    }
}


/// <summary>
/// Saved progress: the steps in the current cycle, and the claim count, which selects the step
/// target.
/// </summary>
public class ChestData
{
    public int currentStep;
    public double timeStarted;
    public int timesClaimed;

    public ChestData(int currentStep)
    {
        this.currentStep = currentStep;
    }
    public ChestData()
    {
        this.currentStep = 0;
    }
}

public class ChestManager : Manager
{
    public LevelChest levelChest;
    public BoosterChest boosterChest;
    public EventChest eventChest;
    public override void Init()
    {
    }

    public void LoadData()
    {
        levelChest = new LevelChest();
        // The chest is configured from the model before Init loads saved progress and subscribes
        // to wins.
        levelChest.SetContent(Get<ModelManager>().chest.GetLevelChest());
        levelChest.Init();
    }

    public void LoadEventChest()
    {
        eventChest = new EventChest();
        eventChest.SetContent(Get<ModelManager>().chest.GetEventChest());
        eventChest.Init();
    }
}
