/*
 * Small helpers: a fixed bundle identifier string, a particle system's main-module duration, and a
 * Transform extension that looks up a child by name or path through Transform.Find, which returns
 * null when nothing matches.
 */
using UnityEngine;
using Common.Managers;

public static class VersionDependend
{

    public static string applicationBundleIdentifier
    {
        get
        {
            return "games.ixlenix.dollhouse.match.three.candy.home.design.king";
        }
    }
    public static float GetParticleSystemDuration(ParticleSystem system)
    {
        return system.main.duration;
    }
    public static Transform FindTransform(this Transform t, string childName)
    {
        return t.Find(childName);
    }
}
