/*
 * Runs keyed callbacks from one shared Scheduler object. Schedule stores one entry per key,
 * replacing any earlier entry. Update adds frame time to each entry, fires it once its interval
 * has passed, and drops it when its call count runs out. Pause and Resume toggle the component,
 * stopping or restarting all timing.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Scheduler : MonoBehaviour
{
    class ScheduleTarget
    {
        public string key = string.Empty;
        public Action function;
        public float interval = 0.001f;
        /// <summary>
        /// -1 never reaches zero when decremented, so such an entry runs forever.
        /// </summary>
        public int times = -1;
        public float elapsed;
    }
    private static Scheduler m_instance;
    private Dictionary<string, ScheduleTarget> _scheduleFunctionsDic = new Dictionary<string, ScheduleTarget>();
    public static Scheduler Instance
    {
        get
        {
            // The new object's Awake stores itself as the instance.
            if (m_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "Scheduler";
                return go.AddComponent<Scheduler>();
            }
            return m_instance;
        }
    }
    private void Awake()
    {
        if (m_instance != null)
        {
            UnityEngine.Object.Destroy(gameObject);
            return;
        }
        name = "[Scheduler]";
        m_instance = this;
    }

    bool CheckScheduler(string key, Action func)
    {
        return true;
    }

    public void Schedule(string key, Action function)
    {
        if(!CheckScheduler(key,function)){
            Debug.Log("Schedule: " + key + " is running! ");
            return;
        }
        Schedule(key, 0f, function);
    }
    public void Schedule(string key, float interval, System.Action function)
    {
        Schedule(key, interval, -1, function);
    }
    public void Schedule(string key, float interval, int times, System.Action function)
    {
        _scheduleFunctionsDic[key] = new ScheduleTarget { key = key, function = function, interval = interval, times = times };
    }

    public void Pause()
    {
        enabled = false;
    }
    public void Resume()
    {
        enabled = true;
    }


    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // A copy of the entries is iterated, so callbacks can add or replace keys mid-loop; the
        // second check skips an entry replaced earlier in the same frame.
        foreach (var target in new List<ScheduleTarget>(_scheduleFunctionsDic.Values))
        {
            target.elapsed += Time.deltaTime;
            if (target.elapsed < target.interval || _scheduleFunctionsDic[target.key] != target)
                continue;
            // Leftover time carries over: with an interval of 0.5 and 0.3 s frames, the entry
            // fires at 0.6 and keeps 0.1; each entry fires at most once per frame.
            target.elapsed -= target.interval;
            target.function();
            if (--target.times == 0 && _scheduleFunctionsDic[target.key] == target)
                _scheduleFunctionsDic.Remove(target.key);
        }
    }
}
