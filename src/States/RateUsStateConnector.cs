using System;
using System.Collections.Generic;
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    /// <summary>
    /// The rate-us window: a row of stars to pick from, a send button that reports the number of
    /// stars picked, and a return button.
    /// </summary>
    public class RateUsStateConnector : UIConnector
    {
        private const int starCount = 5;

        public MultipleText title;
        public MultipleText send;
        public Button sendButton;
        public Button returnButton;
        public Button starPrefab;
        public Transform starsParent;
        /// <summary>
        /// Shown on a picked star.
        /// </summary>
        public Sprite starOn;
        public Sprite starOff;

        public Action<int> onApplyButtonClicked;
        public Action onReturnButtonClicked;

        private readonly List<Button> stars = new List<Button>();
        private int picked;

        private void Start()
        {
            sendButton.AddClickListener(() => onApplyButtonClicked?.Invoke(picked), true);
            returnButton.AddClickListener(() => onReturnButtonClicked?.Invoke(), true);
        }

        public void CreateStars()
        {
            starsParent.DestroyAllChildren();
            stars.Clear();
            for (int i = 0; i < starCount; i++)
            {
                int number = i + 1;
                Button star = Instantiate(starPrefab, starsParent);
                star.name = "star" + number;
                star.AddClickListener(() => Pick(number), true);
                stars.Add(star);
            }
            Pick(0);
        }

        /// <summary>
        /// Lights the first number stars.
        /// </summary>
        private void Pick(int number)
        {
            picked = number;
            for (int i = 0; i < stars.Count; i++)
            {
                stars[i].image.sprite = i < number ? starOn : starOff;
            }
        }
    }
}
