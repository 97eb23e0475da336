using System.Collections.Generic;
using UnityEngine;
using Common.Managers;
using TMPro;

public class ExitContent : MonoBehaviour
{
	public GameObject liveOps;
	public LiveOpCount LiveOpCountPrefab;
    public TextMeshProUGUI exitText;

    public void Init (Dictionary<string, int> possiveLiveOps)
	{
        if (exitText) {
            exitText.SetText(Manager.Get<TranslationsManager>().GetText("minigame.exit", "If you exit now, you will lose:"));
        }
		// A null or empty map hides the list, since there is nothing to lose.
		if (possiveLiveOps == null || possiveLiveOps.Count == 0)
		{
			liveOps.SetActive(false);
			return;
		}

		var manager = Manager.Get<LiveOpsManager>();
		foreach (var item in possiveLiveOps)
		{
			if (manager.LiveOpWithRequirement(item.Key) == null) continue;
			// One row per entry whose live op is active. The key looks up the live op for its icon,
			// and the value is the count shown.
			var view = Instantiate(LiveOpCountPrefab.gameObject, liveOps.transform).GetComponent<LiveOpCount>();
			var liveOp = manager.LiveOpWithRequirement(item.Key);
			view.Init(manager.GetSpriteResource(liveOp.representationPath), item.Value);
		}
	}
}
