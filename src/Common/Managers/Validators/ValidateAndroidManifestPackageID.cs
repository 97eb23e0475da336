/*
 * Marked ExecuteInEditMode so its Unity callbacks also run in the editor; it declares no members.
 */
using UnityEngine;

namespace Common.Managers.Validators
{
    [ExecuteInEditMode]
    public class ValidateAndroidManifestPackageID : MonoBehaviour
    {
    }
}
