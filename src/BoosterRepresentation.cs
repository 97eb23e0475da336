/*
 * Shows one booster as an icon with an optional count label; a disabled booster gets its
 * gray-scale icon and its counter hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BoosterRepresentation : MonoBehaviour 
{
    public Image image;
    public TextMeshProUGUI text;
    public GameObject counter;

	public void Init(IBooster booster, int count, bool enabled)
    {
        image.sprite = enabled ? booster.icon : booster.grayScaleIcon;
        if(text)
            text.text = string.Format("x{0}", count.ToString());
        if(counter)
            counter.SetActive(enabled);
    }
}
