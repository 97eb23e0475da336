/*
 * Moves a list's middle child into an overlay and checks it keeps its world position there, then
 * deselects it and checks it is back under its list with the same sibling index and local
 * position, and the overlay is hidden.
 */
using UnityEngine;
using Xunit;

public class SelectUIElementTests
{
	[Fact]
	public void DeselectPutsTheObjectBackWhereItWas()
	{
		CommonScene.Reset();
		var list = new GameObject("List").transform;
		list.position = new Vector3(10, 0, 0);
		new GameObject("first").transform.SetParent(list);
		var item = new GameObject("item").transform;
		item.SetParent(list);
		item.localPosition = new Vector3(1, 2, 0);
		new GameObject("last").transform.SetParent(list);
		var overlay = new GameObject("Overlay").AddComponent<SelectUIElement>();
		Placeholder.Fill(overlay);
		overlay.transform.position = new Vector3(-5, 0, 0);

		overlay.Select(item.gameObject);
		Assert.Same(overlay.transform, item.parent);
		Assert.Equal(new Vector3(11, 2, 0), item.position); // it stays in place under the overlay

		overlay.Deselect();
		Assert.Same(list, item.parent);
		// Index 1 sits between "first" and "last", where the item was before the selection.
		Assert.Equal(1, item.GetSiblingIndex());
		Assert.Equal(new Vector3(1, 2, 0), item.localPosition);
		Assert.False(overlay.gameObject.activeSelf);
	}
}
