/*
 * Edit-mode generator: ticking startGenerate in the inspector makes Update clear the flag and
 * build one tool per sprite in toolSprites. Each copy of toolPrefab is placed under this transform
 * and named from its sprite. Its Display image is set to that sprite at native size, and its drag
 * offset and trigger references are reset.
 */
using UnityEngine;
using UnityEngine.UI;
using GameUtils;
using System;

[ExecuteInEditMode]
public class UGUIToolsGenerator : MonoBehaviour
{
    public Transform toolPrefab;
    public Sprite[] toolSprites;

    public bool startGenerate;

    // Use this for initialization
    void Start()
    {

    }

    void StartGenerate()
    {
        if(toolSprites == null || toolSprites.Length == 0 || toolPrefab == null)
        {
            Debug.Log("please setup reference...");
        }
        else
        {
            foreach (var sprite in toolSprites)
            {
                // The true flag keeps the prefab's world pose, so the scale is reset to one right
                // after.
                Transform toolTransform = Instantiate(toolPrefab, transform, true);
                toolTransform.localScale = Vector3.one;
                // After FirstCharToUpper, underscores are removed and "Tool" is appended.
                toolTransform.name = sprite.name.FirstCharToUpper().Replace("_", string.Empty) + "Tool";
                // The prefab needs a child named Display with an Image, plus UGUIDrag and
                // CollisionTriggerTool components, or the lookups below throw.
                Image image = toolTransform.Find("Display").GetComponent<Image>();
                image.sprite = sprite;
                image.SetNativeSize();
                image.raycastTarget = true;
                toolTransform.gameObject.SetActive(true);
                toolTransform.GetComponent<Image>().SetNativeSize();

                UGUIDrag drag = toolTransform.GetComponent<UGUIDrag>();
                drag.dragOffset = new Vector2(0, 0);


                CollisionTriggerTool tool = toolTransform.GetComponent<CollisionTriggerTool>();
                tool.colliders = null;
                tool.draggingTips = null;
                
            }
        }
        // This log runs even when the references are missing.
        Debug.Log("done.....");
    }

    // Update is called once per frame
    void Update()
    {
        if (startGenerate)
        {
            // The flag is cleared first so generation runs once per tick.
            startGenerate = false;
            StartGenerate();
        }
    }
}
