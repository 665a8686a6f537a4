/*
 * Drags a sprite with the mouse by polling Input every frame. A press over one of its 2D colliders
 * starts the drag, the sprite follows the pointer while the button is held, and release ends the
 * drag. A SpriteDragHoverListener on the same object, when sendHoverEvent is set, is told of the
 * pick, the current target and the drop. With releaseAutoBack set, a drop with no target tweens
 * the sprite back to where the drag began.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpriteDrag : MonoBehaviour
{
    public enum DragBackEffect
    {
        TweenPosition
    }

    public bool touchEnable = true;
    public int dragRayCastMask = -1;
    public int dropRayCastMask = -1;
    public bool releaseAutoBack;
    public bool sendHoverEvent = true;
    public DragBackEffect backEffect;
    public Ease tweenEase = Ease.OutQuad;
    public Transform triggerPos;
    public float dragOffsetZ;
    public float dragChangeScale = 1;
    public bool dragCheckUGUI = true;
    public bool isDragOriginPoint;
    public Vector2 dragOffset;
    public SpriteRenderer spriteRender;

    public event Action<SpriteDrag> OnDragAction;
    public event Action<SpriteDrag> OnEndDragAction;
    public event Action<SpriteDrag> OnTweenBackActionOnce;

    /// <summary>
    /// Shared by all instances, so only one sprite drags at a time. It is cleared on release and on
    /// disable so other sprites are not blocked.
    /// </summary>
    static SpriteDrag s_Current;

    bool m_Dragging;
    bool m_Backing;
    Vector3 m_StartPosition;
    Vector3 m_StartScale;
    Vector3 m_Grab;

    void Awake()
    {
        spriteRender = GetComponent<SpriteRenderer>();
    }

    void OnDisable()
    {
        // Disabling mid-drag ends the drag without EndDrag, so no end events or drop fire.
        m_Dragging = false;
        if (s_Current == this)
            s_Current = null;
    }

    void Update()
    {
        if (m_Dragging)
        {
            if (Input.GetMouseButton(0))
                Drag();
            else
                EndDrag();
        }
        else if (Input.GetMouseButtonDown(0) && touchEnable && !m_Backing && !s_Current
            && !(dragCheckUGUI && EventSystem.current.IsPointerOverGameObject()) && IsTouched())
        {
            BeginDrag();
        }
    }

    static Vector3 PointerPosition()
    {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    bool IsTouched()
    {
        foreach (Collider2D col in Physics2D.OverlapPointAll(PointerPosition(), dragRayCastMask))
        {
            // A collider on a child counts, as long as its nearest SpriteDrag is this one.
            if (col.GetComponentInParent<SpriteDrag>() == this)
                return true;
        }
        return false;
    }

    SpriteDragHoverListener Listener()
    {
        return sendHoverEvent ? GetComponent<SpriteDragHoverListener>() : null;
    }

    Collider2D DropTarget(SpriteDragHoverListener listener)
    {
        return listener ? listener.TargetAt((triggerPos ? triggerPos : transform).position, dropRayCastMask) : null;
    }

    void BeginDrag()
    {
        s_Current = this;
        m_Dragging = true;
        transform.DOKill();
        m_StartPosition = transform.position;
        m_StartScale = transform.localScale;
        // The grab offset keeps the grabbed point under the cursor. For example, a sprite at (2,1)
        // grabbed at (1.5,1) stores (0.5,0).
        m_Grab = m_StartPosition - PointerPosition();
        transform.localScale = m_StartScale * dragChangeScale;
        SpriteDragHoverListener listener = Listener();
        if (listener)
            listener.Pick();
        // Calling Drag immediately updates the position and the hover target on the press frame.
        Drag();
    }

    void Drag()
    {
        // With isDragOriginPoint set, the fixed dragOffset replaces the grab offset.
        Vector3 position = PointerPosition() + (isDragOriginPoint ? (Vector3)dragOffset : m_Grab);
        // Depth is set from the start depth, not from the pointer.
        position.z = m_StartPosition.z + dragOffsetZ;
        transform.position = position;
        if (OnDragAction != null)
            OnDragAction(this);
        SpriteDragHoverListener listener = Listener();
        if (listener)
            listener.Hover(DropTarget(listener));
    }

    void EndDrag()
    {
        m_Dragging = false;
        s_Current = null;
        transform.localScale = m_StartScale;
        Vector3 position = transform.position;
        // Depth returns to its start value, but x and y stay where the sprite was dropped.
        position.z = m_StartPosition.z;
        transform.position = position;
        SpriteDragHoverListener listener = Listener();
        Collider2D target = DropTarget(listener);
        // Without a listener the target is always null, so releaseAutoBack then always tweens
        // back.
        if (releaseAutoBack && !target)
        {
            m_Backing = true;
            transform.DOMove(m_StartPosition, 0.3f).SetEase(tweenEase).OnComplete(() =>
            {
                m_Backing = false;
                // The handler is cleared before it is called, so it fires for one tween only.
                Action<SpriteDrag> action = OnTweenBackActionOnce;
                OnTweenBackActionOnce = null;
                if (action != null)
                    action(this);
            });
        }
        // This event fires before the back tween ends and before the listener's Drop.
        if (OnEndDragAction != null)
            OnEndDragAction(this);
        if (listener)
            listener.Drop(target);
    }
}
