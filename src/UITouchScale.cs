/*
 * Gives press feedback: a press shrinks the object to 90% of its current scale, a release restores
 * the scale saved at the press, and a click invokes onTouchClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public UnityEvent onTouchClick = new UnityEvent();

    Vector3 m_Scale;
    bool m_Pressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        m_Pressed = true;
        m_Scale = transform.localScale;
        transform.localScale = m_Scale * 0.9f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Skips a release that had no press, since m_Scale would still be unset (zero) and the
        // object would collapse.
        if (m_Pressed)
            transform.localScale = m_Scale;
        m_Pressed = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onTouchClick.Invoke();
    }
}
