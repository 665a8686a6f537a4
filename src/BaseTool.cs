/*
 * Base for draggable tools: it holds an id, a lock state and start/end events, and the drag hooks
 * hide the tip and raise the events.
 */
using UnityEngine;
using UnityEngine.Events;

public class BaseTool : MonoBehaviour
{
    public enum LockType
    {
        None,
        Video
    }

    public LockType lockType;
    public string id;
    public GameObject dragHideTip;
    public UnityEvent onToolStart = new UnityEvent();
    public UnityEvent onToolEnd = new UnityEvent();

    public void Unlock()
    {
        lockType = LockType.None;
    }

    /// <summary>
    /// Overrides should call the base method so the tip hides and onToolStart fires.
    /// </summary>
    internal virtual void DragBegan()
    {
        if (dragHideTip)
            dragHideTip.SetActive(false);
        onToolStart.Invoke();
    }

    internal virtual void Dragged()
    {
    }

    internal virtual void DragEnded()
    {
        onToolEnd.Invoke();
    }
}
