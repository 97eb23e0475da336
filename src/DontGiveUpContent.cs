/*
 * Fills a list with one LiveOpCount per entry, pairing the icon of the live op found for the key
 * with the entry's amount, and sets the message text.
 */
using System.Collections.Generic;
using Common.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DontGiveUpContent : MonoBehaviour {
    public GameObject liveOps;
    public LiveOpCount LiveOpCountPrefab;
    public TextMeshProUGUI text;

    public void Init(Dictionary<string, int> possiveLiveOps) {
        LiveOpsManager manager = Manager.Get<LiveOpsManager>();
        
        foreach (var possibleLiveOp in possiveLiveOps) {
            var liveOp = Instantiate(LiveOpCountPrefab.gameObject, liveOps.transform).GetComponent<LiveOpCount>();
            var liveOpData = manager.LiveOpWithRequirement(possibleLiveOp.Key);
            liveOp.Init(manager.GetSpriteResource(liveOpData.iconPath), possibleLiveOp.Value);
            // The message is set inside the loop, so an empty dictionary leaves it unchanged.
            text.text = Manager.Get<Common.Managers.TranslationsManager>().GetText("dont.give.up.text", "Keep event points that you've earned on this level");
        }
    }
}
