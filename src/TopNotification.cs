using UnityEngine;

/// <summary>
/// Base of a notification that appears over the screen (e.g. Toast).
/// </summary>
public class TopNotification : MonoBehaviour
{
    /// <summary>
    /// Shows the notification; with setAtTop it is drawn over its siblings.
    /// </summary>
    public virtual void PrepareToShow(bool setAtTop)
    {
        gameObject.SetActive(true);
        if (setAtTop)
        {
            transform.SetAsLastSibling();
        }
    }
}
