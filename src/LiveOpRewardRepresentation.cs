/*
 * Holds image and text references only; it has no behaviour.
 */
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LiveOpRewardRepresentation : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI text;
}
