/*
 * Base for views that preload: StartPreLoad waits one frame, then marks the view preloaded and
 * raises OnPreloaded.
 */
using System;
using System.Collections;
using GameUtils;
using UnityEngine;

public class BaseView : MonoBehaviour
{
    public event Action OnPreloaded;

    /// <summary>
    /// Not serialized, so it always starts false and is polled by BasePopUp before a popup appears.
    /// </summary>
    [NonSerialized]
    public bool preLoaded;

    public void StartPreLoad()
    {
        StartCoroutine(PreLoad());
    }

    IEnumerator PreLoad()
    {
        yield return null;
        PreLoadComplete();
    }

    protected virtual void PreLoadComplete()
    {
        preLoaded = true;
        if (OnPreloaded != null)
            OnPreloaded();
    }

    protected IEnumerator DelayCallBack(float delay, Action callBack)
    {
        return Util.DelayCall(delay, callBack);
    }
}
