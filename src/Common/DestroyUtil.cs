using UnityEngine;

public static class DestroyUtil
{
    /// <summary>
    /// Destroys the object unless it is null or already destroyed. A component takes its whole
    /// GameObject with it.
    /// </summary>
    public static void DestroyIfNotNull(this Object obj)
    {
        if (obj == null)
        {
            return;
        }

        Component component = obj as Component;
        Object.Destroy(component != null ? component.gameObject : obj);
    }
}
