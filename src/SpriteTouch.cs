/*
 * Detects taps on a 2D collider by polling the mouse. A press over the collider, and not over
 * UGUI, fires onDown. The matching release fires onUp, and also onClick if the pointer is still
 * over the collider and touching is still enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SpriteTouch : MonoBehaviour
{
    public UnityEvent onClick = new UnityEvent();
    public UnityEvent onDown = new UnityEvent();
    public UnityEvent onUp = new UnityEvent();
    public int layerMask = -1;

    public bool touchEnable { get; set; } = true;

    bool m_Pressed;

    void Awake()
    {
        // The collider is enabled so that the overlap test can find it.
        Collider2D col = GetComponent<Collider2D>();
        if (col)
            col.enabled = true;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (touchEnable && !EventSystem.current.IsPointerOverGameObject() && IsTouched())
            {
                m_Pressed = true;
                onDown.Invoke();
            }
        }
        else if (m_Pressed && Input.GetMouseButtonUp(0))
        {
            m_Pressed = false;
            onUp.Invoke();
            // touchEnable is checked again, so turning it off mid-press gives onUp without a
            // click.
            if (touchEnable && IsTouched())
                onClick.Invoke();
        }
    }

    bool IsTouched()
    {
        // The default layerMask of -1 tests all layers.
        foreach (Collider2D col in Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), layerMask))
        {
            if (col.GetComponentInParent<SpriteTouch>() == this)
                return true;
        }
        return false;
    }
}
