/*
 * Subclass of LevelRepBase with no members of its own, so it behaves exactly as the base.
 */
using Common.Managers;
using UnityEngine;
using UnityEngine.Rendering;

public class LevelRepresentationCanvas : LevelRepBase
{
}
