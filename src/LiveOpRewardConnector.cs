/*
 * References for the live-op progress screen: texts, images, the progress slider, back and start
 * buttons, containers for icons, checkpoints, bars and labels, and the fill area used to place
 * them.
 */
using Common.Managers.States.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LiveOpRewardConnector : UIConnector
{
    public TextMeshProUGUI headerText, text, timer, count, play;
    public Image graphic, indicatorRepresentation, dog;
    public Slider slider;
    public Button back, start;
    public GameObject icons, checkpoints, bars, labels;
    public RectTransform fillArea;
}
