/*
 * Asset holding bundle version, identifiers and the Android version code as plain serialized
 * fields, with no logic.
 */
using UnityEngine;


public class RuntimePlayerSettingsInstance : ScriptableObject
{
    public string bundleVersion;
    public string bundleIdentifier;
    public int androidBundleVersionCode;
    public string iPhoneBundleIdentifier;
}
