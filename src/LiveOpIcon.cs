/*
 * Shows a live-op icon that runs a callback on click and, each frame, shows the time left to its
 * end time, destroying itself once that time passes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Common.Managers;

public class LiveOpIcon : MonoBehaviour
{
    public Image icon;

    public Button button;

    public TextMeshProUGUI timerText;

    public string type;

    private System.DateTime endTime;

    public void Init(string type, Sprite sprite, System.Action onClicked, System.DateTime endTime)
    {
        this.type = type;
        this.icon.sprite = sprite;
        button.AddClickListener(onClicked);
        this.endTime = endTime;
    }

    private void Update()
    {
        var currentTime = Manager.Get<TimeManager>().GetCurrentTime();
        if(currentTime > endTime)
        {
            Destroy(this.gameObject);
        }

        var diff = endTime - currentTime;
        if(diff.TotalDays >= 1)
        {
            // At one day or more, whole days plus one are shown, so 1.5 days left reads 2.
            timerText.text = string.Format(Manager.Get<TranslationsManager>().GetText("live.ops.days", "{0} DAYS"), (int)diff.TotalDays + 1);
        }
        else
        {
            // Fields are not zero-padded: 5 h 3 min 7 s left reads 5:3:7.
            timerText.text = string.Format("{0}:{1}:{2}", (int)diff.TotalHours, diff.Minutes, diff.Seconds);
        }
    }
}
