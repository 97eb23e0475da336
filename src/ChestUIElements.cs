/*
 * Holds scene references for the chest-opening visuals: closed and open chest objects, particle,
 * coin and diamond effects, an animator and two chest images, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
public class ChestUIElements : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject closedChest;

    public UnityEngine.GameObject openChest;

    public UnityEngine.GameObject openedChestParticles;

    public UnityEngine.GameObject openedChestCoins;

    public UnityEngine.GameObject openedChestDiamonds;

    public UnityEngine.GameObject coinsOutside;

    public UnityEngine.Animator chestAnimator;

    public Image chestImageClosed;

    public Image chestImageOpened;
}
