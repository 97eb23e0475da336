/*
 * Holds a reward's icon, text and label, and can move the label under another transform.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RewardIcon : MonoBehaviour 
{
    public Image              icon;
    public TextMeshProUGUI    text;
    public GameObject         label;

    public void ReparentLabel(Transform newParent)
    {
        label.transform.SetParent(newParent);
    }
}
