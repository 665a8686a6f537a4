/*
 * Edit-mode helper driven by two inspector checkboxes. Ticking startCheck makes Update collect
 * every active Collider2D as a target and every UGUIDrag as a tool. Ticking startSetupToolsTarget
 * gives each tool with a CollisionTriggerTool the targets whose names contain the entry at its
 * index in toolTargetNames. Each flag clears itself, acting as a one-shot button, and setup uses
 * the arrays filled by the last check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class ToolTargetSetting : MonoBehaviour
{
    public bool startCheck;
    public GameObject[] targets;
    public GameObject[] tools;
    public string[] toolTargetNames;

    public string[] checkedToolTargetNames;

    /// <summary>
    /// Counts extra colliders per target name: the first gets 0 and each repeat adds one, so three
    /// colliders named "Sink" store 2.
    /// </summary>
    public Dictionary<string, int> toolTarget = new Dictionary<string, int>();
    public bool startSetupToolsTarget;
    // Use this for initialization
    void Start()
    {
        name = "[ToolTargetSetting]";
    }

    void StartCheck()
    {
        startCheck = false;
        StartCheckTools();
        StartCheckTargets();

    }

    void StartCheckTargets()
    {
        var targetsObjects = FindObjectsOfType<Collider2D>();
        targets = new GameObject[targetsObjects.Length];
        toolTarget.Clear();
        foreach (var target in targetsObjects)
        {
            string targetName = target.name;
            string targetParentName = target.transform.parent?.name;
            int targetCount = 0;
            if (toolTarget.ContainsKey(targetName))
            {
                targetCount = toolTarget[targetName];
                toolTarget[targetName] = ++targetCount;
            }
            else
            {
                toolTarget.Add(targetName, targetCount);
            }
        }
        // The distinct collider names found by the check.
        checkedToolTargetNames = toolTarget.Keys.ToArray();

        for (int i = 0; i < targets.Length; i++)
        {
            targets[i] = targetsObjects[i].gameObject;
        }
    }

    void StartCheckTools()
    {
        var toolsObjects = FindObjectsOfType<UGUIDrag>();
        // Names typed in the inspector survive a re-check; the array follows the tool count.
        if (toolTargetNames == null || toolTargetNames.Length != toolsObjects.Length)
        {
            // Array.Resize keeps existing entries up to the new length and leaves added entries
            // null.
            Array.Resize(ref toolTargetNames, toolsObjects.Length);
        }
        tools = new GameObject[toolsObjects.Length];
        foreach (var tool in toolsObjects)
        {
            string toolParentName = tool.transform.parent.name;
        }
        for (int i = 0; i < tools.Length; i++)
        {
            tools[i] = toolsObjects[i].gameObject;
        }
    }

    void StartSetupToolTarget()
    {
        startSetupToolsTarget = false;
        for (int i = 0; i < tools.Length; i++)
        {
            var tool = tools[i].GetComponent<CollisionTriggerTool>();
            var targetName = toolTargetNames[i];
            // An empty entry leaves that tool unchanged; a tool without a CollisionTriggerTool is
            // skipped.
            if (tool != null && targetName != string.Empty)
            {
                List<Collider2D> targetColliders = new List<Collider2D>();
                List<Transform> targetArrow = new List<Transform>();
                foreach (var target in targets)
                {
                    // Matching is by substring, so "Cup" matches "Cup", "Cup1" and "TeaCup".
                    if (target.name == targetName || target.name.Contains(targetName))
                    {
                        targetColliders.Add(target.GetComponent<Collider2D>());
                        // Each matched target's "Arrow" child, when present, becomes a drag tip.
                        var targetTip = target.transform.Find("Arrow");
                        if (targetTip != null)
                        {
                            targetArrow.Add(targetTip);
                        }
                    }
                }
                // The tool's colliders and tips are replaced rather than appended, and its
                // start-drag voice is cleared.
                tool.colliders = targetColliders.ToArray();
                tool.draggingTips = targetArrow.ToArray();
                tool.startDragVoice = null;
            }
        }
        Debug.Log("Target设置完成!");

    }
    // Update is called once per frame
    void Update()
    {
        // Update also runs in the editor under ExecuteInEditMode, so ticking a flag in the
        // inspector triggers its step.
        if (startCheck)
        {
            StartCheck();
        }

        if (startSetupToolsTarget)
        {
            StartSetupToolTarget();
        }
    }
}
