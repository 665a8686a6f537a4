using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counted input block: a full-screen raycast target kept as the last child of the canvas while
/// more Shows than Removes are pending. The count lives on the layer, so it ends with its scene.
/// </summary>
public class BlockLayer : MonoBehaviour
{
    static BlockLayer m_Layer;

    int m_Count;

    public static void Show(string name)
    {
        if (m_Layer == null)
        {
            var rect = new GameObject(name).AddComponent<RectTransform>();
            var canvas = GameObject.FindGameObjectWithTag("Canvas");
            if (canvas)
                rect.SetParent(canvas.transform);
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            rect.sizeDelta = new Vector2(1024, 768);
            rect.gameObject.AddComponent<Image>().color = Color.clear;
            m_Layer = rect.gameObject.AddComponent<BlockLayer>();
        }
        m_Layer.m_Count++;
        m_Layer.transform.SetAsLastSibling();
        m_Layer.gameObject.SetActive(true);
    }

    public static void Remove(float delay = 0)
    {
        if (m_Layer == null || m_Layer.m_Count == 0)
            return;
        if (--m_Layer.m_Count == 0)
            m_Layer.gameObject.SetActive(false);
    }
}
