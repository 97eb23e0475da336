/*
 * Drives the speech bubble UI. Show and Hide fire animator triggers. ShowText makes sure the
 * bubble is visible, switches the name label, the header and the tail to the speaking side, clears
 * the text and then reveals the line. Each side has its own label, header and tail, and the Get
 * helpers choose by side, falling back to the left one for any other value. The reveal animates a
 * float from 0 to the line's length and shows that many characters.
 */
using Common.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DialogueEngine
{
    public class SpeechBubble : MonoBehaviour
    {
        public Animator animator;
        public TextSwapper speakerRight;
        public IconSwaper speakerHeaderRight;
        public TextSwapper speakerLeft;
        public IconSwaper speakerHeaderLeft;
        public TextMeshProUGUI mainText;
        public GameObject tailRight;
        public GameObject tailLeft;
        public float textSpeed = 0.5f;

        public void Show()
        {
            animator?.SetTrigger("show");
        }

        public void Hide()
        {
            animator?.SetTrigger("hide");
        }

        public void ShowText(string who, Side side, string what, bool darkHeader)
        {
            // Only layer 0 is checked; if its current state is not named visible, the show trigger
            // fires.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("visible"))
            {
                Show();
            }
            SetSpeaker(side, darkHeader, who);
            // Cleared first so the previous line is gone before the reveal begins.
            mainText.SetText("");
            AnimateText(what);
            SetTailAtSide(side);
        }

        void SetTailAtSide(Side side)
        {
            GetTail(side).SetActive(true);
            // Only the speaker's tail stays active; the other side's tail is turned off.
            GetTail(DialogueCanvas.OtherSide(side)).SetActive(false);
        }

        void SetSpeaker(Side side, bool dark, string who)
        {
            GetSpeaker(side).gameObject.SetActive(true);
            // Only the speaker's label stays active, so a name from an earlier turn on the other
            // side disappears.
            GetSpeaker(DialogueCanvas.OtherSide(side)).gameObject.SetActive(false);
            // Both the header image and the label get !dark, so darkHeader turns them both off.
            GetHeaderImage(side).Enable(!dark);
            GetSpeaker(side).Enable(!dark);
            GetSpeaker(side).text = who;
        }

        GameObject GetTail(Side side)
        {
            switch (side)
            {
                case Side.Left:
                    return tailLeft;
                case Side.Right:
                    return tailRight;
            }
            return tailLeft;
        }

        IconSwaper GetHeaderImage(Side side)
        {
            switch (side)
            {
                case Side.Left:
                    return speakerHeaderLeft;
                case Side.Right:
                    return speakerHeaderRight;
            }
            return speakerHeaderLeft;
        }

        TextSwapper GetSpeaker(Side side)
        {
            switch (side)
            {
                case Side.Left:
                    return speakerLeft;
                case Side.Right:
                    return speakerRight;
            }
            return speakerLeft;
        }

        void AnimateText(string text)
        {
            int length = text.Length;
            FloatAnimator.CreateNewAnimation((f) => {
                // FloorToInt keeps the count a whole number. For example, a 10-character line at f
                // = 4.7 shows 4 characters, and f = 10 shows the whole line.
                mainText.SetText(text.Substring(0, Mathf.FloorToInt(f)));
            }, 0, length, textSpeed, null, false, EaseType.InOutQuad);
        }
    }
}
