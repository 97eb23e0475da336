/*
 * Draws one day tile of an event calendar: colours, lock, gift or tick, an unlock-for-currency
 * button and a countdown timer. Init stores callbacks, reads the day's state from EventData and
 * hooks up the buttons; the public UpdateRepresentation recomputes the same state later, and both
 * hand it to the private overload that sets every visual. Update drives the countdown while the
 * timer is shown and reports through raiseDayReadyForUpdate when it runs out. The highlight
 * methods use the Animator found in Init, so Init must run first.
 */
using System;
using System.Linq;
using Common.Managers;
using TMPro;
using Common;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class EventDayRepresentation : MonoBehaviour {
    public TextMeshProUGUI number;

    [Header("Buttons")]
    public Button button;
    public Button unlockButton;

    [Header("Timer")]
    public GameObject timer;
    public TextMeshProUGUI timerText;
    
    
    [Header("Images")]
    public Image top;

    public Image bottom;
    public Image gift;
    public Image tick;

    [Header("Sprites")]
    public Sprite giftReceived;
    public Sprite giftUnlocked;
    public Sprite giftLocked;

    [Header("Colors")]
    public Color topEnabled;
    public Color topDisabled;
    public Color topFinished;

    public Color bottomEnabled;
    public Color bottomDisabled;
    public Color bottomFinished;

    public Color textDayUnlocked;
    public Color textDayLocked;

    
    [Header("GameObjects")]
    public GameObject lockIcon;

    public GameObject selected;
    
    public TextMeshProUGUI dayText;

    public MultipleText openGiftText;
    public MultipleText priceText;
    
    
    Animator animator;

    int day;

    EventManager eventManager;

    /// <summary>
    /// Called with the day and false when this day's countdown ends.
    /// </summary>
    Action<int, bool> raiseDayReadyForUpdate;
    
    bool unlocked;
    bool finished;

    public void Init(int number, EventData eventData, Action<int> onClick, Action<int> onUnlock, Action<int, bool> raiseDayReadyForUpdate) {
        this.raiseDayReadyForUpdate = raiseDayReadyForUpdate;
        dayText.text = Manager.Get<Common.Managers.TranslationsManager>().GetText("event.day", "DAY");
        animator = GetComponent<Animator>();
        priceText.text = Manager.Get<ModelManager>().events.eventDayPrice.ToString();
        eventManager = Manager.Get<EventManager>();
        
        EnableHcButton(false);
        EnableTimer(false);
        
        unlocked = eventData.daysUnlocked.Contains(number);
        finished = eventData.daysFinished.Contains(number);

        // Max throws on an empty sequence, so daysUnlocked must hold at least one day. With days 0
        // to 2 unlocked, day 3 gets both the currency button and the timer, while day 5 gets
        // neither.
        int lastDayUnlocked = eventData.daysUnlocked.Max();
        bool canBeUnlockedByHc = number <= lastDayUnlocked + 1;
        bool canBeUnlockedByTimer = number == lastDayUnlocked + 1;
        
        if (!unlocked) {
            if (canBeUnlockedByHc) {
                EnableHcButton(true);
            }
            if (canBeUnlockedByTimer) {
                EnableTimer(true);
            }
        }

        this.day = number;
        // Days are zero-based; the label shows day 0 as 1.
        this.number.text = (day + 1).ToString();
        this.number.color = unlocked ? textDayUnlocked : textDayLocked;
        this.number.Rebuild(CanvasUpdate.PreRender);

        // The handler reads the unlocked field, so clicks follow the state from the latest
        // UpdateRepresentation.
        button.AddClickListener(() => {
            if(unlocked)
                onClick(number);
        });

        unlockButton.AddClickListener(() => {
            onUnlock(day);
        });
        
        UpdateRepresentation(unlocked, finished, canBeUnlockedByTimer, lastDayUnlocked, canBeUnlockedByHc);
    }
    public void UpdateRepresentation(EventData eventData) {
        unlocked = eventData.daysUnlocked.Contains(day);
        finished = eventData.daysFinished.Contains(day);
        
        int lastDayUnlocked = eventData.daysUnlocked.Max();
        bool canBeUnlockedByTimer = day == lastDayUnlocked + 1;
        bool canBeUnlockedByHc = day <= lastDayUnlocked + 1;
        UpdateRepresentation(unlocked, finished, canBeUnlockedByTimer, lastDayUnlocked, canBeUnlockedByHc);
    }

    private void UpdateRepresentation(bool unlocked, bool finished, bool isUnlockedInTime, int lastDayUnlocked, bool canBeUnlockedByHc) {
        // Both controls are hidden first so a repeat call can only show what the current state
        // allows.
        EnableHcButton(false);
        EnableTimer(false);
        
        openGiftText.text = Manager.Get<Common.Managers.TranslationsManager>().GetText("event.day.open.gift", "OPEN GIFT");
        if (unlocked) {
            top.color = topEnabled;
            bottom.color = bottomEnabled;

            lockIcon.SetActive(false);
            openGiftText.gameObject.SetActive(unlocked);
        } else {
            top.color = topDisabled;
            bottom.color = bottomDisabled;

            // The lock is hidden on the day that shows the timer.
            lockIcon.SetActive(!isUnlockedInTime);
            openGiftText.gameObject.SetActive(false);
            if (canBeUnlockedByHc) {
                EnableHcButton(true);
            }

            if (isUnlockedInTime) {
                EnableTimer(true);
            }
        }

        // A finished day overrides the colours chosen above and replaces the gift with the tick.
        if (finished) {
            top.color = topFinished;
            bottom.color = bottomFinished;

            tick.gameObject.SetActive(true);
            gift.gameObject.SetActive(false);

            openGiftText.gameObject.SetActive(false);
        } else {
            tick.gameObject.SetActive(false);
            gift.gameObject.SetActive(true);

            if (unlocked) {
                gift.sprite = giftUnlocked;
            } else {
                gift.sprite = giftLocked;
            }
        }
    }

    public void Selected(bool selected) {
        this.selected.SetActive(selected);
    }

    void EnableHcButton(bool enable) {
        unlockButton.gameObject.SetActive(enable);
    }
    
    void EnableTimer(bool enable) {
        timer.SetActive(enable);
    }

    private void Update() {
        // Nothing is computed while the timer is hidden.
        if (!timer.IsActive()) {
            return;
        }

        DateTime unlockTime = eventManager.currentEventData.dateUnlocked.AddDays(day);
        DateTime maxUnlockTime = eventManager.currentEventData.dateUnlocked.AddDays(eventManager.currentEventData.daysUnlocked.Max());
        // The countdown aims at dateUnlocked plus the highest unlocked day, moved on by AddADay;
        // the tile's own date only serves the check below.
        DateTime resultTime = maxUnlockTime.AddADay();
    
        TimeSpan timeToChange = resultTime - DateTime.Now;
        // The Days part is not shown and fields are not zero-padded, so 5 minutes 3 seconds reads
        // 0:5:3.
        timerText.text = $"{timeToChange.Hours}:{timeToChange.Minutes}:{timeToChange.Seconds}";

        // A one-day gap between this day and the latest unlocked day marks the next day in line;
        // once every remaining part is zero or below, the callback is raised, and it is raised
        // again each frame while the timer stays active.
        if ((unlockTime - maxUnlockTime).Days == 1 && timeToChange.Days <= 0 && timeToChange.Hours <= 0 && timeToChange.Minutes <= 0 && timeToChange.Seconds <= 0) {
            raiseDayReadyForUpdate(day, false);
        }
    }

    public void Highlight(bool enabled)
    {
        if(enabled)
            animator.SetTrigger("Show");
        else
            animator.SetTrigger("Hide");
    }

    public void HighlightBuy(bool enabled) {
        if(enabled)
            animator.SetTrigger("ShowBuy");
        else
            animator.SetTrigger("HideBuy");
       
    }
    
    public void HighlightTimer(bool enabled) {
        // Without an active timer there is nothing to highlight, so the call does nothing.
        if (!timer.IsActive()) {
            return;
        }

        if(enabled)
            animator.SetTrigger("ShowTimer");
        else
            animator.SetTrigger("HideTimer");
    }
}
