/// <summary>
/// Shows one chest's state in the UI. Init binds a Chest, hides the object when there is none or
/// the chest is inactive, caches the translated progress format and wires a click that pushes a
/// chest popup state carrying the data and this view. SetProgress fills the bar, the text, the
/// claim button and the booster icon from the data. UpdateProgress re-runs SetProgress only when
/// the data's current progress differs from the cached value. Update rewrites the timer text every
/// frame, and AnimateProgress and Highlight drive the animator.
/// </summary>
public class ChestObject : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject chestImage;

    public UnityEngine.UI.Image progressBar;

    public TMPro.TextMeshProUGUI progressText;

    public string progressTranslateKey;

    public UnityEngine.GameObject button;

    public UnityEngine.GameObject claimButton;

    public UnityEngine.Animator animator;

    public Chest data;

    private string progressToShow;

    public UnityEngine.Sprite openSprite;

    public UnityEngine.Sprite closedSprite;

    public TMPro.TextMeshProUGUI timer;

    public UnityEngine.UI.Image boosterIcon;

    public bool claimable = true;

    public int currentProgress = -1;

    private bool currentAnimatorState;

    [UnityEngine.Header("Animations")]
    public UnityEngine.AnimationClip show;

    public UnityEngine.AnimationClip hide;

    public void Open(bool opened)
    {
        chestImage.GetComponent<UnityEngine.UI.Image>().sprite = opened
            ? openSprite
            : closedSprite;
    }

    public void Init(Chest data)
    {
        if (data == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        progressToShow = Common.Managers.Manager
            .Get<Common.Managers.TranslationsManager>()
            .GetText(progressTranslateKey, "{0}");

        this.data = data;

        SetProgress();

        GetComponent<UnityEngine.UI.Button>()
            .AddClickListener(() =>
                {
                    Common.Managers.Manager.Get<Common.Managers.StateMachineManager>()
                    .PushState<States.ChestPopup>(new States.OpenChestParam(data, this, false));
                }, true
            );

        gameObject.SetActive(data.IsActive());

        claimButton.GetComponentInChildren<MultipleText>().text =
            Common.Managers.Manager.Get<Common.Managers.TranslationsManager>().GetText("chest.claim", "CLAIM");
    }

    private void Update()
    {
        if (timer != null && this.data != null)
        {
            timer.SetText(this.data.GetTimer());
        }
    }

    public void SetProgress()
    {
        if (data == null)
        {
            return;
        }

        if (claimable)
        {
            progressBar.transform.parent.gameObject.SetActive(true);
            progressBar.fillAmount = data.GetProgressPercent();
            currentProgress = data.GetCurrentProgress();
        }
        else
        {
            progressBar.transform.parent.gameObject.SetActive(false);
        }

        if (progressText)
        {
            progressText.gameObject.SetActive(claimable);
            progressText.text = ProgressString();
        }

        claimButton.SetActive(claimable && data.GetProgressPercent() >= 1f);

        if (data is BoosterChest && boosterIcon != null)
        {
            boosterIcon.sprite =
                Common.Managers.Manager.Get<BoosterManager>().GetBoosterIcon((data as BoosterChest)
                                                                                 .GetUsedBooster());
        }
    }

    private string ProgressString()
    {
        if (progressTranslateKey.IsNullOrEmpty())
        {
            return data.ProgressString();
        }

        return string.Format(progressToShow, data.ProgressString());
    }

    public void UpdateProgress()
    {
        if (currentProgress != data.GetCurrentProgress())
        {
            SetProgress();
        }
    }

    public void AnimateProgress(bool enabled)
    {
        if (currentAnimatorState == enabled)
        {
            return;
        }

        currentAnimatorState = enabled;

        if (enabled)
        {
            animator.CrossFade("Bump", 1f);
        }
        else
        {
            animator.CrossFade("New State", 1f);
        }
    }

    public void Highlight(bool enabled)
    {
        if (enabled)
        {
            animator.SetTrigger("Show");
        }
        else
        {
            animator.SetTrigger("Hide");
        }
    }
}
