/*
 * Drags a UI element through the EventSystem drag callbacks, moving it to the pointer's world
 * position. On release it always tweens back to where the drag began. A BaseTool on the same
 * object can refuse the drag through lockType, and it is told when the drag begins, moves and
 * ends.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public enum DragBackEffect
    {
        TweenPosition,
        TweenScale
    }

    public Transform dragingParentNode;
    public Vector2 dragOffset;

    public event Action<UGUIDrag> OnTweenOverActionOnce;

    bool m_DragEnable = true;
    bool m_Dragging;
    bool m_Backing;
    Vector3 m_StartPosition;
    Vector3 m_StartScale;

    void Awake()
    {
        // The start is recorded here so that BackPosition works even before any drag.
        m_StartPosition = transform.position;
        m_StartScale = transform.localScale;
    }

    internal void SetDragEnable(bool enable)
    {
        m_DragEnable = enable;
        // Disabling mid-drag makes the rest of that drag's callbacks do nothing, leaving the
        // element where it is.
        if (!enable)
            m_Dragging = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        BaseTool tool = GetComponent<BaseTool>();
        // A drag cannot start while the back tween runs or while the tool is locked.
        if (!m_DragEnable || m_Backing || (tool && tool.lockType != BaseTool.LockType.None))
            return;
        m_Dragging = true;
        m_StartPosition = transform.position;
        m_StartScale = transform.localScale;
        if (dragingParentNode)
            transform.SetParent(dragingParentNode);
        if (tool)
            tool.DragBegan();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!m_Dragging)
            return;
        // The pointer is converted with the main camera, and the element keeps its own depth.
        Vector3 position = Camera.main.ScreenToWorldPoint(eventData.position);
        transform.position = new Vector3(position.x + dragOffset.x, position.y + dragOffset.y, transform.position.z);
        BaseTool tool = GetComponent<BaseTool>();
        if (tool)
            tool.Dragged();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_Dragging)
            return;
        m_Dragging = false;
        // The back tween starts before DragEnded, so DragEnded still sees the element at its drop
        // position.
        BackPosition();
        BaseTool tool = GetComponent<BaseTool>();
        if (tool)
            tool.DragEnded();
    }

    public void BackPosition(DragBackEffect effect = DragBackEffect.TweenPosition, float duration = 0.2f)
    {
        m_Backing = true;
        Tweener tween;
        if (effect == DragBackEffect.TweenScale)
        {
            // The scale effect jumps straight to the start position and tweens only the scale.
            transform.position = m_StartPosition;
            tween = transform.DOScale(m_StartScale, duration);
        }
        else
        {
            tween = transform.DOMove(m_StartPosition, duration);
        }
        tween.OnComplete(() =>
        {
            m_Backing = false;
            // The handler is cleared before it is called, so it fires for one tween only.
            Action<UGUIDrag> action = OnTweenOverActionOnce;
            OnTweenOverActionOnce = null;
            if (action != null)
                action(this);
        });
    }
}
