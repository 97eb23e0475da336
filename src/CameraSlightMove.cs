/*
 * Lets the user nudge a camera anchor by dragging, with the effect fading as the anchor turns away
 * from a saved rotation, and animates it back on request. Init must supply the anchor first.
 * OnStartClickBackground records the press time and point. OnBackgroundMove turns the anchor by
 * each drag delta and cancels any running return, and ReturnToRotation starts that return.
 */
using UnityEngine;

public class CameraSlightMove : MonoBehaviour {
	public float lookXStrenght = 5f;
	public float lookYStrenght = 5f;
	public float maxAngle = 6f;
	
	float   clickTime;
	bool    moved;
    Vector2 lastTouch;
    Vector3    cameraPositionSave;
    Quaternion cameraRotationSave;

    GameObject rotationReturn;

    Transform anchor;

    public void Init(Transform anchor, Vector3 cameraPositionSave, Quaternion cameraRotationSave) {
        this.anchor = anchor;
        this.cameraPositionSave = cameraPositionSave;
        this.cameraRotationSave = cameraRotationSave;
    }

    public void OnStartClickBackground() {
        clickTime = Time.time;
        lastTouch = InputInfo.ConstructInputInfo().inScreenPos;
    }
    
    public void OnBackgroundMove() {
        // Moves in the first 0.1 seconds after the press are ignored, as is any call before Init
        // sets the anchor.
        if (Time.time - clickTime < 0.1f || anchor == null)
            return;

        Vector2 position = InputInfo.ConstructInputInfo().inScreenPos;
        Vector2 movement = lastTouch = position - lastTouch;
        
        float angle = Quaternion.Angle(anchor.rotation, cameraRotationSave);
        // Strength falls linearly with distance from the saved rotation: at 3 degrees with
        // maxAngle 6, t is 0.5 and each strength is 2.5; from 6 degrees on it is 0.
        float t = Mathf.InverseLerp(0, maxAngle, angle);


        float lookYStrengthValue = Mathf.Lerp(lookYStrenght, 0, t);
        float lookXStrengthValue = Mathf.Lerp(lookXStrenght, 0, t);

        anchor.eulerAngles = anchor.eulerAngles.Add(movement.y * lookYStrengthValue, -movement.x * lookXStrengthValue, 0);
        
        lastTouch = position;

        moved = true;
        
        // A drag stops any running return animation, so the two never move the anchor at once.
        rotationReturn.DestroyIfNotNull();
    }

    public void ReturnToRotation()
    {
        Quaternion rotationToReturn = anchor.rotation;
        
        rotationReturn = FloatAnimator.CreateNewAnimation(delegate (float value) {
            if(anchor == null)
                return;
            
            anchor.rotation = Quaternion.Slerp(rotationToReturn, cameraRotationSave, value);
        }, end: delegate {
            anchor.rotation = cameraRotationSave;
        });
    }
}
