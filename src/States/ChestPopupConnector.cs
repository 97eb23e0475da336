/*
 * Runs the chest popup. Init stores the chest, copies its sprites, plays the show animation and
 * picks one of two modes. Continue mode shows the requirement and the timer, and the main button
 * closes the popup. Claim mode hides them, and the main button opens the chest. Claiming plays the
 * open animation, claims the chest unless it was already claimed, flies each reward out of the
 * chest and closes the popup five seconds later. Update refreshes the timer text every frame while
 * data is set.
 */
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using Common.Utils;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

namespace States
{
    public class ChestPopupConnector : UIConnector
    {
        public MultipleText headerText;
        public MultipleText buttonText;
        public Button mainButton;
        public Button closeButton;
        public TextMeshProUGUI timerText;
        public TextMeshProUGUI mainText;
        public Chest data;
        public ChestUIElements chest;
        public Transform contentParent;
        public Transform rewardParent;
        public GameObject rewardObject;
        public GameObject particles;

        /// <summary>
        /// True when the chest was claimed before the popup opened; it hides the close button and
        /// keeps OnClaim from claiming again.
        /// </summary>
        bool alreadyClaimed;

        /// <summary>
        /// Plays the hide animation and pops the state 0.5 s later. AddTo ties the timer to this
        /// component, so it is dropped if the popup is destroyed first.
        /// </summary>
        void CloseWithAnimation()
        {
            GetComponent<Animator>().SetTrigger("Hide");
            Observable.Timer(TimeSpan.FromSeconds(0.5d)).Subscribe((l) => { Manager.Get<StateMachineManager>().PopState(); }).AddTo(this);
        }

        public void Init(Chest chest, ChestObject chestObject, bool alreadyClaimed)
        {
            this.alreadyClaimed = alreadyClaimed;
            // The reward template and the particles start hidden. The template is only cloned, and
            // the particles appear at the end of CreateItems.
            rewardObject.SetActive(false);
            particles.SetActive(false);
            data = chest;
            closeButton.AddClickListener(() =>
            {
                CloseWithAnimation();
            }, true);

            if (alreadyClaimed)
            {
                // With the close button hidden, the popup closes through the timer that OnClaim
                // starts.
                closeButton.gameObject.SetActive(false);
            }

            // The sprites come from the scene chest object, not from the chest data.
            this.chest.chestImageClosed.sprite = chestObject.closedSprite;
            this.chest.chestImageOpened.sprite = chestObject.openSprite;

            GetComponent<Animator>().SetTrigger("Show");

            closeButton.AddClickListener(CloseWithAnimation, true);

            SetForChest(chest, alreadyClaimed);
        }

        public void SetForChest(Chest chest, bool alreadyClaimed)
        {
            headerText.text = chest.GetTitle();
            // A chest that was already claimed still goes to claim mode even if it is not ready,
            // so OnClaim can replay the rewards without a second Claim.
            if (alreadyClaimed || chest.IsReadyToClaim())
            {
                SetChestToClaim();
            }
            else
            {
                SetChestToContinue();
            }
        }

        public void SetChestToContinue()
        {
            mainButton.AddClickListener(CloseWithAnimation, true);
            rewardParent.gameObject.SetActive(false);
            // In continue mode, timerText and mainText may be unassigned; each use here is
            // guarded.
            if (timerText)
            {
                timerText.gameObject.SetActive(true);
            }
            if (mainText)
            {
                mainText.gameObject.SetActive(true);
            }
            buttonText.text = Manager.Get<TranslationsManager>().GetText("chest.continue", "CONTINUE");
            if (mainText)
            {
                mainText.SetText(data.GetRequirement());
            }
            // Contents are previewed only when the chest data allows it.
            if (data.showContent)
            {
                CreateContentItems();
            }
        }

        public void CreateContentItems()
        {
            foreach (var element in data.GetContent().realContent)
            {
                // Preview items go under contentParent, while the claimed rewards in CreateItems
                // go under rewardParent.
                var obj = Instantiate(rewardObject, contentParent);
                obj.SetActive(true);
                obj.transform.localScale = Vector3.one;
                var layout = obj.GetComponent<LayoutElement>();
                // Preview items are fixed at 80 by 80 in the layout.
                layout.preferredHeight = layout.preferredWidth = 80;
                obj.GetComponent<PackageContentItem>().Init(element.Key, element.Value.ToString());
            }
        }

