/*
 * Steps through a list of images with two buttons. Next fades the next image in, and previous
 * fades the current one out. count tracks the last shown index and starts at -1, meaning none.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Utils;


public class EnableNext : MonoBehaviour
{
    public List<GameObject> listToEnable;

    public Button next;
    public Button previous;
    int count = -1;

    private void Start()
    {
        listToEnable.ForEach(a => a.SetActive(false));

        next.onClick.AddListener(() =>
        {
            // Clamped to the last index, so pressing next at the end fades the last image in
            // again.
            count = Mathf.Min(count + 1, listToEnable.Count - 1);
            listToEnable[count].GetComponent<Image>().color = new Color(1, 1, 1, 0);
            listToEnable[count].SetActive(true);
            // Copied so the animation keeps this index even if count changes before the animation
            // ends.
            int now = count;
            FloatAnimator.CreateNewAnimation((value) => {
                var a = listToEnable[now].GetComponent<Image>().color;
                listToEnable[now].GetComponent<Image>().color = new Color(a.r, a.g, a.b, value);
            }, 0, 1, 0.5f, () => { }, true, EaseType.InOutQuad);
        });

        previous.onClick.AddListener(() =>
        {
            // Index taken before the decrement. At -1 nothing is shown, so nothing is faded; a
            // faded image stays active with alpha 0.
            int now = count;
            count = Mathf.Max(count - 1, -1);
            if (now > -1)
            {
                FloatAnimator.CreateNewAnimation((value) =>
                {
                    var a = listToEnable[now].GetComponent<Image>().color;
                    listToEnable[now].GetComponent<Image>().color = new Color(a.r, a.g, a.b, value);
                }, 1, 0, 0.5f, () => { }, true, EaseType.InOutQuad);
            }
        });
    }
}
