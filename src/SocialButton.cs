using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using Common.Managers.States;
using Common.Utils;
using SocialEngine;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Message = SocialEngine.Message;

/// <summary>
/// Shows a badge while chat or inbox has messages not yet seen, polling both every 10 seconds while
/// enabled.
/// </summary>
public class SocialButton : MonoBehaviour
{
    public Button button;
    public GameObject notification;
    public Animator animator;

    private GameSocialManager social;
    private SocialModel socialModel;
    private MinigameManager minigameManager;

    private bool hasUnreadChat;
    private bool hasUnreadInbox;
    private Transform parent;

    private System.Action oneTimeClick;
    private OverlayManager overlay;

    public GameObject[] animationObjects;

    private System.IDisposable periodicUpdate;

    void OnEnable()
    {
        // On the first enable Start hasn't run yet, so social is null and Start sets up polling
        // instead. Later re-enables start it here.
        if (social != null)
        {
            periodicUpdate = Observable.Interval(System.TimeSpan.FromSeconds(10))
                .Subscribe(l =>
                {
                    social.UpdateChat(social.playerData.name, social.playerData.community, OnGetCommunityMessages);
                    social.GetInbox(() => { }, OnGetInbox, e => { });
                })
                .AddTo(gameObject);
        }

        foreach (var animationObject in animationObjects)
        {
            animationObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        if (periodicUpdate != null)
        {
            // Stops polling while the button is hidden. AddTo also disposes the subscription on
            // destroy.
            periodicUpdate.Dispose();
        }

        foreach (var animationObject in animationObjects)
        {
            animationObject.SetActive(false);
        }
    }

    void Start()
    {
        socialModel = Manager.Get<ModelManager>().social;
        minigameManager = Manager.Get<MinigameManager>();
        social = Manager.Get<GameSocialManager>();
        overlay = Manager.Get<OverlayManager>();
        parent = transform.parent;

        notification.SetActive(false);
        button.AddClickListener(PushSocial);

        social.GetInbox(() => { }, OnGetInbox, e => { });
        social.UpdateChat(social.playerData.name, social.playerData.community, OnGetCommunityMessages);

        // Skips creating a second polling subscription if one already exists.
        if (periodicUpdate == null)
        {
            periodicUpdate = Observable.Interval(System.TimeSpan.FromSeconds(10))
                .Subscribe(l =>
                {
                    social.UpdateChat(social.playerData.name, social.playerData.community, OnGetCommunityMessages);
                    social.GetInbox(() => { }, OnGetInbox, e => { });
                })
                .AddTo(gameObject);
        }
    }

    void OnGetCommunityMessages(GameSocialManager.ChatMessage[] messages)
    {
        var seen = social.seenCommunityMessages;

        var hasUnread = false;
        foreach (var message in messages)
        {
            // One unseen id is enough to show the badge, so the loop stops at the first.
            if (!seen.Any(m => m.id == message.id))
            {
                hasUnread = true;
                break;
            }
        }

        hasUnreadChat = hasUnread;
        UpdateNotificationIcon();
    }

    void OnGetInbox(List<Message> messages)
    {
        var count = 0;
        var seen = social.seenInboxMessages;
        foreach (var message in messages)
        {
            if (!seen.Any(m => m.id == message.id))
            {
                count++;
            }
        }

        // The count is only used to decide whether any inbox message is unseen.
        var hasUnread = count > 0;
        hasUnreadInbox = hasUnread;
        UpdateNotificationIcon();
    }

    void OneTimeClick()
    {
        // Moves the button back under the parent it had before HighlightEnabled placed it on the
        // overlay. The callback then runs once and is cleared.
        transform.SetParent(parent);
        oneTimeClick();
        oneTimeClick = null;
    }

    void PushSocial()
    {
        if (oneTimeClick != null)
        {
            OneTimeClick();
        }

        // When offline, only a message is shown and no state is pushed, though any pending
        // one-time click has already run above.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string msg = Manager.Get<TranslationsManager>().GetText("connection.error.shop",
                "Something went wrong! Check your Internet connection and restart the game.");

            Manager.Get<OverlayManager>().ShowTextOverlayContent(msg);
            return;
        }

        // Only the chat flag is cleared; the inbox part of the badge stays until the next inbox
        // poll.
        hasUnreadChat = false;
        UpdateNotificationIcon();

        // The social state closes by popping itself off the state machine.
        Manager.Get<StateMachineManager>().PushState<SocialState>(new SocialStateParameter()
        {
            onClose = Manager.Get<StateMachineManager>().PopState
        });
    }

    void UpdateNotificationIcon()
    {
        notification.SetActive(hasUnreadChat || hasUnreadInbox);
    }

    /// <summary>
    /// Showing reparents the button onto the overlay so it draws above it. Hiding only triggers the
    /// animation; the parent is restored on the next click.
    /// </summary>
    public void HighlightEnabled(bool enabled, System.Action oneTimeClick)
    {
        if (enabled)
        {
            this.oneTimeClick = oneTimeClick;
            animator.SetTrigger("Show");
            transform.SetParent(overlay.GetTransform());
            EnableButton(true);
        }
        else
        {
            animator.SetTrigger("Hide");
        }
    }

    public void EnableButton(bool enabled)
    {
        button.enabled = enabled;
    }
}
