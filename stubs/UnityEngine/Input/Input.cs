// Stand-in for Unity's UnityEngine.Input (engine not available): mouse and touch state that the host sets
// between frames (HostSetMouse, HostSetTouches); button Down/Up edges hold for the one frame that follows the change.
using System;

namespace UnityEngine
{
	public static class Input
	{
		static Vector3 mouse;
		static readonly bool[] held = new bool[3];
		// The frame in which each button's last press or release is seen; -1 before any.
		static readonly int[] downFrame = { -1, -1, -1 };
		static readonly int[] upFrame = { -1, -1, -1 };
		static Touch[] currentTouches = new Touch[0];

		static Input() { EngineHost.OnReset += Clear; }

		public static bool multiTouchEnabled { get; set; } = true;

		public static Vector3 mousePosition => mouse;

		public static bool GetMouseButton(int button) => Valid(button) && held[button];
		public static bool GetMouseButtonDown(int button) => Valid(button) && downFrame[button] == Time.frameCount;
		public static bool GetMouseButtonUp(int button) => Valid(button) && upFrame[button] == Time.frameCount;

		public static int touchCount => currentTouches.Length;
		public static Touch[] touches => (Touch[])currentTouches.Clone();
		public static Touch GetTouch(int index) => currentTouches[index];

		static bool Valid(int button)
		{
			if (button < 0 || button >= held.Length) throw new ArgumentException("Invalid mouse button index.");
			return true;
		}

		/// <summary>The frame that runs after the host's call: Time.frameCount counts frames begun so far.</summary>
		static int NextFrame => Time.frameCount + 1;

		/// <summary>
		/// Host call, between frames: the pointer position in screen pixels and whether the button is held for the
		/// frames that follow. A change of the held state gives GetMouseButtonDown/Up for the next frame only.
		/// </summary>
		public static void HostSetMouse(Vector3 position, bool isHeld, int button = 0)
		{
			mouse = position;
			if (held[button] == isHeld) return;
			held[button] = isHeld;
			if (isHeld) downFrame[button] = NextFrame;
			else upFrame[button] = NextFrame;
		}

		/// <summary>Host call, between frames: the touches of the frames that follow (none when empty).</summary>
		public static void HostSetTouches(params Touch[] touchesNow)
		{
			currentTouches = touchesNow ?? new Touch[0];
		}

		/// <summary>On EngineHost.Reset (frame numbers start again): no button held, no touches, pointer at the origin.</summary>
		static void Clear()
		{
			mouse = Vector3.zero;
			for (int i = 0; i < held.Length; i++) { held[i] = false; downFrame[i] = -1; upFrame[i] = -1; }
			currentTouches = new Touch[0];
			multiTouchEnabled = true;
		}
	}
}
