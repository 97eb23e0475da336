using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// Holds the scene's UI canvas (set in the Inspector); state UIs are parented to it.
    /// </summary>
    public class CanvasManager : Manager
    {
        public Canvas canvas;

        public override void Init()
        {
        }
    }
}
