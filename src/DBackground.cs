/*
 * Base background: Init does nothing, and OnFinish calls the callback at once, while subclasses
 * may animate first.
 */
using System;

using Common.Utils;

using UnityEngine;
using UnityEngine.UI;

public class DBackground : MonoBehaviour
{
    public virtual void Init(BackgroundInit values)
    {

    }

    public virtual void OnFinish(Action onFinish)
    {
        if (onFinish != null)
            onFinish.Invoke();
    }

    public class BackgroundInit
    {

    }
}
