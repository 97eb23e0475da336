/*
 * Holds a character until ground exists beneath it. While enabled, it checks once per second in
 * real time, so Time.timeScale has no effect, with a downward raycast. When the ray hits, it
 * enables the CharacterController. Each failed check increments times and starts a new coroutine;
 * disabling the object stops them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaitForWorldLoad : MonoBehaviour {

    public int times = 0;
    public float distToGround = 3.0f;
    
    void OnDisable()
    {
        StopAllCoroutines();
    }

    void OnEnable()
    {
        StartCoroutine(CheckIfLoadedUpdate());
    }

    IEnumerator CheckIfLoadedUpdate()
    {
        yield return new WaitForSecondsRealtime(1);
        if (IsGrounded())
        {
            GetComponent<CharacterController>().enabled = true;
            StopAllCoroutines();
            yield break;
        }
        else
        {
            times += 1;
            StartCoroutine(CheckIfLoadedUpdate());
        }
    }

    private bool IsGrounded()
    {
        Debug.DrawRay(transform.position, -Vector3.up * distToGround, Color.red, 0.5f);
        // The ray reaches distToGround plus 0.1, slightly beyond the drawn debug ray.
        return Physics.Raycast(transform.position, -Vector3.up, distToGround + 0.1f);
    }

}
