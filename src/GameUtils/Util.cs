/*
 * Coroutine that waits dt seconds of scaled game time, then runs callBack if it is not null; it
 * must be passed to StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace GameUtils
{
    public static class Util
    {
        public static IEnumerator DelayCall(float dt, Action callBack)
        {
            yield return new WaitForSeconds(dt);
            if (callBack != null)
                callBack();
        }
    }
}
