using UnityEngine;

/// <summary>
/// One reading of the pointer: the first touch, or the mouse when there are no touches.
/// </summary>
public static class InputInfo
{
    public class CurrentInputInfo
    {
        /// <summary>
        /// Screen position in pixels.
        /// </summary>
        public Vector2 inScreenPos;

        /// <summary>
        /// The same position as a Vector3 with z 0.
        /// </summary>
        public Vector3 position;
    }

    public static CurrentInputInfo ConstructInputInfo()
    {
        Vector2 screenPosition = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
        return new CurrentInputInfo
        {
            inScreenPos = screenPosition,
            position = new Vector3(screenPosition.x, screenPosition.y, 0f)
        };
    }
}
