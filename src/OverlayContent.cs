/*
 * Contract for overlay views: each OverlayContent subclass fills itself from the matching
 * OverlayElements subclass passed to Init.
 */
using UnityEngine;

public interface IOverlayContent
{
    void Init(OverlayElements overlayElements);
}

public abstract class OverlayContent : MonoBehaviour, IOverlayContent
{
    public abstract void Init(OverlayElements overlayElements);
}

public abstract class OverlayElements {}
