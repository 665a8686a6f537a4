/*
 * Slides a hand panel to appearPosition carrying a tool, then returns it to its starting anchored
 * position. The displayIndex property proxies the DisplayGameObjects children: it reads the first
 * one and writes to all of them.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ToolAppearHand : MonoBehaviour
{

    public Vector2 appearPosition;
    Vector2 cachedPosition;

    public RectTransform content;

    public float animationTime = 0.5f;
    public Ease animationEase = Ease.OutQuad;

    public int displayIndex
    {
        get {
            DisplayGameObjects[] displays = GetComponentsInChildren<DisplayGameObjects>();
            if( displays.Length > 0)
            {
                return displays[0].displayIndex;
            }
            // With no DisplayGameObjects child, the getter reports 0.
            return 0;
        }

        set {
            DisplayGameObjects[] displays = GetComponentsInChildren<DisplayGameObjects>();
            foreach(var display in displays)
            {
                display.displayIndex = value;
            }
        }
    }


    // Use this for initialization
    void Start()
    {
        // The rest position is captured in Start, so Show before Start would return the hand to
        // the zero position.
        cachedPosition = GetComponent<RectTransform>().anchoredPosition;
    }

    public  void Show(RectTransform tool)
    {
        BlockLayer.Show("BlockLayer2");
        Transform toolParent = tool.parent;
        tool.SetParent(content);
        // The tool is reset to the content's origin, so it rides along with the hand.
        tool.localPosition = Vector3.zero;    
        transform.GetComponent<RectTransform>().DOAnchorPos(appearPosition, animationTime).SetEase(animationEase).OnComplete(()=> {
            // Reparenting keeps the world position by default, so the tool stays where the hand
            // left it. The input block is lifted once the return tween has started.
            tool.SetParent(toolParent);
            transform.GetComponent<RectTransform>().DOAnchorPos(cachedPosition, animationTime);
            BlockLayer.Remove(0f);
        });
    }

    // Update is called once per frame
    void Update()
    {


    }
}
