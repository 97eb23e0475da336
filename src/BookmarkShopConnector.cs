/*
 * Lays the shop's pages side by side in one horizontally scrolled panel and keeps a row of
 * bookmark buttons in step with them. Init must run first: the page widths fix the panel size and
 * start offset, and the bookmark setup then uses them to give each bookmark a target offset and a
 * selection threshold. A 0.1-second timer highlights the bookmark whose threshold the panel has
 * reached. Clicking a bookmark animates the panel to its offset. The connector also toggles a wait
 * overlay and the energy indicators.
 */
using Common.Managers;
using Common.Managers.States.UI;
using Common.Utils;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BookmarkShopConnector : UIConnector
{
    public HorizontalLayoutGroup pagesLayout;
    public ScrollRect pagesScroll;
    public GameObject mainPanel;
    public GameObject bookmarkPanel;
    public Button closeButton;

    ShopPage[] pages;
    public BookmarkButton[] bookmarks;

    private float totalPagesWidth;

    public float changeBookmarkSpeed = 1;

    public GameObject energyInfinite;
    public GameObject energyMax;
    public GameObject energyTimer;

    public GameObject waitObject;

    private States.ShopStartParam actionParam;

    public float maxScroll;

    public void Init(States.ShopStartParam actionParam)
    {
        this.actionParam = actionParam;
        InitializePages();
        InitializeBookmarks();
        InitializeClose();
    }

    void InitializePages()
    {
        totalPagesWidth = 0;
        pages = mainPanel.GetComponentsInChildren<ShopPage>();
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].Init(this);
            totalPagesWidth += pages[i].GetWidth();
        }
        // Lowest offset a bookmark may scroll to. Example: a view 800 wide with two pages of 600
        // gives a total of 1200 and maxScroll = 800 - 600 = 200.
        maxScroll = pagesScroll.GetComponent<RectTransform>().rect.width - totalPagesWidth * 0.5f;
        mainPanel.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalPagesWidth);

        // Starting at half the total width is exactly the first bookmark's scroll offset, so the
        // first page shows on open.
        mainPanel.GetComponent<RectTransform>().anchoredPosition =
                     new Vector2(totalPagesWidth * 0.5f, 0.0f);
    }

    void InitializeClose()
    {
        closeButton.AddClickListener(() =>
        {
            Manager.Get<StateMachineManager>().PopState();
            if(actionParam != null)
            {
                actionParam.OnClose();
            }
        });
    }

    void InitializeBookmarks()
    {
        bookmarks = bookmarkPanel.GetComponentsInChildren<BookmarkButton>();
        // Running offset that each page's width is subtracted from; it starts at the same value as
        // the panel's start position.
        float lastScrollValue = totalPagesWidth * 0.5f;
        for (int i = 0; i < bookmarks.Length; i++)
        {
            // Bookmarks beyond the number of pages are hidden and get no offsets or click handler.
            if (pages.Length <= i)
            {
                bookmarks[i].gameObject.SetActive(false);
                continue;
            }

            bookmarks[i].gameObject.SetActive(true);
            bookmarks[i].connectedPage = pages[i];
            // With the 800/1200 example, bookmark 0 gets max(200, 600) = 600 and bookmark 1 gets
            // max(200, 0) = 200, so it is clamped.
            bookmarks[i].scrollPosition = Math.Max(maxScroll, lastScrollValue);
            // Threshold used by UpdateSelectedBookmark, set half a page past the scroll offset.
            // The example gives max(225, 900) = 900 for bookmark 0 and max(225, 300) = 300 for
            // bookmark 1.
            bookmarks[i].positionWhenActive = Math.Max(maxScroll + 25, lastScrollValue + pages[i].GetWidth() * 0.5f);
            lastScrollValue -= pages[i].GetWidth();

            // A per-iteration copy, so each click handler keeps its own bookmark instead of the
            // shared loop index.
            var currentBookmark = bookmarks[i];
            bookmarks[i].GetComponent<Button>().AddClickListener(() =>
            {
                GoToBookmark(currentBookmark);
            });
        }

        // Requires at least one BookmarkButton child, since index 0 is read unconditionally.
        ActivateBookmark(bookmarks[0]);

        // AddTo(gameObject) ends the polling subscription when this object is destroyed.
        Observable.Interval(TimeSpan.FromSeconds(0.1f)).Subscribe((l) =>
        {
            UpdateSelectedBookmark();
        }).AddTo(gameObject);
    }

    /// <summary>
    /// Walks the bookmarks in order and keeps the last one before the first whose threshold is
    /// below the panel's x. With thresholds 900 and 300, x = 500 breaks at index 1 and selects 0,
    /// while x = 250 selects 1.
    /// </summary>
    void UpdateSelectedBookmark()
    {
        float currentPosition = mainPanel.GetComponent<RectTransform>().anchoredPosition.x;
        int selectedIndex = 0;
        for (int i = 0; i < bookmarks.Length; i++)
        {
            if (currentPosition > bookmarks[i].positionWhenActive)
            {
                break;
            }
            selectedIndex = i;
        }
        ActivateBookmark(bookmarks[selectedIndex]);
    }

    public void GoToBookmark(BookmarkButton bookmark)
    {
        float currentPosition = mainPanel.GetComponent<RectTransform>().anchoredPosition.x;
        // Tweens the panel's x from where it is now to the bookmark's stored offset, passing
        // changeBookmarkSpeed with in-out quadratic easing.
        FloatAnimator.CreateNewAnimation(
            (float f) =>
            {
                // A destroyed Unity object compares equal to null, so the tween stops moving the
                // panel once the shop is gone.
                if(mainPanel != null)
                {
                    mainPanel.GetComponent<RectTransform>().anchoredPosition =
                        new Vector2(f, 0.0f);
                }
               
            },
            currentPosition,
            bookmark.scrollPosition,
            changeBookmarkSpeed,
            () => {},
            false,
            EaseType.InOutQuad);
    }

    void ActivateBookmark(BookmarkButton bookmark)
    {
        // Clears every bookmark first, so exactly one stays selected.
        Array.ForEach(bookmarks, (BookmarkButton b) => { b.SetSelected(false); });
        bookmark.SetSelected(true);
    }

    public void EnableWait()
    {
        waitObject.SetActive(true);
    }

    public void DisableWait()
    {
        waitObject.SetActive(false);
    }

    public void UpdateEnergyTimers()
    {
        // Returns early when the connector has already been destroyed, since Unity's null check is
        // true then.
        if (this == null)
        {
            return;
        }
        bool isEnergyMax = Manager.Get<EnergyManager>().isEnergyMax();
        // Exactly one indicator ends up active: infinite energy wins, and otherwise it is either
        // full energy or the refill timer.
        if (Manager.Get<EnergyManager>().IsEnergyInfinite())
        {
            energyInfinite.SetActive(true);
            energyMax.SetActive(false);
            energyTimer.SetActive(false);
        }
        else
        {
            energyInfinite.SetActive(false);
            energyMax.SetActive(isEnergyMax);
            energyTimer.SetActive(!isEnergyMax);
        }
    }
}
