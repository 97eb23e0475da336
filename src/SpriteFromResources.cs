/*
 * Loads a sprite from Resources into an Image, optionally on Awake, and unloads it when the object
 * is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteFromResources : MonoBehaviour {
	public string pathToResource;
	public Image image;
	public Color color = Color.white;
	Sprite sprite;
	public bool atStart;

	void Awake() {
		if(!atStart) {
			return;
		}

		Load();
	}

	public void Load() {
		image.gameObject.SetActive(true);
		sprite = Resources.Load<Sprite>(pathToResource);
		image.sprite = sprite;
		image.color = color;
	}

	public void Unload() {
		image.sprite = null;
		// Clears the image first so the sprite is no longer referenced before unloading.
		Resources.UnloadAsset(sprite);
		Resources.UnloadUnusedAssets();
	}

	void OnDestroy() {
		Unload();
	}
}
