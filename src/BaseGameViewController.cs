/*
 * Base for game views that track tool completion: each frame it checks the registered tools, and
 * once every one is complete it calls OnAllToolsDone.
 */
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using UnityEngine;

public class BaseGameViewController : BaseView
{
    public Transform container;
    public Transform bg;
    public Armature mainArmature;

    public Dictionary<string, UGUIDrag> allToolsDic = new Dictionary<string, UGUIDrag>();
    public List<UIToolCompleteCheck> checkTools = new List<UIToolCompleteCheck>();

    bool m_AllToolsDone;

    protected virtual void Start()
    {
    }

    void Update()
    {
        // The latch makes OnAllToolsDone fire only once, and an empty list never counts as done.
        if (!m_AllToolsDone && checkTools.Count > 0 && checkTools.All(tool => tool.isComplete))
        {
            m_AllToolsDone = true;
            OnAllToolsDone();
        }
    }

    /// <summary>
    /// Tool i gets every collider under this view whose name contains targetKeys[i], with their
    /// "Arrow" children as drag tips.
    /// </summary>
    protected void SetupCollisionTriggerToolTarget(string[] toolNames, string[] targetKeys)
    {
        // Inactive colliders are included, so hidden targets still get assigned.
        var targets = GetComponentsInChildren<Collider2D>(true);
        for (int i = 0; i < toolNames.Length; i++)
        {
            UGUIDrag drag;
            // An unknown tool name is logged and skipped; targetKeys must be at least as long as
            // toolNames.
            if (!allToolsDic.TryGetValue(toolNames[i], out drag))
            {
                Debug.LogError("no tool named: " + toolNames[i]);
                continue;
            }
            var tool = drag.GetComponent<CollisionTriggerTool>();
            // Matching is by substring, so key "dirt" matches both "dirt_1" and "dirt_2".
            tool.colliders = targets.Where(target => target.name.Contains(targetKeys[i])).ToArray();
            // Targets without an "Arrow" child are dropped, so there may be fewer tips than
            // colliders.
            tool.draggingTips = tool.colliders.Select(target => target.transform.Find("Arrow")).Where(tip => tip != null).ToArray();
        }
    }

    protected virtual void OnAllToolsDone()
    {
    }

    protected virtual void OnGameDone()
    {
        GamePageManager.gamePageInstance.SetLevelComplete();
    }
}
