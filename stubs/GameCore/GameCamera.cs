// Stand-in for the match-3 engine library's GameCamera (library not available): the board camera
// (orthographic, under a rig the game moves), framing the board of a level.
using UnityEngine;
using Yurowm.GameCore;

public class GameCamera : MonoBehaviourAssistant<GameCamera>
{
    Camera cam;

    public static Camera camera
    {
        get
        {
            GameCamera rig = main;
            if (rig.cam == null)
            {
                var go = new GameObject("GameCamera");
                go.transform.SetParent(rig.transform, false);
                rig.cam = go.AddComponent<Camera>();
                rig.cam.orthographic = true;
                rig.cam.depth = 1;
                go.transform.localPosition = new Vector3(0, 0, -10);
            }
            return rig.cam;
        }
    }

    /// <summary>The rig position that centres the design's board (slot x, y sit at (x, -y)).</summary>
    public Vector3 GetValidPosition(LevelDesign design)
    {
        return new Vector3((design.width - 1) / 2f, -(design.height - 1) / 2f, 0);
    }
}
