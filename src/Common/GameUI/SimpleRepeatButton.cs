using System;
using UnityEngine;

namespace Common.GameUI
{
    /// <summary>
    /// A press-and-hold area (the swipe and click catchers that lie under the screen's UI). While a
    /// finger, or the mouse when there are no touches, is held down it is pressed: onFingerDown
    /// when the press starts, onFingerStay each frame it lasts, onFingerUp when it ends, each with
    /// the finger's id (-1 for the mouse). The press is read from Input each frame.
    /// </summary>
    public class SimpleRepeatButton : MonoBehaviour
    {
        public bool pressed;

        /// <summary>
        /// The finger that holds the button; -1 for the mouse or when not pressed.
        /// </summary>
        public int fingerId = -1;

        public Action<int> onFingerDown;
        public Action<int> onFingerStay;
        public Action<int> onFingerUp;

        private void LateUpdate()
        {
            if (pressed)
            {
                if (IsHeld(fingerId))
                {
                    onFingerStay?.Invoke(fingerId);
                }
                else
                {
                    int finger = fingerId;
                    pressed = false;
                    fingerId = -1;
                    onFingerUp?.Invoke(finger);
                }
                return;
            }

            int startedFinger;
            if (PressStarted(out startedFinger))
            {
                pressed = true;
                fingerId = startedFinger;
                onFingerDown?.Invoke(startedFinger);
            }
        }

        private static bool PressStarted(out int finger)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Began)
                {
                    finger = touch.fingerId;
                    return true;
                }
            }
            finger = -1;
            return Input.touchCount == 0 && Input.GetMouseButtonDown(0);
        }

        private static bool IsHeld(int finger)
        {
            if (finger == -1)
            {
                return Input.GetMouseButton(0);
            }
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.fingerId == finger)
                {
                    return touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
                }
            }
            return false;
        }
    }
}
