/*
 * Edit-mode MonoBehaviour whose only member is commonCodePath, a serialized path string that has a
 * project-relative default.
 */
using UnityEngine;

namespace Common.Managers.Validators
{
    [ExecuteInEditMode]
    public class ValidateNotificationIconsPrepared : MonoBehaviour
    {
        [SerializeField] public string commonCodePath = "/Assets/Code/Common/";
    }
}
