/*
 * Moves a UI object under this overlay to highlight it and later puts it back. Select records its
 * parent, local position, scale and sibling index in a memento, then reparents it here; Deselect
 * restores that memento and hides the overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;
using Common.Utils;
using UniRx;

public class SelectUIElement : MonoBehaviour, MementoOriginator {
	
	public class SelectMemento : Memento {
		public GameObject target;

		public Vector3 localPosition;
		public Vector3 scale;
		public Transform parent;

		public int positionInTransform;

		/// <summary>
		/// Captures the state while the object is still under its old parent.
		/// </summary>
		public SelectMemento(GameObject selectedObject) {
			target = selectedObject;
			parent = selectedObject.transform.parent;
			localPosition = selectedObject.transform.localPosition;
			scale = selectedObject.transform.localScale;

			positionInTransform = selectedObject.transform.GetSiblingIndex();
		}

		public override void Restore() {
			target.transform.parent = parent;
			target.transform.localPosition = localPosition;
			target.transform.localScale = scale;
			target.transform.SetSiblingIndex(positionInTransform);
		}
	}

	GameObject selectedObject;

	public GameObject particleSystem;

	SelectMemento stateBefore;

	public void Select(GameObject toSelect) {
		selectedObject = toSelect;

		// Must run before SetParent, or the memento would record this overlay as the parent.
		stateBefore = CreateMemento() as SelectMemento;

		gameObject.SetActive(true);
		// Last sibling is drawn on top of its siblings.
		transform.SetAsLastSibling();

		// World-position-stays keeps the object visually where it was.
		toSelect.transform.SetParent(transform, true);

		particleSystem.transform.position = toSelect.transform.position;

	}

	public void Deselect() {
		// If Select was never called, stateBefore is null and nothing is restored.
		SetMemento(stateBefore);

		gameObject.SetActive(false);
	}

	public void SetMemento(Memento memento) {
		if(memento != null) {
			memento.Restore();
		}
	}

	public Memento CreateMemento() {
		return new SelectMemento(selectedObject);
	}
}
