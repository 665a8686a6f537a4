/*
 * Reports whether a tool is done. A click tool is done once it has been clicked. Any other tool is
 * done when its CollisionTriggerTool had colliders and has none left.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIToolCompleteCheck : MonoBehaviour, IPointerClickHandler
{
    public bool clickTool;
    public UnityEvent OnClickToolClick = new UnityEvent();

    bool m_Clicked;

    public bool isComplete
    {
        get
        {
            if (clickTool)
                return m_Clicked;
            CollisionTriggerTool tool = GetComponent<CollisionTriggerTool>();
            // Requiring a total above zero keeps a tool with no colliders from counting as
            // complete. For example, a total of 3 with 0 left is complete.
            return tool && tool.totalColliderCount > 0 && tool.targetColliderCount == 0;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!clickTool)
            return;
        // The event fires on every click, and the flag stays true from then on.
        OnClickToolClick.Invoke();
        m_Clicked = true;
    }
}
