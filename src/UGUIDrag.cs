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

    BaseTool m_Tool;
    bool m_DragEnable = true;
    bool m_Dragging;
    bool m_Backing;
    Vector3 m_StartPosition;
    Vector3 m_StartScale;

    void Awake()
    {
        m_Tool = GetComponent<BaseTool>();
        m_StartPosition = transform.position;
        m_StartScale = transform.localScale;
    }

    internal bool dragEnable
    {
        get { return m_DragEnable; }
        set
        {
            m_DragEnable = value;
            if (!value)
                m_Dragging = false;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!m_DragEnable || m_Backing || (m_Tool && m_Tool.lockType != BaseTool.LockType.None))
            return;
        m_Dragging = true;
        m_StartPosition = transform.position;
        m_StartScale = transform.localScale;
        if (dragingParentNode)
            transform.SetParent(dragingParentNode);
        if (m_Tool)
            m_Tool.DragBegan();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!m_Dragging)
            return;
        Vector3 position = Camera.main.ScreenToWorldPoint(eventData.position);
        transform.position = new Vector3(position.x + dragOffset.x, position.y + dragOffset.y, transform.position.z);
        if (m_Tool)
            m_Tool.Dragged();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_Dragging)
            return;
        m_Dragging = false;
        BackPosition();
        if (m_Tool)
            m_Tool.DragEnded();
    }

    public void BackPosition(DragBackEffect effect = DragBackEffect.TweenPosition, float duration = 0.2f)
    {
        m_Backing = true;
        Tweener tween;
        if (effect == DragBackEffect.TweenScale)
        {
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
            Action<UGUIDrag> action = OnTweenOverActionOnce;
            OnTweenOverActionOnce = null;
            if (action != null)
                action(this);
        });
    }
}
