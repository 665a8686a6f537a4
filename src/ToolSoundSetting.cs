/*
 * Inspector setup data that also runs in edit mode: a list of tools and, for each tool, a pick
 * voice, a drag sound and a start-drag sound, each given as a clip or a path, plus a lock flag. At
 * runtime, Start only renames the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class ToolSoundSetting : MonoBehaviour
{
    [Header("工具音效，加锁批量设置")]
    [Space]
    public Transform[] searchParents;
    [Space]
    public Sprite adLockSprite;
    [Space]
    private string toolPickClipPath = "UI/tools_picked";
    
    [Space]
    public List<CollisionTriggerTool> tools = new List<CollisionTriggerTool>();

    [Serializable]
    public class ToolData
    {
        public string toolName;
        public CollisionTriggerTool tool;

        [Header("【人声】")]
        // 选择音效
        public AudioClip pickVoClip;
        public string pickVoPath;
        
        [Header("【工具拖动中音效】")]
        // 拖动工具音效
        public AudioClip dragingClip;
        public string dragingSoundPath;

        [HideInInspector]
        public AudioClip startDragClip;
        [HideInInspector]
        public string startDragSoundPath;
        
        public bool locked;
    }
    
    public List<ToolData> toolDatas = new List<ToolData>();
    // Use this for initialization
    void Start()
    {
        name = "[ToolSoundSetting]";
    }
}