        /// <summary>
        /// Coroutine started by OnClaim. It clones every reward blank and transparent, waits 0.6 s,
        /// then flies each item out of the chest in turn, 0.45 s apart, and finally shows the
        /// particles. For example, three items take 0.6 + 3 × 0.45 = 1.95 s before the particles
        /// appear.
        /// </summary>
        public System.Collections.IEnumerator CreateItems()
        {
            List<PackageContentItem> itemsCreated = new List<PackageContentItem>();
            foreach (var element in data.GetContent().realContent)
            {
                var obj = Instantiate(rewardObject, rewardParent);
                obj.SetActive(true);
                obj.transform.localScale = Vector3.one;
                var localItem = obj.GetComponent<PackageContentItem>();
                localItem.Init(element.Key, element.Value.ToString());
                // Count, background and image are blanked, so each item appears only when its turn
                // comes.
                localItem.count.SetText("");
                localItem.SetBackgroundAlpha(0);
                localItem.image.gameObject.SetActive(false);
                itemsCreated.Add(localItem);
            }
            yield return new UnityEngine.WaitForSeconds(0.6f);
            for (int i = 0; i < itemsCreated.Count; i++)
            {
                var item = itemsCreated[i];
                {
                    // The position set by the layout is saved as the target before the image is
                    // moved onto the chest.
                    var validPosition = item.image.transform.position;
                    item.image.transform.position = chest.transform.position;
                    item.image.gameObject.SetActive(true);
                    bool triggered = false;
                    FloatAnimator.CreateNewAnimation((v) => {
                        // x and y use different eases, so the path curves instead of running
                        // straight while v goes from 0 to 1.
                        var x = Easing.Ease(EaseType.InOutCubic, chest.transform.position.x, validPosition.x, v);
                        var y = Easing.Ease(EaseType.InOutQuad, chest.transform.position.y, validPosition.y, v);
                        item.image.transform.position = new Vector3(x, y, validPosition.z);
                        item.SetBackgroundAlpha(v);
                        // triggered makes the bump fire once when v first reaches 0.8, because
                        // this callback runs on every animation step.
                        if(v >= 0.8f && !triggered)
                        {
                            triggered = true;
                            item.GetComponent<Animator>().SetTrigger("Bump");
                        }
                    }, 0, 1, 0.5f, () => {
                        // When the flight finishes, the item is reset.
                        item.ResetItem();
                    }, false, EaseType.Lerp);
                }
                // The next item starts 0.45 s later, before the 0.5 s passed for this flight is
                // over, so the flights overlap.
                yield return new UnityEngine.WaitForSeconds(0.45f);
            }
            particles.SetActive(true);
        }

        public void Update()
        {
            // Both checks let this run safely before Init and when no timer text is assigned.
            if (data != null && timerText != null)
            {
                timerText.SetText(data.GetTimer());
            }
        }

        public void SetChestToClaim()
        {
            mainButton.AddClickListener(() =>
            {
                OnClaim();
            }, true);
            // Rewards stay hidden until OnClaim shows rewardParent.
            rewardParent.gameObject.SetActive(false);
            timerText.gameObject.SetActive(false);
            mainText.gameObject.SetActive(false);
            buttonText.text = Manager.Get<TranslationsManager>().GetText("chest.claim", "CLAIM");
        }

        public void OnClaim()
        {
            // The main button is hidden at once, so it cannot start a second claim.
            chest.chestAnimator.SetTrigger("Open");
            mainButton.gameObject.SetActive(false);
            AudioAssistant.Shot("ChestOpening");
            StartCoroutine(CreateItems());
            // Only a fresh chest is claimed; one claimed before just replays the reward animation.
            if (!alreadyClaimed)
            {
                data.Claim();
            }
            rewardParent.gameObject.SetActive(true);
            // Closes the popup five seconds after the claim. The timer is bound to this GameObject
            // and is dropped if the GameObject is destroyed first.
            Observable.Timer(TimeSpan.FromSeconds(5d)).Subscribe((l) => { CloseWithAnimation(); }).AddTo(gameObject);
        }
    }
}
