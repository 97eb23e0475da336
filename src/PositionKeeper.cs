using UnityEngine;

public class PositionKeeper : MonoBehaviour
{
	/// <summary>
	/// Each frame, copies this transform's position onto keptObject on allowed axes. Disallowed
	/// axes keep keptObject's own value.
	/// </summary>
	private void Update()
	{
		keptObject.transform.position = GetPos();
	}

	public Vector3 GetPos()
	{
		Vector3 position = new Vector3(
			allowX ? transform.position.x : keptObject.transform.position.x,
			allowY ? transform.position.y : keptObject.transform.position.y,
			allowZ ? transform.position.z : keptObject.transform.position.z);
		// The offset moves only the allowed axes, so a disallowed one is not pushed again each frame.
		Vector3 allowed = new Vector3(allowX ? 1 : 0, allowY ? 1 : 0, allowZ ? 1 : 0);
		if (asLocal)
		{
			// The offset follows this transform's rotation but not its scale.
			return position + Vector3.Scale(transform.TransformDirection(positionOffset), allowed);
		}
		return position + Vector3.Scale(positionOffset, allowed);
	}

	public Vector3 positionOffset;

	public GameObject keptObject;

	public bool allowX = true;

	public bool allowY = true;

	public bool allowZ = true;

	public bool asLocal;
}
