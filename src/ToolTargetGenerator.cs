/*
 * Holds inspector references: a parent transform, a template, a list of names and the found
 * transforms. Its only behavior is renaming the object in Start.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ToolTargetGenerator : MonoBehaviour
{
    [Header("【以下需要赋值】")]
    [Header("【TargetTransform为所有需要添加target的父节点】")]
    [Header("【TargetTemplate为创建Target的模板】")]
    [Header("【TargetNames为需要设置target的对象的名字，支持全名搜索和名称序列前缀】")]
    [Header("【设置好之后点搜索，确认搜到的是正确结果，然后点击设置】")]
    public Transform targetTransform;
    public Transform targetTemplate;
    public string[] targetNames;
    [Space]
    [Header("【以下自动查找】")]
    public List<Transform> targetFind;
    private List<Transform> lastTargetSetCache = new List<Transform>();
    // Use this for initialization
    void Start()
    {
        name = "[ToolTargetGenerator]";
    }

   
}
