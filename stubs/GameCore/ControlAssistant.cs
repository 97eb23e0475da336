// Stand-in for the match-3 engine library's ControlAssistant (library not available): reads the
// player's pointer on the board each frame. In Regular mode a press on a slot and a drag of half a
// slot towards a straight side swaps the two chips; in Click mode a tap on a slot picks a booster's
// target.
using UnityEngine;
using Yurowm.GameCore;

public class ControlAssistant : MonoBehaviourAssistant<ControlAssistant>
{
    public enum ControlMode { Regular, Click }

    /// <summary>The camera the pointer is read through (the board camera unless the game sets one).</summary>
    [System.NonSerialized] public Camera controlCamera;

    ControlMode mode = ControlMode.Regular;
    Slot pressed;
    Vector3 pressPoint;

    public void ChangeMode(ControlMode mode)
    {
        this.mode = mode;
        pressed = null;
    }

    public ControlMode GetMode()
    {
        return mode;
    }

    void Update()
    {
        var session = SessionInfo.current;
        if (session == null || session.rule == null) return;
        if (controlCamera == null) controlCamera = GameCamera.camera;
        Vector3 point = controlCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10));

        if (Input.GetMouseButtonDown(0))
        {
            pressed = SlotAt(point);
            pressPoint = point;
        }
        if (Input.GetMouseButton(0) && pressed != null && mode == ControlMode.Regular)
        {
            Vector3 delta = point - pressPoint;
            if (delta.magnitude > 0.5f)
            {
                Side side = Mathf.Abs(delta.x) > Mathf.Abs(delta.y)
                    ? (delta.x > 0 ? Side.Right : Side.Left)
                    : (delta.y > 0 ? Side.Up : Side.Down);
                var rule = session.rule as MatchThreeSwapRule;
                if (rule != null && rule.enableTouch && pressed[side] != null && IsInteractive(pressed) && IsInteractive(pressed[side]))
                    rule.StartCoroutine(rule.SwapByPlayerRoutine(pressed, pressed[side]));
                pressed = null;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (pressed != null && mode == ControlMode.Click && IsInteractive(pressed))
                BoosterAssistant.main.SelectSlot(pressed);
            pressed = null;
        }
    }

    static bool IsInteractive(Slot slot)
    {
        return Slot.interactive == null || Slot.interactive.Contains(slot.position);
    }

    /// <summary>The slot under a world point (slots are one unit apart, at (x, -y)).</summary>
    static Slot SlotAt(Vector3 point)
    {
        Slot slot;
        Slot.all.TryGetValue(new Int2(Mathf.RoundToInt(point.x), Mathf.RoundToInt(-point.y)), out slot);
        return slot;
    }
}
