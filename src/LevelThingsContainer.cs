/*
 * Lays level objects out on a circle and moves this object around a wider circle facing them to
 * browse between levels. Only the current level and its immediate neighbours stay active; others
 * are created on demand, reused, or parked and disabled. GoToNear and GoToLevel drive
 * MoveCameraTo, whose animation blends fog and skybox colours while turning the view. Its finish
 * raises onLevelChanged, which refreshes the active set and points the level-enter camera spline
 * at the new level. StartLevel switches to that spline motor, and when the motor ends OnMotorEnd
 * hands the level to the Gameplay state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ootii.Messages;
using com.ootii.Cameras;
using Common.Managers;
using Common.Managers.States;
using Common.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LevelThingsContainer : MonoBehaviour
{
    /// <summary>
    /// Levels sit on a circle of this radius and this object on the radiusCamera circle, both at
    /// angle index * angleBetween; for index 0 the level is at (20, 0, 0) and this object at (30,
    /// cameraY, 0).
    /// </summary>
    public float radius = 20f;
    public float radiusCamera = 30f;
    public float angleBetween = 0.5235988f;

    public float buttonTransisionSpeed = 0.75f;
    public float cameraY = 4f;

    public float fovMax = 90f;
    public float fovMin = 55f;

    public Camera levelCamera;
    public CameraController cameraController;

    public int currentIndex;

    private GameObject levelTransitionAnimation;

    /// <summary>
    /// Level objects keyed by level index; entries are deactivated rather than removed.
    /// </summary>
    private Dictionary<int, LevelRepresentation> createdObjects = new Dictionary<int, LevelRepresentation>();
    private List<int> activeLevels;
    /// <summary>
    /// These stay null until Subscribe runs from Init; MoveCameraTo and OnTransitionFinish publish
    /// to them.
    /// </summary>
    public Subject<GameObject> onChangeLevelStarted;
    public Subject<LevelData> onLevelChanged;
    public Subject<LevelData> levelChangeMiddle;

    public IObservable<GameObject> changeLevelStartedEvent => onChangeLevelStarted.AsObservable();
    public IObservable<LevelData> levelChangedEvent => onLevelChanged.AsObservable();
    public IObservable<LevelData> levelChangeMiddleEvent => levelChangeMiddle.AsObservable();

    /// <summary>
    /// Order matters: ActivateCurrentLvl must create the levels before anything reads
    /// createdObjects[currentIndex], and the subjects must exist before OnTransitionFinish
    /// publishes.
    /// </summary>
    public void Init()
    {
        Subscribe();
        ActivateCurrentLvl();
        OnTransitionFinish();
        SetCameraOnCurrent();
        RotateLevels();
        SetCameraFov(1);
        LevelReset();
    }

    /// <summary>
    /// First throws InvalidOperationException if no level has that event name.
    /// </summary>
    public int IndexOfEvent(string eventName)
    {
        return Manager.Get<LevelManager>().levels.First(kvp => kvp.Value.eventName == eventName).Key;
    }

    private void LevelReset()
    {
        levelCamera.transform.localPosition = Vector3.zero;
        levelCamera.transform.localRotation = Quaternion.identity;
    }

    private void SetCameraFov(float fovMulti)
    {
        // Aspect (times a level's fovMulti) maps to a field of view: 1 or less gives fovMax, about
        // 2.04 or more gives fovMin, and 1.5 gives t ≈ 0.48 and roughly 73.2.
        var aspect = Screen.width / (float) Screen.height;
        var t = Mathf.InverseLerp(1, 16f / 9f * 1.15f, aspect * fovMulti);
       
        levelCamera.fieldOfView = Mathf.Lerp(fovMax, fovMin, t);
    }

    private void Subscribe()
    {
        // The null check stops repeated Init calls from creating a second set of subjects and
        // subscriptions; AddTo ties each subscription to this component's lifetime.
        if (onChangeLevelStarted!=null)
            return;
        onChangeLevelStarted = new Subject<GameObject>();
        onLevelChanged = new Subject<LevelData>();
        levelChangeMiddle = new Subject<LevelData>();
        changeLevelStartedEvent.Subscribe(g => OnStartLevelChange()).AddTo(this);
        levelChangedEvent.Subscribe(l => OnLevelChangedEvent(l)).AddTo(this);
        levelChangeMiddle.Subscribe(l => OnLevelChangedMiddle(l)).AddTo(this);
    }

    private void OnLevelChangedMiddle(LevelData levelData)
    {
        
    }

    /// <summary>
    /// Runs at the end of each transition: recomputes neighbours of the new currentIndex, disables
    /// levels outside that set and re-aims the entry spline.
    /// </summary>
    private void OnLevelChangedEvent(LevelData levelData)
    {
        activeLevels = GetActiveLevels();
        DeactivateNotCurrent();
        PrepareForLevelStart();
    }

    private void OnStartLevelChange()
    {
    }

    // This level start is the one that has been triggered from the button push, not from the ending of the flight sequence.
    public void StartLevel()
    {        
        // The spline is re-aimed before the LevelEnter motor activates, so the camera flies from
        // where it is.
        PrepareForLevelStart();
        ActivateLevelEnter();
        
        var animator = createdObjects[currentIndex].GetComponentInChildren<Animator>();
        if (animator)
        {
            animator.SetTrigger("EndIdle");
        }
        else
        {
            Debug.LogWarning("NEW: Animator not present");
        }
        createdObjects[currentIndex].EnableInterior(true);
        HideNotCurrent();
        SetCameraFov(createdObjects[currentIndex].fovMulti);

        // Only a lock that is currently visible fades out, over 0.85 seconds.
        if (!IsLockInvisible(currentIndex))
            EnableLock(currentIndex, false, true, .85f);
    }
    
    public LevelRepBase GetActiveLevel()
    {
        return createdObjects[currentIndex];
    }

    public LevelData GetActiveData()
    {
        return createdObjects[currentIndex].levelData;
    }



    public Transform GetCameraAnchor()
    {
        return cameraController.ActiveMotor.Anchor;
    }

    private void PrepareForLevelStart()
    {
        // if we dont have path, we are fucked
        if (createdObjects[currentIndex].bezierPath == null)
        {
            Debug.LogWarning("NEW: bezierPath not set");
            return;
        }

        // Set the camera to be shot from the correct position
        createdObjects[currentIndex].bezierPath[0].position = levelCamera.transform.position;
        ChangeCameraPath(createdObjects[currentIndex].bezierPath, createdObjects[currentIndex].GetAnchor(), createdObjects[currentIndex].GetCameraPosition());

    }
    

    public void GoToLevel(int index)
    {   
        // Turns an absolute index into a relative step, e.g. from level 2 to 5 a distance of 3,
        // then fades the target's lock out over two seconds.
        var distance = index - currentIndex;
        GoToNear(distance);
        EnableLock(index, false, true, 2f);
                
    }

    /// <summary>
    /// Each missing piece stops the method silently, leaving earlier assignments in place; a
    /// missing "Level" motor still leaves the spline motor updated.
    /// </summary>
    public void ChangeCameraPath(BezierSolution.BezierSpline path, GameObject anchor, GameObject finalCameraPos)
    {
        if (path == null)
            return;

        var motor = cameraController.GetMotor("LevelEnter") as SplineMotor;
        if (motor == null)
            return;
        motor.PathOwner = path.transform;
        motor.Anchor = anchor.transform;

        var levelMotor = cameraController.GetMotor("Level") as FixedMotor;
        if (levelMotor == null)
            return;
        levelMotor.Anchor = finalCameraPos.transform;
    }

    public void ActivateLevelEnter()
    {
        cameraController.ActivateMotor(cameraController.GetMotor("LevelEnter"));

        createdObjects[currentIndex].AtLevelEnter();
    }

    /// <summary>
    /// Only the end of the "LevelEnter" motor counts; Gameplay then starts with a callback that
    /// moves the view to the level of a given event name.
    /// </summary>
    public void OnMotorEnd(IMessage cameraMessage)
    {
        var cameraMsg = cameraMessage as CameraMessage;
        if (cameraMsg == null)
            return;


        if (!cameraMsg.Motor.Name.Equals("LevelEnter"))
            return;
        Manager.Get<StateMachineManager>().SetState<States.Gameplay>(new States.GameplayStartParam(GetActiveLevel(), OnEventRewardConsumed, GetActiveData().IsEvent()));
        createdObjects[currentIndex].EnableExterior(false);

    }

    private void OnEventRewardConsumed(string eventName)
    {
        GoToLevel(IndexOfEvent(eventName));
    }

    public void RotateLevels()
    {
        foreach(var i in createdObjects)
        {
            if (i.Value.gameObject.IsActive())
                UpdateLevelLookAt(i.Value);
                
        }
    }

    public void ActivateCurrentLvl()
    {
        activeLevels = GetActiveLevels();
        activeLevels.ForEach(index => ActivateOrCreateLevel(Manager.Get<LevelManager>().GetLevel(index), index));
    }

    private void HideNotCurrent()
    {
        foreach (var i in createdObjects)
        {
            if (currentIndex != i.Key)
                HideLevelAnimation(i.Key);
        }
    }


    private void HideLevelAnimation(int index)
    {
        // Slides an active non-current level 30 units against the current level's forward
        // direction over buttonTransisionSpeed seconds, then parks it.
        if (createdObjects.ContainsKey(index) && createdObjects[index].gameObject.IsActive())
        {
            Vector3 from = createdObjects[index].transform.position;

            Vector3 to = from - createdObjects[currentIndex].transform.forward.normalized * 30;

            FloatAnimator.CreateNewAnimation(value =>
            {
                createdObjects[index].transform.position = Vector3.Lerp(from, to, value);
            }, 0, 1, buttonTransisionSpeed, () => DeactivateLevel(index));
        }

    }

    private void DeactivateNotCurrent()
    {
        foreach (var i in createdObjects)
        {
            if (!activeLevels.Contains(i.Key))
                DeactivateLevel(i.Key);
        }
    }

    private void DeactivateLevel(int index)
    {
        if (createdObjects.ContainsKey(index))
        {
            createdObjects[index].transform.position = new Vector3(-9000, 0, 0);
            createdObjects[index].gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// With 5 levels, currentIndex 0 gives [1, 0], currentIndex 2 gives [1, 3, 2] and currentIndex
    /// 4 gives [3, 4].
    /// </summary>
    private List<int> GetActiveLevels()
    {
        var list = new List<int>();
        if (currentIndex > 0)
            list.Add(currentIndex - 1);
        if (currentIndex < Manager.Get<LevelManager>().GetLevelCount() - 1)
            list.Add(currentIndex + 1);
        list.Add(currentIndex);

        return list;
    }

    private void DeactivateAllBesidesCurrent()
    {
        foreach(var i in createdObjects)
        {
            if (i.Key != currentIndex)
                DeactivateLevel(i.Key);
        }
    }

    private void ActivateOrCreateLevel(LevelData levelData, int index)
    {
        
        // A reused level is repositioned and its lock state reset from LevelManager; CreateLevel
        // does the same for a new one. Either way the interior is hidden and the exterior shown.
        if (createdObjects.ContainsKey(index))
        {
            createdObjects[index].gameObject.SetActive(true);
            createdObjects[index].transform.position = GetLevelOnCircle(index);
            EnableLock(index, !Manager.Get<LevelManager>().IsLevelUnlocked(index), false);
            UpdateLevelLookAt(createdObjects[index]);
        }
        else
        {
            CreateLevel(levelData, index);
        }

        createdObjects[index].EnableInterior(false);
        createdObjects[index].EnableExterior(true);
                  
    }

    private void UpdateLevelLookAt(LevelRepresentation lvl)
    {
        // Aims the main child at this object's position lowered by cameraY, which is the circle
        // plane once SetCameraAngle has placed this object at cameraY.
        if (lvl.main)
            lvl.main.transform.LookAt(transform.position.Add(0, -cameraY, 0));
    }

    private void SetCameraOnCurrent()
    {
        // goes closer to the level
        transform.position = GetPositionOnCircle(radiusCamera, currentIndex * angleBetween).Add(0, cameraY, 0);
        transform.LookAt(GetPositionOnCircle(radius, currentIndex * angleBetween));
    }

    // Level creation
    private void  CreateLevel(LevelData level, int index)
    {
        var prefab = level.GetPrefab();
        var created = Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
        created.name = prefab.name;

        created.transform.position = GetLevelOnCircle(index);
        created.transform.LookAt(GetPositionOnCircle(radiusCamera, index * angleBetween));

        createdObjects[index] = created.GetComponent<LevelRepresentation>();
        createdObjects[index].levelData = level;
        createdObjects[index].AtCreation();

        // Lock visuals start opaque, then EnableLock shows or hides them from the level's unlocked
        // state.
        SetItemLockAlpha(index, 1);
        EnableLock(index, !Manager.Get<LevelManager>().IsLevelUnlocked(level.index), false);
        UpdateLevelLookAt(createdObjects[index]);
    }

    /// <summary>
    /// A missing or inactive lock counts as invisible; otherwise only a sprite alpha of exactly 0
    /// does.
    /// </summary>
    public bool IsLockInvisible(int index)
    {
        if (createdObjects[index].lockIcon == null || !createdObjects[index].lockIcon.gameObject.IsActive())
        {
            Debug.LogWarning("NEW: lockIcon not set");
            return true;
        }

        return createdObjects[index].lockIcon.GetComponentInChildren<SpriteRenderer>().material.color.a == 0;
    }

    /// <summary>
    /// Unanimated calls toggle both objects and snap alpha to 0 or 1. Animated calls activate both
    /// first so the fade is seen, tween alpha over time seconds, then recurse unanimated to set the
    /// final active state.
    /// </summary>
    public void EnableLock(int index, bool enabled, bool animated, float time=1)
    {
        if ((createdObjects[index].lockIcon == null) || (createdObjects[index].lockBlende == null))
        {
            Debug.LogWarning("NEW: lockIcon or lockBlende not set");
            return;
        }
        
        if (!animated)
        {
            createdObjects[index].lockIcon.gameObject.SetActive(enabled);
            createdObjects[index].lockBlende.gameObject.SetActive(enabled);
            SetItemLockAlpha(index, enabled ? 1:0);
            return;
        }

        createdObjects[index].lockIcon.gameObject.SetActive(true);

        createdObjects[index].lockBlende.gameObject.SetActive(true);

        var start = enabled ? 0f : 1f;
        var end = enabled ? 1f : 0f;
        

        FloatAnimator.CreateNewAnimation(v =>
        {
            SetItemLockAlpha(index, v);
        },
            start, end, time, () =>
            {
                EnableLock(index, enabled, false);
                SetItemLockAlpha(index, end);

            });

    }


    private void SetItemLockAlpha(int index, float alpha)
    {
        if ((createdObjects[index].lockIcon == null) || (createdObjects[index].lockBlende == null))
        {
            Debug.LogWarning("NEW: lockIcon or lockBlende not set");
            return;
        }
        createdObjects[index].lockIcon.GetComponentInChildren<SpriteRenderer>().material.color = Color.white.WithAlpha(alpha);
        // _Power follows alpha scaled to 0–0.8, so alpha 0.5 sets 0.4.
        createdObjects[index].lockBlende.GetComponent<Renderer>().material.SetFloat("_Power", alpha.Remap(0, 1, 0, .8f));
        
            
    }

    /// <summary>
    /// MoveCameraTo must run before currentIndex changes, since it reads the current level's data
    /// and animator; the active set is then rebuilt around the new index.
    /// </summary>
    public void GoToNear(int distance)
    {
        MoveCameraTo(currentIndex + distance);
        currentIndex += distance;
        
        ActivateCurrentLvl();
    }


    private Vector3 GetLevelOnCircle(int index)
    {
        return new Vector3(radius * Mathf.Cos(angleBetween * index), 0, radius * Mathf.Sin(angleBetween * index));
    }

    private Vector3 GetLevelPosition(int index)
    {
        return new Vector3(index * 8, 2.8f, 0);
    }

    private void MoveToCurrentIndex()
    {
        MoveCameraTo(currentIndex);
    }


    /// <summary>
    /// Offset added to the index-based angle by ChangeCameraAngle; reset by ChangeCameraAngleValid
    /// and at the start of each transition.
    /// </summary>
    private float angleDiff;
    public float GetMovedAngle()
    {
        return angleDiff;
    }
    public float GetCurrentRealAngle()
    {
        return GetCurrentValidAngle() + angleDiff;
    }
    public void ChangeCameraAngle(float angle)
    {
       
        angleDiff += angle;
        SetCameraAngle(GetCurrentRealAngle());
    }


    /// <summary>
    /// Places this object on the camera circle cameraY up, facing the level circle at the same
    /// angle, then turns active levels toward it.
    /// </summary>
    public void SetCameraAngle(float angle)
    {
        transform.position = GetPositionOnCircle(radiusCamera, angle).Add(0, cameraY, 0);
        transform.LookAt(GetPositionOnCircle(radius, angle));

        RotateLevels();
    }

    public void ChangeCameraAngleValid()
    {
        angleDiff = 0;
        SetCameraAngle(GetCurrentValidAngle());
    }

    public float GetCurrentValidAngle()
    {
        return currentIndex * angleBetween;
    }

    private void MoveCameraTo(int index)
    {
        onChangeLevelStarted.OnNext(gameObject);
        // A current level with no Animator only warns, as in StartLevel.
        var levelAnimator = createdObjects[currentIndex].GetComponentInChildren<Animator>();
        if (levelAnimator)
            levelAnimator.SetTrigger("EndIdle");
        else
            Debug.LogWarning("NEW: Animator not present");


        var currentData = Manager.Get<LevelManager>().GetLevel(currentIndex);
        var nextData = Manager.Get<LevelManager>().GetLevel(index);


        // The start includes any angle offset, so a moved view animates from where it is.
        var from = GetCurrentRealAngle();
        var to = index * angleBetween;
        
        angleDiff = 0;

        bool wasMiddleHit = false;
        // Blends fog and both skybox colours, fires levelChangeMiddle once at half progress, and
        // ends in OnTransitionFinish.
        levelTransitionAnimation = FloatAnimator.CreateNewAnimation(value =>
        {

            RenderSettings.fogColor = Color.Lerp(currentData.fogColor, nextData.fogColor, value);
            RenderSettings.skybox.SetColor("_Color2", Color.Lerp(currentData.sky2, nextData.sky2, value));
            RenderSettings.skybox.SetColor("_Color", Color.Lerp(currentData.sky1, nextData.sky1, value));

            var angle = Mathf.Lerp(from, to, value);
            SetCameraAngle(angle);

            if (value >= 0.5f && !wasMiddleHit)
            {
                levelChangeMiddle.OnNext(Manager.Get<LevelManager>().GetLevel(currentIndex));
                wasMiddleHit = true;
            }

        }, 0, 1, buttonTransisionSpeed, OnTransitionFinish, true, EaseType.InOutQuart);

    }

    public bool IsDuringAnimation()
    {
        return levelTransitionAnimation != null;
    }

    private void OnTransitionFinish()
    {
        // Restarts idle on the arrival level, then publishes so OnLevelChangedEvent refreshes the
        // active set.
        var animator = createdObjects[currentIndex].GetComponentInChildren<Animator>();
        if (animator == null)
        {
            Debug.LogWarning("NEW: animator not present");
        }
        else
        {
            animator.SetTrigger("StartIdle");
        }

        onLevelChanged.OnNext(Manager.Get<LevelManager>().GetLevel(currentIndex));
    }

    public Vector3 GetPositionOnCircle(float radius, float angle)
    {
        
        return new Vector3(radius * Mathf.Cos(angle), 0, radius * Mathf.Sin(angle));
    }
}
