/*
 * Orbits this transform around lookTarget. While cameraButton is pressed and active is true, drag
 * deltas turn yaw and pitch, and pitch is clamped between xMinLimit and xMaxLimit. Distance eases
 * in when a linecast from the target hits something, and out toward distanceMax otherwise.
 * AtLateUpdate must be called from outside each frame. Input is the mouse in the editor and
 * otherwise the touch matching cameraButton.
 */
using Common.GameUI;
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class MouseOrbitImproved : MonoBehaviour
{
	
	private void Start()
	{
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		targetRigidbody = GetComponent<Rigidbody>();
		if (targetRigidbody != null)
		{
			targetRigidbody.freezeRotation = true;
		}
	}

	public void SetActive(bool active)
	{
		this.active = active;
	}

	public void SetMiddleOrSetRot(Vector3? rot = null)
	{
		if (rot.HasValue)
		{
			transform.rotation = Quaternion.Euler(rot.Value);
			return;
		}
		// Pitch goes to the middle of the limits: the defaults -20 and 80 give 30. x and y are not
		// changed here, so the next AtLateUpdate rebuilds the rotation from them.
		transform.rotation = Quaternion.Euler((xMaxLimit + xMinLimit) / 2f, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
	}

	
	public void AtLateUpdate()
	{
		if (!lookTarget)
		{
			return;
		}
		if (cameraButton.pressed && active)
		{
			Vector2 touchDiff = GetTouchDiff();
			// touchDiff is a fraction of the screen, and yaw is also scaled by distance: a drag
			// across 10% of the width at distance 3 turns 0.1 * 120 * 3 = 36 degrees.
			x -= touchDiff.x * xSpeed * distance;
			y += touchDiff.y * ySpeed;
		}
		y = ClampAngle(y, xMinLimit, xMaxLimit);
		Quaternion rotation = Quaternion.Euler(y, x, 0f);
		rotationTarget.eulerAngles = new Vector3(0f, rotation.eulerAngles.y, 0f);
		float distanceChange;
		RaycastHit hit;
		if (Physics.Linecast(lookTarget.position, transform.position, out hit))
		{
			// This Lerp reduces to shrinking distance by 5% of the hit distance per call, so a hit
			// at 2 units pulls the camera in by 0.1.
			distanceChange = distance - Mathf.Lerp(distance - hit.distance, distance, 0.95f);
		}
		else
		{
			// Otherwise distance grows by 5% of the gap to distanceMax (from 1 to 1.1 when the max
			// is 3), unless something lies within 3 units behind the camera.
			distanceChange = distance - Mathf.Lerp(distance, distanceMax, 0.05f);
			if (Physics.Raycast(transform.position, transform.forward * -1f, 3f))
			{
				distanceChange = 0f;
			}
		}
		distance -= distanceChange;
		distance = Mathf.Clamp(distance, distanceMin, distanceMax);
		Vector3 negDistance = new Vector3(0f, 0f, -distance);
		Vector3 position = rotation * negDistance + lookTarget.position;
		transform.rotation = rotation;
		transform.position = position + offset;
	}

	
	public static float ClampAngle(float angle, float min, float max)
	{
		// Clamps on the circle. All values are wrapped into [0, 360), and each bound check
		// compares within half turns, flipping the comparison when exactly one side is past 180.
		// With limits -20 (340) and 80, the angle 350 stays, 90 becomes 80 and 300 becomes 340.
		angle = Mathf.Repeat(angle, 360f);
		min = Mathf.Repeat(min, 360f);
		max = Mathf.Repeat(max, 360f);
		bool inverse = false;
		float shiftedMin = min;
		float shiftedAngle = angle;
		if (min > 180f)
		{
			inverse = !inverse;
			shiftedMin -= 180f;
		}
		if (angle > 180f)
		{
			inverse = !inverse;
			shiftedAngle -= 180f;
		}
		bool inside = !inverse ? shiftedAngle > shiftedMin : shiftedAngle < shiftedMin;
		if (!inside)
		{
			angle = min;
		}
		inverse = false;
		shiftedAngle = angle;
		float shiftedMax = max;
		if (angle > 180f)
		{
			inverse = !inverse;
			shiftedAngle -= 180f;
		}
		if (max > 180f)
		{
			inverse = !inverse;
			shiftedMax -= 180f;
		}
		inside = !inverse ? shiftedAngle < shiftedMax : shiftedAngle > shiftedMax;
		if (!inside)
		{
			angle = max;
		}
		return angle;
	}

	
	protected CurrentInputInfo ConstructInputInfo()
	{
		if (Application.isEditor)
		{
			return ConstructInputInfoEditor();
		}
		return ConstructInputInfoReal();
	}

	
	protected Vector2 GetTouchDiff()
	{
		CurrentInputInfo info = ConstructInputInfo();
		// TouchPhase.Began is 0, the default, so a call with no touch or no mouse button also just
		// resets lastTouch.
		if (info.phase == TouchPhase.Began)
		{
			lastTouch = info.position;
		}
		if (info.phase == TouchPhase.Moved)
		{
			Vector3 position = info.position;
			float diffX = lastTouch.x - position.x;
			float diffY = lastTouch.y - position.y;
			lastTouch = info.position;
			return new Vector2(diffX / Screen.width, diffY / Screen.height);
		}
		return Vector2.zero;
	}

	
	protected CurrentInputInfo ConstructInputInfoReal()
	{
		CurrentInputInfo info = default(CurrentInputInfo);
		Touch? touch = FindCurrentTouch();
		if (touch.HasValue)
		{
			info.phase = touch.Value.phase;
			info.position = touch.Value.position;
		}
		return info;
	}

	
	protected CurrentInputInfo ConstructInputInfoEditor()
	{
		CurrentInputInfo info = default(CurrentInputInfo);
		if (Input.GetMouseButtonDown(0))
		{
			info.phase = TouchPhase.Began;
		}
		else if (Input.GetMouseButton(0))
		{
			info.phase = TouchPhase.Moved;
		}
		info.position = Input.mousePosition;
		return info;
	}

	
	protected Touch? FindCurrentTouch()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			// A fingerId of -1 on the button accepts the first touch in index order.
			if (touch.fingerId == cameraButton.fingerId || cameraButton.fingerId == -1)
			{
				return touch;
			}
		}
		return null;
	}

	public Transform lookTarget;

	public Transform rotationTarget;

	public float distance = 3f;

	public float xSpeed = 120f;

	public float ySpeed = 120f;

	public Vector3 offset = new Vector3(0f, 2f, 0f);

	public float xMinLimit = -20f;

	public float xMaxLimit = 80f;

	public float distanceMin = 1f;

	public float distanceMax = 3f;

	public SimpleRepeatButton cameraButton;

	private bool active = true;

	private Rigidbody targetRigidbody;

	private float x;

	private float y;

	public Vector3 lastTouch;

	
	protected struct CurrentInputInfo
	{
		public TouchPhase phase;

		public Vector3 position;
	}
}
