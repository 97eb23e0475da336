/*
 * Shows spriteArray entry i modulo its length; 5 with 3 sprites gives 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultipleSprite : MonoBehaviour
{
    public Image image;
    public Sprite[] spriteArray;

    public void SetSprite(int i)
    {
        image.sprite = spriteArray[i % spriteArray.Length];
    }
}
